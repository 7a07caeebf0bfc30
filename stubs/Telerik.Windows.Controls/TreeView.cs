// Stand-in for the control core's tree view (Telerik.Windows.Controls.Navigation: RadTreeView, RadTreeViewItem and
// its drag-drop options), built on ItemsControl: multiple selection kept in SelectedItems, load on demand when an
// empty item expands, and dragging the selected items onto an item (before, inside or after it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

namespace Telerik.Windows.Controls
{
    /// <summary>Where a dragged item goes relative to the item under the mouse.</summary>
    public enum DropPosition
    {
        Before,
        Inside,
        After
    }

    /// <summary>What a drop does with the dragged items.</summary>
    public enum DropAction
    {
        Move,
        Copy,
        None
    }

    /// <summary>The container that was prepared for an item of a tree view.</summary>
    public class RadTreeViewItemPreparedEventArgs : EventArgs
    {
        public RadTreeViewItemPreparedEventArgs(RadTreeViewItem preparedItem)
        {
            this.PreparedItem = preparedItem;
        }

        public RadTreeViewItem PreparedItem { get; private set; }
    }

    /// <summary>A tree of items with multiple selection, load on demand and drag-drop.</summary>
    public class RadTreeView : ItemsControl
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent LoadOnDemandEvent = EventManager.RegisterRoutedEvent(
            "LoadOnDemand", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(SelectionMode), typeof(RadTreeView), new PropertyMetadata(SelectionMode.Single));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(RadTreeView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty IsLoadOnDemandEnabledProperty = DependencyProperty.Register(
            "IsLoadOnDemandEnabled", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.Register(
            "IsDragDropEnabled", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false, OnIsDragDropEnabledChanged));

        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();
        private bool syncing;

        static RadTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTreeView), new FrameworkPropertyMetadata(typeof(RadTreeView)));
        }

        public RadTreeView()
        {
            this.selectedItems.CollectionChanged += this.OnSelectedItemsChanged;
            this.AddHandler(UIElement.PreviewDragOverEvent, new System.Windows.DragEventHandler(this.OnPreviewDragOver), true);
            DragDropManager.AddDragInitializeHandler(this, this.OnDragInitialize);
            DragDropManager.AddDropHandler(this, this.OnDrop);
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RadRoutedEventHandler LoadOnDemand
        {
            add { this.AddHandler(LoadOnDemandEvent, value); }
            remove { this.RemoveHandler(LoadOnDemandEvent, value); }
        }

        /// <summary>Raised when a container has been prepared for an item (at any depth).</summary>
        public event EventHandler<RadTreeViewItemPreparedEventArgs> ItemPrepared;

        /// <summary>The selected items, in selection order; changing it selects and deselects.</summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return this.selectedItems; }
        }

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)this.GetValue(SelectionModeProperty); }
            set { this.SetValue(SelectionModeProperty, value); }
        }

        public bool IsLoadOnDemandEnabled
        {
            get { return (bool)this.GetValue(IsLoadOnDemandEnabledProperty); }
            set { this.SetValue(IsLoadOnDemandEnabledProperty, value); }
        }

        public bool IsDragDropEnabled
        {
            get { return (bool)this.GetValue(IsDragDropEnabledProperty); }
            set { this.SetValue(IsDragDropEnabledProperty, value); }
        }

        /// <summary>The realized containers, depth first.</summary>
        internal IEnumerable<RadTreeViewItem> Containers
        {
            get { return Realized(this); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            this.OnContainerPrepared((RadTreeViewItem)element);
        }

        internal void OnContainerPrepared(RadTreeViewItem container)
        {
            container.IsSelected = this.selectedItems.Contains(container.Item);
            var handler = this.ItemPrepared;
            if (handler != null)
            {
                handler(this, new RadTreeViewItemPreparedEventArgs(container));
            }
        }

        /// <summary>A click on an item: selects it alone, or with Ctrl toggles it (multiple or extended mode).</summary>
        internal void OnItemClicked(RadTreeViewItem container)
        {
            // Only a Ctrl-click toggles in this stub, and that holds in Multiple mode as well as
            // Extended mode. Shift-click range selection is not handled at all. In the library, a
            // plain click toggles an item in Multiple mode, and Shift extends a range in Extended
            // mode.
            bool toggle = this.SelectionMode != SelectionMode.Single && (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (toggle)
            {
                container.IsSelected = !container.IsSelected;
                return;
            }

            if (this.selectedItems.Count == 1 && object.Equals(this.selectedItems[0], container.Item))
            {
                return;
            }

            this.selectedItems.Clear();
            this.selectedItems.Add(container.Item);
        }

        internal void OnItemIsSelectedChanged(RadTreeViewItem container, bool isSelected)
        {
            if (this.syncing)
            {
                return;
            }

            var item = container.Item;
            if (isSelected && !this.selectedItems.Contains(item))
            {
                if (this.SelectionMode == SelectionMode.Single)
                {
                    this.selectedItems.Clear();
                }

                this.selectedItems.Add(item);
            }
            else if (!isSelected)
            {
                this.selectedItems.Remove(item);
            }
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var selected = new HashSet<object>(this.selectedItems);
            this.syncing = true;
            try
            {
                foreach (var container in this.Containers)
                {
                    container.IsSelected = selected.Contains(container.Item);
                }

                this.SelectedItem = this.selectedItems.Count > 0 ? this.selectedItems[this.selectedItems.Count - 1] : null;
            }
            finally
            {
                this.syncing = false;
            }

            IList removed = e.Action == NotifyCollectionChangedAction.Reset ? new object[0] : e.OldItems ?? new object[0];
            IList added = e.NewItems ?? new object[0];
            this.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (RadTreeView)d;
            if (tree.syncing)
            {
                return;
            }

            tree.selectedItems.Clear();
            if (e.NewValue != null)
            {
                tree.selectedItems.Add(e.NewValue);
            }
        }

        private static void OnIsDragDropEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DragDropManager.SetAllowDrag(d, (bool)e.NewValue);
        }

        private static IEnumerable<RadTreeViewItem> Realized(ItemsControl parent)
        {
            for (int i = 0; i < parent.Items.Count; i++)
            {
                var container = parent.ItemContainerGenerator.ContainerFromIndex(i) as RadTreeViewItem;
                if (container == null)
                {
                    continue;
                }

                yield return container;
                foreach (var child in Realized(container))
                {
                    yield return child;
                }
            }
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            var source = (e.OriginalSource as DependencyObject).ParentOfType<RadTreeViewItem>() ?? e.OriginalSource as RadTreeViewItem;
            if (!this.IsDragDropEnabled || source == null || source.ParentTreeView != this)
            {
                e.Cancel = true;
                return;
            }

            if (!source.IsSelected)
            {
                this.OnItemClicked(source);
            }

            var visual = new TreeViewDragVisual { Content = source.Header ?? source.Item };
            var options = new TreeViewDragDropOptions
            {
                DragSourceTree = this,
                DraggedItems = this.selectedItems.ToList(),
                DragVisual = visual,
                DropAction = DropAction.Move,
            };
            var payload = DragDropPayloadManager.GeneratePayload(null);
            DragDropPayloadManager.SetData(payload, TreeViewDragDropOptions.Key, options);
            e.Data = payload;
            e.DragVisual = visual;
            e.AllowedEffects = DragDropEffects.All;
        }

        /// <summary>Before the drag-over handlers run: the item under the mouse and the position on it.</summary>
        private void OnPreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(DragDropManager.CurrentData ?? e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            var target = (e.OriginalSource as DependencyObject).ParentOfType<RadTreeViewItem>() ?? e.OriginalSource as RadTreeViewItem;
            if (target != null)
            {
                double y = e.GetPosition(target).Y;
                double height = target.HeaderHeight;
                target.DropPosition = y < height / 4 ? DropPosition.Before : (y > height * 3 / 4 ? DropPosition.After : DropPosition.Inside);
            }

            if (options != null)
            {
                options.DropTargetItem = target;
                options.DropPosition = target != null ? target.DropPosition : DropPosition.Inside;
                options.DropAction = target == null || options.DraggedItems.Contains(target.Item) ? DropAction.None : DropAction.Move;
                options.UpdateDragVisual();
            }
        }

        /// <summary>The default drop: the dragged items move (or are copied) into the target's items or next to it.</summary>
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null || options.DropTargetItem == null || options.DropAction == DropAction.None)
            {
                return;
            }

            var target = options.DropTargetItem;
            var owner = options.DropPosition == DropPosition.Inside ? target : ItemsControlFromItemContainer(target);
            var list = owner == null ? null : (owner.ItemsSource as IList ?? owner.Items);
            if (list == null || list.IsReadOnly)
            {
                return;
            }

            foreach (var item in options.DraggedItems)
            {
                if (options.DropAction == DropAction.Move)
                {
                    var from = options.DragSourceTree == null ? null : options.DragSourceTree.Containers.FirstOrDefault(c => object.Equals(c.Item, item));
                    var fromOwner = from == null ? null : ItemsControlFromItemContainer(from);
                    var fromList = fromOwner == null ? null : (fromOwner.ItemsSource as IList ?? fromOwner.Items);
                    if (fromList != null && !fromList.IsReadOnly)
                    {
                        fromList.Remove(item);
                    }
                }

                int index = options.DropPosition == DropPosition.Inside ? list.Count : list.IndexOf(target.Item) + (options.DropPosition == DropPosition.After ? 1 : 0);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
            }

            e.Handled = true;
        }
    }

    /// <summary>An item of a tree view: a header with child items.</summary>
    public class RadTreeViewItem : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(RadTreeViewItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsSelectedChanged));

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            "IsExpanded", typeof(bool), typeof(RadTreeViewItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsExpandedChanged));

        public static readonly DependencyProperty IsLoadOnDemandEnabledProperty = DependencyProperty.Register(
            "IsLoadOnDemandEnabled", typeof(bool?), typeof(RadTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty DropPositionProperty = DependencyProperty.Register(
            "DropPosition", typeof(DropPosition), typeof(RadTreeViewItem), new PropertyMetadata(DropPosition.Inside));

        static RadTreeViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTreeViewItem), new FrameworkPropertyMetadata(typeof(RadTreeViewItem)));
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set { this.SetValue(IsExpandedProperty, value); }
        }

        /// <summary>Whether expanding this item while it has no children raises LoadOnDemand (unset: the tree's setting).</summary>
        public bool? IsLoadOnDemandEnabled
        {
            get { return (bool?)this.GetValue(IsLoadOnDemandEnabledProperty); }
            set { this.SetValue(IsLoadOnDemandEnabledProperty, value); }
        }

        /// <summary>Where a drop over this item would go, from the mouse position during a drag.</summary>
        public DropPosition DropPosition
        {
            get { return (DropPosition)this.GetValue(DropPositionProperty); }
            set { this.SetValue(DropPositionProperty, value); }
        }

        /// <summary>The data item this container shows.</summary>
        public object Item
        {
            get
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(this);
                var item = owner != null ? owner.ItemContainerGenerator.ItemFromContainer(this) : DependencyProperty.UnsetValue;
                return item == DependencyProperty.UnsetValue ? this : item;
            }
        }

        public RadTreeView ParentTreeView
        {
            get { return this.ParentOfType<RadTreeView>(); }
        }

        /// <summary>The height of the header row (the whole item when collapsed).</summary>
        internal double HeaderHeight
        {
            get
            {
                var header = this.GetTemplateChild("Header") as FrameworkElement;
                return header != null ? header.ActualHeight : this.ActualHeight;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var tree = this.ParentTreeView;
            if (tree != null)
            {
                tree.OnContainerPrepared((RadTreeViewItem)element);
            }
        }

        /// <summary>
        /// Selection in this stub comes only from the left mouse button or from setting IsSelected,
        /// SelectedItem or SelectedItems. There is no keyboard navigation between items, which the
        /// library's tree view provides.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var tree = this.ParentTreeView;
            if (!e.Handled && tree != null)
            {
                tree.OnItemClicked(this);
                this.Focus();
                e.Handled = true;
            }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var container = (RadTreeViewItem)d;
            var tree = container.ParentTreeView;
            if (tree != null)
            {
                tree.OnItemIsSelectedChanged(container, (bool)e.NewValue);
            }
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var container = (RadTreeViewItem)d;
            var tree = container.ParentTreeView;
            bool loadOnDemand = container.IsLoadOnDemandEnabled ?? (tree != null && tree.IsLoadOnDemandEnabled);
            if ((bool)e.NewValue && loadOnDemand && container.Items.Count == 0)
            {
                container.RaiseEvent(new RadRoutedEventArgs(RadTreeView.LoadOnDemandEvent, container));
            }
        }
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    /// <summary>What a drag of tree items carries: the items, the target item and what the drop will do.</summary>
    public class TreeViewDragDropOptions
    {
        /// <summary>The format under which the options travel in a drag payload.</summary>
        public const string Key = "TreeViewDragDropOptions";

        public RadTreeView DragSourceTree { get; set; }

        public IEnumerable<object> DraggedItems { get; set; }

        public object DragVisual { get; set; }

        public RadTreeViewItem DropTargetItem { get; set; }

        public DropAction DropAction { get; set; }

        public DropPosition DropPosition { get; set; }

        /// <summary>Shows the current drop on the drag visual.</summary>
        public void UpdateDragVisual()
        {
            var visual = this.DragVisual as TreeViewDragVisual;
            if (visual != null)
            {
                visual.DropPosition = this.DropPosition;
                visual.IsDropPossible = this.DropAction != DropAction.None && this.DropTargetItem != null;
            }
        }
    }

    /// <summary>The visual that follows the mouse while tree items are dragged.</summary>
    public class TreeViewDragVisual : ContentControl
    {
        public static readonly DependencyProperty IsDropPossibleProperty = DependencyProperty.Register(
            "IsDropPossible", typeof(bool), typeof(TreeViewDragVisual), new PropertyMetadata(false));

        public static readonly DependencyProperty DropPositionProperty = DependencyProperty.Register(
            "DropPosition", typeof(DropPosition), typeof(TreeViewDragVisual), new PropertyMetadata(DropPosition.Inside));

        public bool IsDropPossible
        {
            get { return (bool)this.GetValue(IsDropPossibleProperty); }
            set { this.SetValue(IsDropPossibleProperty, value); }
        }

        public DropPosition DropPosition
        {
            get { return (DropPosition)this.GetValue(DropPositionProperty); }
            set { this.SetValue(DropPositionProperty, value); }
        }
    }
}
