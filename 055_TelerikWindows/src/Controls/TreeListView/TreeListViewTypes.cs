using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeListView
{
    /// <summary>
    /// A row of a tree list: one item at its depth in the tree, with its children view and parent.
    /// </summary>
    public class TreeListViewRow : GridViewRow
    {
        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register(
            "Level", typeof(int), typeof(TreeListViewRow), new PropertyMetadata(0));

        public static readonly DependencyProperty IndentLevelProperty = DependencyProperty.Register(
            "IndentLevel", typeof(int), typeof(TreeListViewRow), new PropertyMetadata(0));

        static TreeListViewRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewRow), new FrameworkPropertyMetadata(typeof(TreeListViewRow)));
        }

        /// <summary>
        /// Gets or sets the depth of the row's item (0 for a top item).
        /// </summary>
        public int Level
        {
            get { return (int)this.GetValue(LevelProperty); }
            set { this.SetValue(LevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets how many indents the row shows.
        /// </summary>
        public int IndentLevel
        {
            get { return (int)this.GetValue(IndentLevelProperty); }
            set { this.SetValue(IndentLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the view of the item's children.
        /// </summary>
        public HierarchicalChildCollectionView Items { get; set; }

        /// <summary>
        /// Gets or sets the item of the parent row (null for a top item).
        /// </summary>
        public object ParentItem { get; set; }

        /// <summary>
        /// Gets or sets the children view of the parent item.
        /// </summary>
        public HierarchicalChildCollectionView ParentView { get; set; }

        /// <summary>
        /// Gets the row of the parent item, when it is realized.
        /// </summary>
        public TreeListViewRow ParentRow
        {
            get
            {
                var treeList = this.GridViewDataControl;
                return treeList != null && this.ParentItem != null ? treeList.ItemContainerGenerator.ContainerFromItem(this.ParentItem) as TreeListViewRow : null;
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TreeListViewRowAutomationPeer(this);
        }
    }

    /// <summary>
    /// The rows panel of a tree list.
    /// </summary>
    public class TreeListViewVirtualizingPanel : GridViewVirtualizingPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TreeListViewVirtualizingPanelAutomationPeer(this);
        }
    }

    /// <summary>
    /// The visual shown under the pointer while rows of a tree list are dragged: the dragged items,
    /// what a drop would do, and a tooltip.
    /// </summary>
    public class TreeListViewDragCue : ItemsControl
    {
        public static readonly DependencyProperty DragActionContentProperty = DependencyProperty.Register("DragActionContent", typeof(object), typeof(TreeListViewDragCue));

        public static readonly DependencyProperty DragActionContentTemplateProperty = DependencyProperty.Register("DragActionContentTemplate", typeof(DataTemplate), typeof(TreeListViewDragCue));

        public static readonly DependencyProperty DragTooltipContentProperty = DependencyProperty.Register("DragTooltipContent", typeof(object), typeof(TreeListViewDragCue));

        public static readonly DependencyProperty DragTooltipContentTemplateProperty = DependencyProperty.Register("DragTooltipContentTemplate", typeof(DataTemplate), typeof(TreeListViewDragCue));

        public static readonly DependencyProperty DragPreviewVisibilityProperty = DependencyProperty.Register("DragPreviewVisibility", typeof(Visibility), typeof(TreeListViewDragCue), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty DragTooltipVisibilityProperty = DependencyProperty.Register("DragTooltipVisibility", typeof(Visibility), typeof(TreeListViewDragCue), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty IsDropPossibleProperty = DependencyProperty.Register("IsDropPossible", typeof(bool), typeof(TreeListViewDragCue), new PropertyMetadata(false));

        static TreeListViewDragCue()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewDragCue), new FrameworkPropertyMetadata(typeof(TreeListViewDragCue)));
        }

        public object DragActionContent
        {
            get { return this.GetValue(DragActionContentProperty); }
            set { this.SetValue(DragActionContentProperty, value); }
        }

        public DataTemplate DragActionContentTemplate
        {
            get { return (DataTemplate)this.GetValue(DragActionContentTemplateProperty); }
            set { this.SetValue(DragActionContentTemplateProperty, value); }
        }

        public object DragTooltipContent
        {
            get { return this.GetValue(DragTooltipContentProperty); }
            set { this.SetValue(DragTooltipContentProperty, value); }
        }

        public DataTemplate DragTooltipContentTemplate
        {
            get { return (DataTemplate)this.GetValue(DragTooltipContentTemplateProperty); }
            set { this.SetValue(DragTooltipContentTemplateProperty, value); }
        }

        public Visibility DragPreviewVisibility
        {
            get { return (Visibility)this.GetValue(DragPreviewVisibilityProperty); }
            set { this.SetValue(DragPreviewVisibilityProperty, value); }
        }

        public Visibility DragTooltipVisibility
        {
            get { return (Visibility)this.GetValue(DragTooltipVisibilityProperty); }
            set { this.SetValue(DragTooltipVisibilityProperty, value); }
        }

        public bool IsDropPossible
        {
            get { return (bool)this.GetValue(IsDropPossibleProperty); }
            set { this.SetValue(IsDropPossibleProperty, value); }
        }

        /// <summary>
        /// The text of the items of a cue, for use where no visual can be shown.
        /// </summary>
        public static string GetNonVisualRepresentation(object item)
        {
            var row = item as GridViewRowItem;
            var value = row != null ? row.Item : item;
            var items = value as IEnumerable;
            if (items != null && !(value is string))
            {
                return string.Join(", ", items.Cast<object>().Select(i => Convert.ToString(i, System.Globalization.CultureInfo.CurrentCulture)));
            }

            return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
        }

        /// <summary>
        /// Shows the items, copied so that later changes of the source do not reach the cue.
        /// </summary>
        public void SetSafeItemsSource(IEnumerable items)
        {
            this.ItemsSource = items == null ? null : items.Cast<object>().ToList();
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Rows of a tree list are being dragged.
    /// </summary>
    public class RadTreeListViewDragEventArgs : RadRoutedEventArgs
    {
        public RadTreeListViewDragEventArgs(Collection<object> draggedItems, RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            this.DraggedItems = draggedItems;
        }

        public Collection<object> DraggedItems { get; private set; }
    }

    /// <summary>
    /// A drag of tree list rows ended: cancelled, or dropped at a position of the target row.
    /// </summary>
    public class RadTreeListViewDragEndedEventArgs : RadRoutedEventArgs
    {
        public RadTreeListViewDragEndedEventArgs(bool isCanceled, Collection<object> draggedItems, GridViewRow targetDropItem, RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            this.IsCanceled = isCanceled;
            this.DraggedItems = draggedItems;
            this.TargetDropItem = targetDropItem;
        }

        public bool IsCanceled { get; private set; }

        public Collection<object> DraggedItems { get; private set; }

        public GridViewRow TargetDropItem { get; private set; }

        public TreeListViewDropPosition DropPosition { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    using System.Windows.Data;
    using Telerik.Windows.Data;

    /// <summary>
    /// The table definition of a tree list: its relation finds an item's children through a property path.
    /// </summary>
    public class TreeListViewTableDefinition : GridViewTableDefinition
    {
        /// <summary>
        /// Gets or sets the binding to the children of an item; setting it makes the relation.
        /// </summary>
        public Binding ItemsSource
        {
            get
            {
                var relation = this.Relation as TreeListRelation;
                return relation != null ? relation.ItemsSource : null;
            }

            set
            {
                this.Relation = value != null ? new TreeListRelation(value) : null;
            }
        }

        /// <summary>
        /// Children of an item through a binding path of the item.
        /// </summary>
        public class TreeListRelation : RelationBase
        {
            public TreeListRelation(Binding itemsSource)
            {
                this.ItemsSource = itemsSource;
                this.IsSelfReference = true;
            }

            public Binding ItemsSource { get; private set; }

            /// <summary>
            /// The children of the item.
            /// </summary>
            public IEnumerable GetDataSource(object item)
            {
                return ObjectDataBinder.GetValue(item, this.ItemsSource) as IEnumerable;
            }

            public override object GetDataSource(object parentItem, IEnumerable rootItems)
            {
                return this.GetDataSource(parentItem);
            }
        }
    }
}
