/*
 * Creates and pools row containers for the grid, keyed by row item, and answers item, container
 * and index lookups over them. A container moves between three states: realized (bound to an
 * item), released (cleared but still visible) and recycled (collapsed). GetContainerForItem
 * returns an item's realized container or reuses a pooled one of the matching type, preferring
 * released over recycled. It returns null when nothing is pooled; CreateContainerForItem then
 * builds a new container. Refresh and Dispose push realized containers through release and recycle
 * before emptying every pool, and Rows maps between indices and items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Data;


namespace Telerik.Windows.Controls.GridView {
    internal class FlatContainerGenerator : IContainerGeneratorInternal, IDisposable {
        /// <summary>
        /// Set by casting the generator host in the constructor; a host of another type throws
        /// InvalidCastException there.
        /// </summary>
        private readonly GridViewDataControl gridViewDataControl;
        /// <summary>
        /// Containers cleared from their items but left visible, queued by container type until
        /// they are recycled or reused.
        /// </summary>
        private readonly Dictionary<Type, Queue<IVirtualizedContainer>> releasedContainers;
        /// <summary>
        /// Collapsed containers queued by type; they are reused only when the released queue for
        /// that type is empty.
        /// </summary>
        private readonly Dictionary<Type, Queue<IVirtualizedContainer>> recycledContainers;

        internal FlatContainerGenerator(IGeneratorHost generatorHost) {
            this.gridViewDataControl = (GridViewDataControl)generatorHost;
            this.Rows = new Rows(this.gridViewDataControl.Items, this.gridViewDataControl.IsGroupExpanded, this.gridViewDataControl.ShowGroupFooters, this.gridViewDataControl.RefreshVirtualizingPanelDispatch, this.gridViewDataControl.RefreshVirtualizingPanelOnItemsChangedDispatch, this.gridViewDataControl.IsNewRowVisibleFunc);
            // Maps each realized row item to its container, comparing keys with RowItemComparer.
            this.RealizedContainers = new Dictionary<object, IVirtualizedContainer>(new RowItemComparer<object>());
            this.releasedContainers = new Dictionary<Type, Queue<IVirtualizedContainer>>(new TypeEqualityComparer());
            this.recycledContainers = new Dictionary<Type, Queue<IVirtualizedContainer>>(new TypeEqualityComparer());
        }

        public Dictionary<object, IVirtualizedContainer> RealizedContainers { get; private set; }

        public Rows Rows { get; private set; }

        public void ReleaseAllRealizedContainers() {
            // ToArray takes a snapshot because releasing removes entries from RealizedContainers,
            // which would otherwise break the enumeration.
            foreach (KeyValuePair<object, IVirtualizedContainer> realizedContainer in this.RealizedContainers.ToArray()) {
                this.ReleaseRealizedContainer(realizedContainer.Key, realizedContainer.Value);
            }
        }

        public void ReleaseRealizedContainer(object item) {
            if (item == null) {
                return;
            }

            IVirtualizedContainer container = null;
            if (this.RealizedContainers.TryGetValue(item, out container)) {
                this.ReleaseRealizedContainer(item, container);
            }
        }

        private void ReleaseRealizedContainer(object item, IVirtualizedContainer container) {
            // A container flagged ShouldNotRecycle stays realized and keyed to its item; it is
            // only given a z-index of -30000 and is not cleared or pooled.
            if (container.ShouldNotRecycle) {
                Panel.SetZIndex(container.Container, -30000);
                return;
            }

            // The entry is removed before Clear so that lookups no longer resolve the item to this
            // container.
            this.RealizedContainers.Remove(item);

            container.Clear(this.gridViewDataControl);

            // The queue for a container type is created on its first release.
            if (!this.releasedContainers.ContainsKey(container.ContainerType)) {
                this.releasedContainers.Add(container.ContainerType, new Queue<IVirtualizedContainer>());
            }
            this.releasedContainers[container.ContainerType].Enqueue(container);
        }

        public void RecycleAllReleasedContainers() {
            // Every released container is collapsed and moved to the recycled pool; the released
            // queues end up empty but keep their keys.
            foreach (Type containerType in this.releasedContainers.Keys) {
                Queue<IVirtualizedContainer> containers = this.releasedContainers[containerType];
                while (containers.Count > 0) {
                    var container = containers.Dequeue();
                    container.Container.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    if (!this.recycledContainers.ContainsKey(container.ContainerType)) {
                        this.recycledContainers.Add(container.ContainerType, new Queue<IVirtualizedContainer>());
                    }
                    this.recycledContainers[container.ContainerType].Enqueue(container);
                }
            }
        }

        private static Type GetContainerTypeForItem(object item, Type defaultContainerType) {
            GroupRowItem groupRowItem = item as GroupRowItem;
            if (groupRowItem != null) {
                switch (groupRowItem.RowType) {
                    case GroupRowType.GroupHeader:
                        return typeof(GroupHeaderRow);
                    case GroupRowType.GroupFooter:
                        return typeof(GridViewGroupFooterRow);
                }
            }

            // Group headers and footers get fixed types. Any other item, including a GroupRowItem
            // with another RowType, uses the host's default type, or GridViewRow when that is
            // null.
            return defaultContainerType ?? typeof(GridViewRow);
        }

        public IVirtualizedContainer GetContainerForItem(object item) {
            IVirtualizedContainer container = null;
            // An item that is already realized gets its existing container back, and ShouldPrepare
            // is left unchanged.
            if (this.RealizedContainers.TryGetValue(item, out container)) {
                return container;
            }

            Type type = GetContainerTypeForItem(item, (this.gridViewDataControl as IGeneratorHost)?.DefaultContainerType);

            Queue<IVirtualizedContainer> containersPool = null;
            // Released containers are still visible and are taken first; a recycled one must have
            // its collapsed Visibility cleared before use.
            if (this.releasedContainers.TryGetValue(type, out containersPool)
                && containersPool.Count > 0) {
                container = containersPool.Dequeue();
            } else if (this.recycledContainers.TryGetValue(type, out containersPool)
                       && containersPool.Count > 0) {
                container = containersPool.Dequeue();
                container.Container.ClearValue(UIElement.VisibilityProperty);
            }
            if (container != null) {
                this.RealizedContainers.Add(item, container);
                // A reused container gets ShouldPrepare set, just as a newly created one does.
                container.ShouldPrepare = true;
            }
            return container;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the item already has a realized container, so
        /// this is meant for items GetContainerForItem could not serve.
        /// </summary>
        public IVirtualizedContainer CreateContainerForItem(object item) {
            IVirtualizedContainer container = null;
            GroupRowItem groupRowItem = item as GroupRowItem;
            if (groupRowItem != null) {
                switch (groupRowItem.RowType) {
                    case GroupRowType.GroupHeader:
                        container = new GroupHeaderRow();
                        break;
                    case GroupRowType.GroupFooter:
                        container = new GridViewGroupFooterRow();
                        ((GridViewGroupFooterRow)container).SetBinding(GridViewRowItem.IndentLevelProperty, new System.Windows.Data.Binding("GroupDescriptors.Count") { Source = this.gridViewDataControl });
                        break;
                }
            } else {
                container = (IVirtualizedContainer)this.gridViewDataControl.GetContainerForItemInternal(item);
            }

            this.RealizedContainers.Add(item, container);
            container.ShouldPrepare = true;
            return container;
        }

        /// <summary>
        /// Releasing and then recycling runs Clear and collapse on every pooled container before
        /// the pools are emptied. Containers flagged ShouldNotRecycle skip both steps and are
        /// simply dropped by the Clear that follows.
        /// </summary>
        void IDisposable.Dispose() {
            this.ReleaseAllRealizedContainers();
            this.RecycleAllReleasedContainers();
            this.RealizedContainers.Clear();
            this.releasedContainers.Clear();
            this.recycledContainers.Clear();
            this.Rows.Dispose();
        }

        /// <summary>
        /// Besides draining the pools, this invalidates both Rows caches, updates the host's
        /// grouping flag from the GroupDescriptors count, and empties the virtualizing panel's
        /// children when a panel exists.
        /// </summary>
        void IContainerGeneratorInternal.Refresh() {
            this.ReleaseAllRealizedContainers();
            this.RecycleAllReleasedContainers();
            this.RealizedContainers.Clear();
            this.releasedContainers.Clear();
            this.recycledContainers.Clear();
            this.Rows.InvalidateGroupToRowCountCache();
            this.Rows.InvalidateRowToIndexCache();
            ((IGeneratorHost)this.gridViewDataControl).SetIsGrouping(this.gridViewDataControl.GroupDescriptors.Count > 0);
            if (this.gridViewDataControl.VirtualizingPanel != null) {
                this.gridViewDataControl.VirtualizingPanel.Children.Clear();
            }
        }

        /// <summary>
        /// Only releases; the released containers stay visible and reusable until
        /// RecycleAllReleasedContainers runs.
        /// </summary>
        void IContainerGeneratorInternal.Release() {
            this.ReleaseAllRealizedContainers();
        }

        void IContainerGeneratorInternal.ChangeAlternationCount() {
        }

        /// <summary>
        /// True while at least one container is realized.
        /// </summary>
        bool IContainerGeneratorInternal.ContainersAreGenerated {
            get { return this.RealizedContainers.Count > 0; }
        }

        DependencyObject IContainerGenerator.ContainerFromItem(object item) {
            IVirtualizedContainer container = null;

            // A group resolves to its realized header row, found by reference match on the
            // GroupRowItem's Group. Footers are never returned this way, and an unrealized header
            // gives null.
            IGroup group = item as IGroup;
            if (group != null) {
                GroupRowItem groupHeader = this.RealizedContainers.Keys.OfType<GroupRowItem>().FirstOrDefault(gri => ReferenceEquals(gri.Group, group) && gri.RowType == GroupRowType.GroupHeader);
                if (groupHeader != null) {
                    return this.RealizedContainers[groupHeader] as DependencyObject;
                }
            } else if (item != null) {
                if (this.RealizedContainers.TryGetValue(item, out container)) {
                    return container as DependencyObject;
                }
            }

            return null;
        }

        object IContainerGenerator.ItemFromContainer(DependencyObject container) {
            // Linear scan comparing containers by reference; returns null when the container is
            // not realized.
            foreach (KeyValuePair<object, IVirtualizedContainer> keyValuePair in this.RealizedContainers) {
                if (keyValuePair.Value == container) {
                    return keyValuePair.Key;
                }
            }
            return null;
        }

        DependencyObject IContainerGenerator.ContainerFromIndex(int index) {
            DependencyObject container;

            // A null entry in Rows can still have a container, realized under a NullItem key that
            // carries its index, so realized NullItems are searched for that index.
            object item = this.Rows[index];
            if (item != null) {
                return ((IContainerGenerator)this).ContainerFromItem(item);
            }

            foreach (NullItem nullItem in this.RealizedContainers.Keys.OfType<NullItem>()) {
                if (nullItem.Index == index) {
                    if ((container = this.RealizedContainers[nullItem] as DependencyObject) != null) {
                        return container;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns -1 when the container is not realized; otherwise the item's position in Rows.
        /// </summary>
        int IContainerGenerator.IndexFromContainer(DependencyObject container) {
            object item = ((IContainerGenerator)this).ItemFromContainer(container);
            if (item != null) {
                return this.Rows.IndexOf(item);
            }

            return -1;
        }
    }
}
