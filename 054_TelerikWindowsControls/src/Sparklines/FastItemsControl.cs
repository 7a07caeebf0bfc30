using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// Represents a light-weight items control.
    /// </summary>
    /// <typeparam name="TItem">The type of the visual item to create for each data item.</typeparam>
    /// <typeparam name="TPanel">The type of the host panel.</typeparam>
    public abstract class FastItemsControl<TItem, TPanel> : FastItemsControlBase
        where TItem : FrameworkElement, new()
        where TPanel : Panel, new()
    {
        /// <summary>
        /// Identifies the <see cref="FastItemsControl{TItem,TPanel}.ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(FastItemsControl<TItem, TPanel>), new PropertyMetadata(ItemsSourceChanged));

        /// <summary>
        /// Identifies the <see cref="FastItemsControl{TItem,TPanel}.ItemStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty =
            DependencyProperty.Register("ItemStyle", typeof(Style), typeof(FastItemsControl<TItem, TPanel>), new PropertyMetadata(ItemStyleChanged));

        /// <summary>
        /// Created lazily by HostPanel, so items can be added before a template is applied.
        /// </summary>
        private TPanel hostPanel;

        /// <summary>
        /// The property getters read these cached copies rather than GetValue; the change callbacks
        /// are the only place they are updated.
        /// </summary>
        private object cachedItemsSource;
        private Style cachedItemStyle;

        /// <summary>
        /// Gets or sets the ItemsSource
        /// </summary>
        public object ItemsSource
        {
            get
            {
                // Returns the last value passed through the change callback, which matches the
                // dependency property value.
                return this.cachedItemsSource;
            }

            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ItemStyle
        /// </summary>
        public Style ItemStyle
        {
            get
            {
                return this.cachedItemStyle;
            }

            set
            {
                this.SetValue(ItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets the child items.
        /// </summary>
        protected UIElementCollection Children
        {
            get
            {
                return this.HostPanel.Children;
            }
        }

        /// <summary>
        /// Gets the panel that holds the child items.
        /// </summary>
        protected TPanel HostPanel
        {
            get
            {
                // The panel is built on first use and then reused, so the same instance survives
                // template reapplication.
                if (this.hostPanel == null)
                {
                    this.hostPanel = new TPanel();
                }

                return this.hostPanel;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Throws when the template lacks the root part, because ControlRoot is then null.
            this.ControlRoot.Child = this.HostPanel;
        }

        internal override void InvalidatePanel()
        {
            // HostPanel creates a panel on demand, so this check always passes.
            if (this.HostPanel != null)
            {
                this.HostPanel.InvalidateMeasure();
            }
        }

        internal virtual void ItemsSourceChanged(object newSource, object oldSource)
        {
            // All visuals are dropped and rebuilt from the new source; nothing is reused between
            // sources.
            this.Children.Clear();

            // A source that is not enumerable, including null, leaves the panel empty but still
            // raises OnItemsChanged.
            var enumerable = newSource as IEnumerable;
            if (enumerable != null)
            {
                this.AddItems(enumerable);
            }

            this.OnItemsChanged();
        }

        internal virtual void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move actions fall through untouched, so the visual order can drift from the
            // collection order.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.AddItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.RemoveItems(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replaced items are removed and the new ones appended at the end, not put in
                    // the old position.
                    this.RemoveItems(e.OldItems);
                    this.AddItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.Children.Clear();
                    // A sender that is not enumerable gives null, which AddItems ignores, leaving
                    // the panel empty.
                    this.AddItems(sender as IEnumerable);
                    break;
            }

            // Runs after every notification, so derived classes refresh all children even for a
            // single change.
            this.OnItemsChanged();
        }

        /// <summary>
        /// Called when the items have changed.
        /// </summary>
        protected virtual void OnItemsChanged()
        {
        }

        /// <summary>
        /// Called when an item is added.
        /// </summary>
        /// <param name="visualItem">The visual item that is added.</param>
        /// <param name="dataItem">The data item that is added.</param>
        protected virtual void OnItemAdded(TItem visualItem, object dataItem)
        {
        }

        /// <summary>
        /// Called when an item is removed.
        /// </summary>
        /// <param name="visualItem">The visual item that is removed.</param>
        /// <param name="dataItem">The data item that is removed.</param>
        protected virtual void OnItemRemoved(TItem visualItem, object dataItem)
        {
        }

        private static void ItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as FastItemsControl<TItem, TPanel>;
            // Cache is updated before the handlers are moved and the panel is rebuilt, so the
            // getter already returns the new source during the rebuild.
            control.cachedItemsSource = e.NewValue;
            // Unhooking the old collection first stops its later changes from touching the panel
            // built for the new one.
            control.DetachCollectionChanged(e.OldValue as INotifyCollectionChanged);
            control.AttachCollectionChanged(e.NewValue as INotifyCollectionChanged);
            control.ItemsSourceChanged(e.NewValue, e.OldValue);
        }

        private static void ItemStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as FastItemsControl<TItem, TPanel>;
            // Only items created after this point get the new style; visuals already in the panel
            // keep their old one.
            control.cachedItemStyle = e.NewValue as Style;
        }

        private void AddItems(IEnumerable data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var dataItem in data)
            {
                var visualItem = new TItem
                    {
                        DataContext = dataItem
                    };

                // A null style is skipped so the visual keeps its own default style.
                if (this.ItemStyle != null)
                {
                    visualItem.Style = this.ItemStyle;
                }

                this.Children.Add(visualItem);
                // The hook runs after the visual is in the panel, so overrides can rely on it
                // being a child.
                this.OnItemAdded(visualItem, dataItem);
            }
        }

        private void AttachCollectionChanged(INotifyCollectionChanged collection)
        {
            if (collection != null)
            {
                collection.CollectionChanged += this.ItemsSourceCollectionChanged;
            }
        }

        private void DetachCollectionChanged(INotifyCollectionChanged collection)
        {
            if (collection != null)
            {
                collection.CollectionChanged -= this.ItemsSourceCollectionChanged;
            }
        }

        private TItem FindVisualItemFromDataItem(object dataItem)
        {
            // Matches by equality on DataContext and takes the first hit, so equal duplicate
            // values remove the earliest visual; First throws when no visual matches.
            return this.Children.Cast<TItem>().Where(child => object.Equals(child.DataContext, dataItem)).First();
        }

        private void RemoveItems(IEnumerable data)
        {
            if (data == null)
            {
                return;
            }

            // Each removed data item costs a linear scan of the children.
            foreach (var dataItem in data)
            {
                var visualItem = this.FindVisualItemFromDataItem(dataItem);
                this.Children.Remove(visualItem);
                this.OnItemRemoved(visualItem, dataItem);
            }
        }
    }
}
