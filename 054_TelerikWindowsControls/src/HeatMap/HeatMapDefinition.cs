/*
 * Holds a two-dimensional data source for the heat map and relays its changes to listeners as
 * internal events, while keeping SelectedItems consistent with ItemsSource. Derived classes supply
 * Source, headers and colors, and rebuild their source in OnItemsSourceChanged; row, column and
 * cell data are read through Source. Whenever ItemsSource is replaced, or the table resets or
 * gains or loses rows or columns, selected items no longer found in ItemsSource are dropped and
 * SelectedItemsChanged is raised. Structural notifications run in a fixed order: the before event,
 * then selection pruning and its notification, then the after event.
 */
namespace Telerik.Windows.Controls.HeatMap
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Represents the base class for two-dimensional <see cref="IEnumerable"/> data sources to be displayed in the <see cref="RadHeatMap"/> control.
    /// </summary>
    public abstract class HeatMapDefinition : InheritanceContextPropagator
    {
        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
          "ItemsSource",
          typeof(IEnumerable),
          typeof(HeatMapDefinition),
          new PropertyMetadata(null, ItemsSourcePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
          "SelectedItems",
          typeof(IList),
          typeof(HeatMapDefinition),
          new PropertyMetadata(null, SelectedItemsPropertyChanged));

        /// <summary>
        /// Raised by RaiseReset before the selection is pruned, so listeners still see the
        /// selection as it was; Reset follows once pruning and SelectedItemsChanged are done.
        /// </summary>
        internal event EventHandler Resetting;

        internal event EventHandler Reset;

        /// <summary>
        /// RowsChanging/RowsChanged and ColumnsChanging/ColumnsChanged bracket selection pruning
        /// the same way; only the after events carry the TableChangedEventArgs.
        /// </summary>
        internal event EventHandler RowsChanging;

        internal event EventHandler<TableChangedEventArgs> RowsChanged;

        internal event EventHandler ColumnsChanging;

        internal event EventHandler<TableChangedEventArgs> ColumnsChanged;

        internal event EventHandler<ColorChangedEventArgs> ColorChanged;

        internal event EventHandler<HeaderChangedEventArgs> RowHeaderChanged;

        internal event EventHandler<HeaderChangedEventArgs> ColumnHeaderChanged;

        /// <summary>
        /// Raised from OnSelectedItemsChanged, which runs after ItemsSource or SelectedItems is
        /// replaced, after the selected list raises CollectionChanged, and during every reset, row
        /// change or column change.
        /// </summary>
        internal event EventHandler SelectedItemsChanged;

        protected HeatMapDefinition()
        {
            // Assigning through the property runs SelectedItemsPropertyChanged, so the new
            // collection's CollectionChanged is hooked and in-place additions or removals raise
            // SelectedItemsChanged.
            SelectedItems = new ObservableCollection<object>();
        }

        [Description("Gets or sets the items source.")]
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(HeatMapDefinition.ItemsSourceProperty);
            }
            set
            {
                SetValue(HeatMapDefinition.ItemsSourceProperty, value);
            }
        }

        [Description("Gets or sets the selected items.")]
        public IList SelectedItems
        {
            get
            {
                return (IList)GetValue(HeatMapDefinition.SelectedItemsProperty);
            }
            set
            {
                SetValue(HeatMapDefinition.SelectedItemsProperty, value);
            }
        }

        /// <summary>
        /// Supplied by the derived class; RowsCount, ColumnsCount, GetValue and GetDataItem all
        /// read through it.
        /// </summary>
        internal abstract IHeatMapSource Source { get; }

        internal int RowsCount
        {
            get
            {
                return Source.RowsCount;
            }
        }

        internal int ColumnsCount
        {
            get
            {
                return Source.ColumnsCount;
            }
        }

        internal abstract object GetRowHeader(int index);

        internal abstract object GetColumnHeader(int index);

        internal abstract int GetColor(int rowIndex, int columnIndex);

        internal void RaiseReset()
        {
            if (Resetting != null)
            {
                Resetting(this, EventArgs.Empty);
            }

            // Pruning happens between the two events so Reset listeners never see selected items
            // that the new data no longer contains.
            this.EnsureSelectedItemsAreInItemsSource();
            this.OnSelectedItemsChanged();

            if (Reset != null)
            {
                Reset(this, EventArgs.Empty);
            }
        }

        internal void RaiseRowsChanged(TableChangedEventArgs e)
        {
            if (RowsChanging != null)
            {
                RowsChanging(this, EventArgs.Empty);
            }

            this.EnsureSelectedItemsAreInItemsSource();
            this.OnSelectedItemsChanged();

            if (RowsChanged != null)
            {
                RowsChanged(this, e);
            }
        }

        internal void RaiseColumnsChanged(TableChangedEventArgs e)
        {
            if (ColumnsChanging != null)
            {
                ColumnsChanging(this, EventArgs.Empty);
            }
            
            this.EnsureSelectedItemsAreInItemsSource();
            this.OnSelectedItemsChanged();

            if (ColumnsChanged != null)
            {
                ColumnsChanged(this, e);
            }
        }

        internal void RaiseColorChanged(ColorChangedEventArgs e)
        {
            if (ColorChanged != null)
            {
                ColorChanged(this, e);
            }
        }

        internal void RaiseRowHeaderChanged(HeaderChangedEventArgs e)
        {
            if (RowHeaderChanged != null)
            {
                RowHeaderChanged(this, e);
            }
        }

        internal void RaiseColumnHeaderChanged(HeaderChangedEventArgs e)
        {
            if (ColumnHeaderChanged != null)
            {
                ColumnHeaderChanged(this, e);
            }
        }

        internal void RaiseSelectedItemsChanged()
        {
            if (this.SelectedItemsChanged != null)
            {
                this.SelectedItemsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This overload takes two ints, so it does not replace
        /// DependencyObject.GetValue(DependencyProperty), which the ItemsSource and SelectedItems
        /// getters still call.
        /// </summary>
        internal double GetValue(int rowIndex, int columnIndex)
        {
            return Source.GetValue(rowIndex, columnIndex);
        }

        internal object GetDataItem(int rowIndex, int columnIndex)
        {
            return Source.GetDataItem(rowIndex, columnIndex);
        }

        internal virtual void OnSelectedItemsChanged()
        {
            this.RaiseSelectedItemsChanged();
        }

        /// <summary>
        /// The base definition reports no cell, row or column selection; derived classes override
        /// these to report it.
        /// </summary>
        internal virtual bool IsCellSelected(int rowIndex, int columnIndex)
        {
            return false;
        }

        internal virtual bool IsRowSelected(int rowIndex)
        {
            return false;
        }

        internal virtual bool IsColumnSelected(int rowIndex)
        {
            return false;
        }

        protected abstract void OnItemsSourceChanged();

        private static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapDefinition owner = (HeatMapDefinition)sender;
            // The derived class rebuilds its Source before pruning, and listeners are notified
            // last, once the selection matches the new items.
            owner.OnItemsSourceChanged();
            owner.EnsureSelectedItemsAreInItemsSource();
            owner.OnSelectedItemsChanged();
        }

        private static void SelectedItemsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapDefinition owner = (HeatMapDefinition)sender;

            // The subscription moves from the old list to the new one so a replaced list no longer
            // drives notifications; a list without INotifyCollectionChanged is not observed, so
            // changing it in place raises nothing until the property is set again.
            var oldCollection = e.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= owner.SelectedItems_CollectionChanged;
            }

            var newCollection = e.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += owner.SelectedItems_CollectionChanged;
            }

            ((HeatMapDefinition)sender).OnSelectedItemsChanged();
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnSelectedItemsChanged();
        }

        private void EnsureSelectedItemsAreInItemsSource()
        {
            var selectedItems = this.SelectedItems;
            var itemsSource = this.ItemsSource;
            // Items are compared with the default Equals and GetHashCode used by HashSet<object>.
            // Example: selected {A, B, C} and ItemsSource [A, C, D] leave {B} in the set, so only
            // B is removed from SelectedItems.
            if (selectedItems != null && itemsSource != null)
            {
                // Copying the selection into a set first avoids removing from SelectedItems while
                // enumerating it; an item listed twice in SelectedItems enters the set once, so
                // Remove is called once for it.
                var itemsToRemoveFromSelected = new HashSet<object>();
                foreach (var item in selectedItems)
                {
                    itemsToRemoveFromSelected.Add(item);
                }

                foreach (var item in itemsSource)
                {
                    itemsToRemoveFromSelected.Remove(item);
                }

                // If the list raises CollectionChanged, each Remove here, and the Clear below,
                // also runs OnSelectedItemsChanged through SelectedItems_CollectionChanged before
                // the caller's own call.
                foreach (object item in itemsToRemoveFromSelected)
                {
                    selectedItems.Remove(item);
                }
            }
            else if (selectedItems != null && itemsSource == null)
            {
                // A null ItemsSource empties the selection; a null SelectedItems is left
                // untouched.
                selectedItems.Clear();
            }
        }
    }
}
