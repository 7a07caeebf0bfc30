using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Provides the base class to the items source provider of a <see cref="RadBulletGraphBase"/>.
    /// It's limited to <see cref="T:System.Collections.Generic.IEnumerable{IProvideMeasureValue}"/>.
    /// </summary>
    public abstract class BulletGraphContainerBase : System.Windows.Controls.ItemsControl
    {
        /// <summary>
        /// Identifies the <see cref="ChildrenSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildrenSourceProperty =
            DependencyProperty.Register("ChildrenSource", typeof(System.Collections.IEnumerable), typeof(BulletGraphContainerBase), new PropertyMetadata(ChildrenSourcePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Range"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeProperty =
            DependencyProperty.Register("Range", typeof(AutoRange), typeof(BulletGraphContainerBase), new PropertyMetadata(OnRangeChanged));

        /// <summary>
        /// Cached on first use; it stays null until the items panel can be found and is then never
        /// looked up again.
        /// </summary>
        private Panel panel;

        /// <summary>
        /// Gets or sets the children source.
        /// </summary>
        /// <value>
        /// An <see cref="T:System.Collections.Generic.IEnumerable{IProvideMeasureValue}"/>.
        /// </value>
        public System.Collections.IEnumerable ChildrenSource
        {
            get { return (System.Collections.IEnumerable)this.GetValue(BulletGraphContainerBase.ChildrenSourceProperty); }
            set { this.SetValue(BulletGraphContainerBase.ChildrenSourceProperty, value); }
        }

        /// <summary>
        /// The common range for the items from <see cref="ChildrenSource"/> property.
        /// </summary>
        /// <value>
        /// The <see cref="AutoRange"/> instance.
        /// </value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public AutoRange Range
        {
            get { return (AutoRange)this.GetValue(BulletGraphContainerBase.RangeProperty); }
            set { this.SetValue(BulletGraphContainerBase.RangeProperty, value); }
        }

        private System.Windows.Controls.Panel Panel
        {
            get
            {
                if (this.panel == null)
                {
                    this.panel = this.GetItemsPanel();
                }

                return this.panel;
            }
        }

        /// <summary>
        /// Called when the children source changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnChildrenSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // Handlers on the old source are removed before the new ones are added, so an old
            // collection no longer updates this container.
            this.DetachCollectionChanged(oldValue as INotifyCollectionChanged);
            this.DetachItemPropertyChanged(oldValue);

            this.AttachCollectionChanged(newValue as INotifyCollectionChanged);
            this.AttachItemPropertyChanged(newValue);

            if (this.Range != null)
            {
                this.SetRange(newValue);
            }

            // ItemsSource is set last, after the handlers are attached, so the generated items
            // come from the source now being watched.
            this.ItemsSource = this.ChildrenSource;
        }

        /// <summary>
        /// Raised when the collection empties, grows or shrinks or when the collection is refreshed.
        /// Updates the panel children arrangements.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnChildrenSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items get a range here; items already in the collection keep the range
            // they had.
            this.DetachItemPropertyChanged(e.OldItems);
            this.AttachItemPropertyChanged(e.NewItems);
            this.SetRange(e.NewItems);
        }

        /// <summary>
        /// Called when the child property changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnChildrenSourceItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // An item property change only rearranges the panel; it does not measure again.
            this.UpdatePanel();
        }

        /// <summary>
        /// Called when the <see cref="BulletGraphContainerBase.Range"/> changed.
        /// </summary>
        protected virtual void OnRangeChanged()
        {
            // Every item in the source gets the new range, not only new ones.
            this.SetRange(this.ChildrenSource);
        }

        /// <summary>
        /// Set the range for all items in the collection.
        /// </summary>
        /// <param name="collection">The collection of items.</param>
        protected void SetRange(System.Collections.IEnumerable collection)
        {
            if (collection == null)
            {
                return;
            }

            // Every item must implement IRequireRange; any other item throws an invalid cast here.
            foreach (IRequireRange item in collection)
            {
                item.Range = this.Range;
            }
        }

        /// <summary>
        /// Updates the panel arrangements.
        /// </summary>
        protected void UpdatePanel()
        {
            // Nothing happens until the items panel exists.
            if (this.Panel == null)
            {
                return;
            }

            this.Panel.InvalidateArrange();
        }

        private static void ChildrenSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as BulletGraphContainerBase).OnChildrenSourceChanged(e.OldValue as System.Collections.IEnumerable, e.NewValue as System.Collections.IEnumerable);
        }

        private static void OnRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as BulletGraphContainerBase).OnRangeChanged();
        }

        private void AttachCollectionChanged(INotifyCollectionChanged collection)
        {
            if (collection == null)
            {
                return;
            }

            collection.CollectionChanged += this.OnChildrenSourceCollectionChanged;
        }

        private void AttachItemPropertyChanged(System.Collections.IEnumerable collection)
        {
            if (collection == null)
            {
                return;
            }

            // Every item must implement INotifyPropertyChanged; any other item throws an invalid
            // cast here.
            foreach (INotifyPropertyChanged item in collection)
            {
                item.PropertyChanged += this.OnChildrenSourceItemChanged;
            }
        }

        private void DetachCollectionChanged(INotifyCollectionChanged collection)
        {
            if (collection == null)
            {
                return;
            }
            collection.CollectionChanged -= this.OnChildrenSourceCollectionChanged;
        }

        private void DetachItemPropertyChanged(System.Collections.IEnumerable collection)
        {
            if (collection == null)
            {
                return;
            }

            // Uses the same cast as attaching, so the same items must be passed to remove the
            // handlers.
            foreach (INotifyPropertyChanged item in collection)
            {
                item.PropertyChanged -= this.OnChildrenSourceItemChanged;
            }
        }
    }
}
