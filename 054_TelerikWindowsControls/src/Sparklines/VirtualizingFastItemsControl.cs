/*
 * Adds container virtualization to FastItemsControl. When IsVirtualizing is on, only data items
 * inside the index range reported by TryGetVisibleRange get containers, and they are realized
 * during ArrangeOverride. A dictionary maps data items to containers. Containers leaving the range
 * are collapsed and pushed onto a pool for reuse rather than removed from Children. An array
 * snapshot of ItemsSource, refreshed at the start of every source or collection change, lets the
 * range be read by index. Changes only invalidate arrange; the next ArrangeOverride does the
 * realization and then calls OnVisibleItemsChanged. With virtualization off, the work goes to the
 * base class.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Represents an <see cref="FastItemsControl"/> with virtualization capabilities.
    /// </summary>
    /// <typeparam name="TItem">The type of the item container.</typeparam>
    /// <typeparam name="TPanel">The type of the host panel.</typeparam>
    public abstract class VirtualizingFastItemsControl<TItem, TPanel> : FastItemsControl<TItem, TPanel>, IVirtualizingFastItemsControl
        where TItem : FrameworkElement, new()
        where TPanel : Panel, new()
       {
        #region Fields
        private bool isVirtualizing;
        /// <summary>
        /// Maps each data item to its realized container; entries are only added in ArrangeOverride
        /// while virtualizing.
        /// </summary>
        private Dictionary<object, TItem> visibleContainers = new Dictionary<object, TItem>();
        /// <summary>
        /// Containers that are still children but are collapsed and have no data context, waiting
        /// for GetContainer to reuse them.
        /// </summary>
        private Stack<TItem> collapsedContainers = new Stack<TItem>();
        /// <summary>
        /// Index-addressable copy of ItemsSource, reassigned by SetItemsArray on each source or
        /// collection change.
        /// </summary>
        private object[] itemsArray;
        #endregion

        /// <summary>
        /// Gets a collection of the visible item containers.
        /// </summary>
        /// <value>The visible item containers.</value>
        public IEnumerable VisibleContainers
        {
            get
            {
                if (isVirtualizing)
                {
                    // Dictionary values, so this enumeration has no defined order.
                    return visibleContainers.Values;
                }

                return this.Children;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance of the control has turned on virtualization capabilities.
        /// </summary>
        /// <value>If true, virtualization is enabled and the control visualizes only the visible items.</value>
        public bool IsVirtualizing
        {
            get
            {
                return this.isVirtualizing;
            }

            set
            {
                if (this.isVirtualizing != value)
                {
                    this.isVirtualizing = value;

                    // the container generator with support for virtualization is attached
                    if (value)
                    {
                        // Turning virtualization on drops every generated child and the pool;
                        // containers are then realized again by arrange passes.
                        this.Children.Clear();
                        this.collapsedContainers.Clear();
                        return;
                    }

                    // the container generator without support for virtualization is attached
                    this.visibleContainers.Clear();
                    // Turning it off forgets the visible map and has the base class regenerate
                    // containers for the whole current source.
                    base.ItemsSourceChanged(this.ItemsSource, null);
                }
            }
        }

        void IVirtualizingFastItemsControl.UpdateVisibleItems()
        {
            // Only schedules a layout pass; ArrangeOverride performs the actual realization.
            this.InvalidateArrange();
        }

        internal override void ItemsSourceChanged(object newSource, object oldSource)
        {
            // The snapshot is refreshed first because ResetItemsSource reads its count and
            // ArrangeOverride indexes into it.
            this.SetItemsArray();

            if (!isVirtualizing)
            {
                base.ItemsSourceChanged(newSource, oldSource);
                return;
            }

            this.ResetItemsSource(newSource as IEnumerable, oldSource as IEnumerable);
            this.UpdateVisibleItems();
        }

        internal override void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetItemsArray();

            if (!this.isVirtualizing)
            {
                base.ItemsSourceCollectionChanged(sender, e);
                return;
            }

            // Remove and Replace release the containers of the removed items. Other actions rely
            // on the following arrange pass to reconcile the map with the new snapshot.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    foreach (object oldItem in e.OldItems)
                    {
                        TItem container;
                        if (this.visibleContainers.TryGetValue(oldItem, out container))
                        {
                            ClearContainer(oldItem, container);
                        }
                    }
                    break;
                // Reset event arguments carry no item lists, so ResetItemsSource receives two
                // nulls, skips trimming and only raises OnItemsChanged.
                case NotifyCollectionChangedAction.Reset:
                    IEnumerable newItemsSource = e.NewItems;
                    IEnumerable oldItemsSource = e.OldItems;
                    this.ResetItemsSource(newItemsSource, oldItemsSource);
                    break;
            }

            this.UpdateVisibleItems();
        }

        internal virtual bool TryGetVisibleRange(out int startIndex, out int endIndex)
        {
            // With no range reported, ArrangeOverride realizes nothing; derived classes supply the
            // real range.
            startIndex = -1;
            endIndex = -1;
            return false;
        }

        internal virtual bool IsItemVisible(object dataItem)
        {
            return true;
        }

        internal bool IsContainerInVisibleRange(object dataItem)
        {
            if (!this.isVirtualizing)
            {
                return true;
            }

            return this.visibleContainers.ContainsKey(dataItem);
        }

        /// <summary>
        /// Positions child elements.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that the object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.isVirtualizing)
            {
                int startIndex;
                int endIndex;
                if (this.TryGetVisibleRange(out startIndex, out endIndex))
                {
                    List<object> itemsToAdd = new List<object>();
                    HashSet<object> itemsInVisibleRange = new HashSet<object>();

                    // The range is inclusive over the snapshot. Example: with range 2..4 and
                    // containers for items 1..3, items 2 and 3 are kept, item 1 is released and
                    // item 4 is queued.
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        // points are indexed from left (0 index) to right 
                        object dataItem = this.itemsArray[i];
                        if (this.visibleContainers.ContainsKey(dataItem))
                        {
                            itemsInVisibleRange.Add(dataItem);
                        }
                        else
                        {
                            itemsToAdd.Add(dataItem);
                        }
                    }

                    // Keys are copied because ClearContainer removes entries during the loop.
                    // Releasing stale containers before realizing new ones fills the pool, so new
                    // items reuse those containers instead of adding children.
                    List<object> visibleItems = new List<object>(this.visibleContainers.Keys);
                    foreach (var dataItem in visibleItems)
                    {
                        if (!itemsInVisibleRange.Contains(dataItem))
                        {
                            var itemContainer = this.visibleContainers[dataItem];
                            this.ClearContainer(dataItem, itemContainer);
                        }
                    }

                    var itemStyle = this.ItemStyle;
                    foreach (var dataItem in itemsToAdd)
                    {
                        // Skips a data item that occurs more than once in the range, so it never
                        // gets a second container.
                        if (this.visibleContainers.ContainsKey(dataItem))
                        {
                            continue;
                        }

                        var container = this.GetContainer();
                        this.visibleContainers[dataItem] = container;
                        container.DataContext = dataItem;

                        // A pooled container stays Collapsed unless the item is visible; a freshly
                        // created container keeps its default Visible.
                        if (this.IsItemVisible(dataItem))
                        {
                            container.Visibility = Visibility.Visible;
                        }

                        if (itemStyle != null)
                        {
                            container.Style = itemStyle;
                        }
                    }
                    this.OnVisibleItemsChanged();
                }

                // The host panel is invalidated even when no visible range was available.
                var hostPanel = this.HostPanel;
                hostPanel.InvalidateArrange();
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Called when visible items are changed.
        /// </summary>
        protected virtual void OnVisibleItemsChanged()
        {
        }

        private TItem GetContainer()
        {
            // Pooled containers are already in Children, so only newly created ones are added.
            if (collapsedContainers.Count > 0)
            {
                return collapsedContainers.Pop();
            }

            TItem result = new TItem();
            this.Children.Add(result);
            return result;
        }

        private void ClearContainer(object dataItem, TItem container)
        {
            // The container stays a child; it only loses its data link and is hidden, which lets
            // GetContainer reuse it without touching Children.
            container.DataContext = null;
            container.Visibility = Visibility.Collapsed;
            this.visibleContainers.Remove(dataItem);
            this.collapsedContainers.Push(container);
        }

        private void ResetItemsSource(IEnumerable newItemsSource, IEnumerable oldItemsSource)
        {
            // Trimming only happens when the old source is non-null. Otherwise the pool keeps all
            // its containers.
            if (oldItemsSource != null)
            {
                // Example: 10 containers (visible plus pooled) and a new snapshot of 6 items
                // remove 4 children, taking from the dictionary first and then from the pool. When
                // the new count is equal or larger, nothing is removed.
                int count = this.visibleContainers.Count + this.collapsedContainers.Count;
                int newCount = this.itemsArray.Count();

                for (int i = count - newCount; i > 0; i--)
                {
                    TItem container;
                    if (this.visibleContainers.Count != 0)
                    {
                        var item = this.visibleContainers.Last();
                        container = item.Value;
                        this.visibleContainers.Remove(item.Key);
                    }
                    else
                    {
                        container = this.collapsedContainers.Pop();
                    }

                    this.Children.Remove(container);
                }

                // Every remaining visible container goes back to the pool, so the next arrange
                // pass realizes items from the new source.
                List<object> visibleItems = new List<object>(this.visibleContainers.Keys);
                foreach (var dataItem in visibleItems)
                {
                    var itemContainer = this.visibleContainers[dataItem];
                    this.ClearContainer(dataItem, itemContainer);
                }
            }

            OnItemsChanged();
        }

        private object[] SetItemsArray()
        {
            var source = this.ItemsSource as IEnumerable;
            if (source != null)
            {
                // When the source is null, the snapshot is emptied. The return value is
                // always null.
                this.itemsArray = source.Cast<object>().ToArray();
            }
            else
            {
                this.itemsArray = new object[0];
            }
            return null;
        }

        private void UpdateVisibleItems()
        {
            ((IVirtualizingFastItemsControl)this).UpdateVisibleItems();
        }
    }
}
