/*
 * Implements a tree-style grid: each data row can have child rows that expand and collapse inside
 * one designated hierarchy column, and rows can be reordered by drag and drop. The items source is
 * wrapped in a HierarchicalCollectionView built from the TreeListView relations found among the
 * child table definitions. Each realized TreeListViewRow receives its children view, parent, level
 * and expand state from that view, and user-supplied IsExpanded/IsExpandable bindings are applied
 * on top. Drag and drop runs through DragDropManager handlers registered in the constructor. Those
 * handlers share the current target row, drop position, drag cue and the stored PreviewDragEnded
 * result across one drag, raising the Preview/DragStarted and Preview/DragEnded routed events
 * along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Commands;
using Telerik.Windows.Controls.TreeListView;
using Telerik.Windows.Data;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using QueryContinueDragEventArgs = Telerik.Windows.DragDrop.QueryContinueDragEventArgs;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a TreeListView control that combines the functionality of a GridView
    /// control with the functionality of a TreeView control.
    /// </summary>
    [StyleTypedProperty(Property = "AlternateRowStyle", StyleTargetType = typeof(TreeListViewRow))]
    [StyleTypedProperty(Property = "RowStyle", StyleTargetType = typeof(TreeListViewRow))]
    [TelerikToolboxCategory("Data")]
    public class RadTreeListView : GridViewDataControl, IThemable
    {
        /// <summary>
        /// Identifies the HierarchyIndent dependency property.
        /// </summary>
        public static readonly DependencyProperty HierarchyIndentProperty =
            DependencyProperty.Register("HierarchyIndent", typeof(double), typeof(RadTreeListView), new PropertyMetadata(20d));

        /// <summary>
        /// Identifies the HierarchyColumnIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty HierarchyColumnIndexProperty =
            DependencyProperty.Register("HierarchyColumnIndex", typeof(int), typeof(RadTreeListView), new PropertyMetadata(0, OnHierarchyColumnIndexChanged));

        /// <summary>
        /// Identifies the AutoExpandItems dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoExpandItemsProperty =
            DependencyProperty.Register("AutoExpandItems", typeof(bool), typeof(RadTreeListView), new PropertyMetadata(false, OnAutoExpandItemsChanged));

        /// <summary>
        /// Identifies the AutoLoadHierarchy dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoLoadHierarchyProperty =
            DependencyProperty.Register("AutoLoadHierarchy", typeof(bool), typeof(RadTreeListView), new PropertyMetadata(false, OnAutoLoadHierarchyChanged));

        /// <summary>
        /// Identifies the TreeLinesStrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty TreeLinesStrokeThicknessProperty =
            DependencyProperty.Register("TreeLinesStrokeThickness", typeof(double), typeof(RadTreeListView), new PropertyMetadata(0.2, OnTreeLinesStrokeThicknessPropertyChanged));

        /// <summary>
        /// Cache for TreeLinesStrokeThickness; -1 marks "not read yet", so the first get reads the
        /// dependency property (default 0.2) and later gets return the cached copy. The change
        /// callback keeps the cache in step with the property.
        /// </summary>
        private double treeLinesStrokeThickness = -1;

        /// <summary>
        /// Decides whether the collapse command may run. A command parameter defers entirely to the
        /// base logic; without one the current cell decides. It must sit in the hierarchy column,
        /// its item must be expanded in the hierarchical view, and the item must have a children
        /// view.
        /// </summary>
        internal override void CanCollapseHierarchyItemExecute(CanExecuteRoutedEventArgs e)
        {
            // An explicit parameter names the target item, so the current-cell rules below do not
            // apply.
            if (e.Parameter != null)
            {
                base.CanCollapseHierarchyItemExecute(e);
                return;
            }

            // Both may be null before a current cell exists or before an items source has been
            // wrapped; the null checks below turn that into CanExecute = false.
            GridViewCellInfo cellInfo = this.CurrentCellInfo;
            HierarchicalCollectionView collectionView = this.HierarchicalCollectionView;

            e.CanExecute = cellInfo != null
                && collectionView != null
                && cellInfo.Column != null
                && cellInfo.Column == this.HierarchyColumn
                && cellInfo.Item != null
                && collectionView.IsItemExpanded(cellInfo.Item)
                && collectionView.GetChildrenView(cellInfo.Item) != null;
        }

        /// <summary>
        /// Mirrors CanCollapseHierarchyItemExecute for expanding. It also requires the item to be
        /// collapsed and its children view to be a HierarchicalChildCollectionView that is not a
        /// leaf, so rows without children cannot be expanded through the keyboard command.
        /// </summary>
        internal override void CanExpandHierarchyItemExecute(CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                base.CanExpandHierarchyItemExecute(e);
                return;
            }

            // With no current cell or no hierarchical view, the method returns early and leaves
            // e.CanExecute at its incoming value.
            GridViewCellInfo cellInfo = this.CurrentCellInfo;
            HierarchicalCollectionView collectionView = this.HierarchicalCollectionView;

            if (cellInfo == null || collectionView == null)
            {
                return;
            }

            // GetChildrenView is called three times here. The chain short-circuits left to right,
            // so the type test and the IsLeaf check only run once a non-null view is known.
            e.CanExecute = cellInfo.Column != null
                && cellInfo.Column == this.HierarchyColumn
                && cellInfo.Item != null
                && !collectionView.IsItemExpanded(cellInfo.Item)
                && collectionView.GetChildrenView(cellInfo.Item) != null
                && collectionView.GetChildrenView(cellInfo.Item) is HierarchicalChildCollectionView
                && !(collectionView.GetChildrenView(cellInfo.Item) as HierarchicalChildCollectionView).IsLeaf;
        }

        /// <summary>
        /// Supplies the keyboard command provider, so key handling follows tree-list rules rather
        /// than the base grid's rules.
        /// </summary>
        internal override IKeyboardCommandProvider GetKeyboardCommandProviderOverride()
        {
            return new TreeListViewKeyboardCommandProvider(this);
        }

        /// <summary>
        /// Use this property to get/set the Stroke of the TreeLines in the RadTreeListView.
        /// </summary>
        public double TreeLinesStrokeThickness
        {
            get
            {
                // Fills the cache lazily from the dependency property the first time it is read.
                if (this.treeLinesStrokeThickness == -1)
                {
                    this.treeLinesStrokeThickness = (double)this.GetValue(RadTreeListView.TreeLinesStrokeThicknessProperty);
                }
                return this.treeLinesStrokeThickness;
            }
            // Writing the field first means a getter called during SetValue already sees the new
            // value; the change callback then stores the same value again.
            set
            {
                this.treeLinesStrokeThickness = value;
                this.SetValue(RadTreeListView.TreeLinesStrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Runs whenever the dependency property changes, including through styles or bindings, so
        /// the cache never goes stale. Layout is invalidated because the lines are drawn at
        /// measure/arrange time.
        /// </summary>
        private static void OnTreeLinesStrokeThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadTreeListView listView = d as RadTreeListView;
            if (listView != null)
            {
                listView.treeLinesStrokeThickness = (double)e.NewValue;
                listView.InvalidateMeasureAndArrange();
            }
        }

        /// <summary>
        /// Identifies the TreeLineBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty TreeLinesBrushProperty =
            DependencyProperty.Register("TreeLinesBrush", typeof(Brush), typeof(RadTreeListView), new PropertyMetadata(new SolidColorBrush(Colors.Black), OnTreeLinesBrushPropertyChanged));

        /// <summary>
        /// Cache for TreeLinesBrush; null means "read the dependency property". The default black
        /// brush comes from the registration metadata, so one instance is shared by every control
        /// that doesn't set its own brush.
        /// </summary>
        private Brush treeLinesBrush;

        /// <summary>
        /// Use this property to get/set the Brush of the TreeLines in the RadTreeListView.
        /// </summary>
        public Brush TreeLinesBrush
        {
            get
            {
                // If the property value itself is null, the cache stays null and the property is
                // read again on every get.
                if (this.treeLinesBrush == null)
                {
                    this.treeLinesBrush = (Brush)this.GetValue(RadTreeListView.TreeLinesBrushProperty);
                }
                return this.treeLinesBrush;
            }
            set
            {
                this.treeLinesBrush = value;
                this.SetValue(RadTreeListView.TreeLinesBrushProperty, value);
            }
        }

        /// <summary>
        /// Keeps the brush cache equal to the property value and forces a new layout pass so the
        /// lines are redrawn.
        /// </summary>
        private static void OnTreeLinesBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadTreeListView listView = d as RadTreeListView;
            if (listView != null)
            {
                listView.treeLinesBrush = e.NewValue as Brush;
                listView.InvalidateMeasureAndArrange();
            }
        }

        /// <summary>
        /// Identifies the TreeLinesVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty TreeLinesVisibilityProperty =
            DependencyProperty.Register("TreeLinesVisibility", typeof(TreeLinesVisibility), typeof(RadTreeListView), new PropertyMetadata(TreeLinesVisibility.Hidden, OnTreeLinesVisibilityPropertyChanged));

        /// <summary>
        /// Nullable cache for TreeLinesVisibility; no value means the property has not been read
        /// yet. The change callback overwrites it on every change.
        /// </summary>
        private TreeLinesVisibility? treeLinesVisibility = null;

        /// <summary>
        /// Use this property to get/set the Visibility of the TreeLines in the RadTreeListView.
        /// </summary>
        public TreeLinesVisibility TreeLinesVisibility
        {
            get
            {
                // The first get copies the dependency property value (default Hidden) into the
                // cache.
                if (!this.treeLinesVisibility.HasValue)
                {
                    this.treeLinesVisibility = (TreeLinesVisibility)this.GetValue(RadTreeListView.TreeLinesVisibilityProperty);
                }
                if (!this.treeLinesVisibility.HasValue)
                {
                    return TreeLinesVisibility.Hidden;
                }
                return this.treeLinesVisibility.Value;
            }
            set
            {
                this.treeLinesVisibility = value;
                this.SetValue(RadTreeListView.TreeLinesVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Stores the new visibility in the cache and invalidates layout so lines appear or
        /// disappear immediately.
        /// </summary>
        private static void OnTreeLinesVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadTreeListView listView = d as RadTreeListView;
            if (listView != null)
            {
                listView.treeLinesVisibility = (TreeLinesVisibility?)e.NewValue;
                listView.InvalidateMeasureAndArrange();
            }
        }

        /// <summary>
        /// User binding evaluated against each data item to force a row's IsExpandable. It is
        /// applied in EvaluateIsExpandableBinding after the default binding set in
        /// InitializeHierarchyProperties.
        /// </summary>
        private Binding isExpandableBinding;

        /// <summary>
        /// User binding whose boolean result sets a row's IsExpanded.
        /// ToggleHierarchyItemsExpandState also writes through it into the data items.
        /// </summary>
        private Binding isExpandedBinding;

        /// <summary>
        /// Template part "DragBetweenItemsFeedback", the drop preview line; it is null when the
        /// template has no such part, and ShowBetweenItemsDragCue then does nothing.
        /// </summary>
        private FrameworkElement dragBetweenItemsFeedback;

        /// <summary>
        /// Width cap computed on the first ShowBetweenItemsDragCue of a hover;
        /// HideBetweenItemsDragCue clears it so the next show recomputes it from the current width.
        /// </summary>
        private double? dragBetweenItemsFeedbackMaxWidth;

        /// <summary>
        /// Identifies the attached DropPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty DropPositionProperty =
            DependencyProperty.RegisterAttached("DropPosition", typeof(TreeListViewDropPosition), typeof(RadTreeListView), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the PreviewDragStarted event.
        /// </summary>
        public static readonly RoutedEvent PreviewDragStartedEvent = EventManager.RegisterRoutedEvent("PreviewDragStarted", RoutingStrategy.Tunnel, typeof(RadTreeListViewDragEventHandler), typeof(RadTreeListView));

        /// <summary>
        /// Identifies the DragStarted event.
        /// </summary>
        public static readonly RoutedEvent DragStartedEvent = EventManager.RegisterRoutedEvent("DragStarted", RoutingStrategy.Bubble, typeof(RadTreeListViewDragEventHandler), typeof(RadTreeListView));

        /// <summary>
        /// Identifies the DragEnded event.
        /// </summary>
        public static readonly RoutedEvent DragEndedEvent = EventManager.RegisterRoutedEvent("DragEnded", RoutingStrategy.Bubble, typeof(RadTreeListViewDragEndedEventHandler), typeof(RadTreeListView));

        /// <summary>
        /// Identifies the PreviewDragEnded event.
        /// </summary>
        public static readonly RoutedEvent PreviewDragEndedEvent = EventManager.RegisterRoutedEvent("PreviewDragEnded", RoutingStrategy.Tunnel, typeof(RadTreeListViewDragEndedEventHandler), typeof(RadTreeListView));

        /// <summary>
        /// Identifies the IsDropPreviewLineEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropPreviewLineEnabledProperty = DependencyProperty.Register(
                                                                                                        "IsDropPreviewLineEnabled",
                                                                                                        typeof(bool),
                                                                                                        typeof(RadTreeListView),
                                                                                                          new PropertyMetadata(true));

        /// <summary>
        /// Identifies the IsDragDropEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.Register(
                                                                                                        "IsDragDropEnabled",
                                                                                                        typeof(bool),
                                                                                                        typeof(RadTreeListView),
                                                                                                          new PropertyMetadata(OnIsDragDropEnabledChanged));

        /// <summary>
        /// Identifies the IsDragTooltipEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDragTooltipEnabledProperty = DependencyProperty.Register(
                                                                                                        "IsDragTooltipEnabled",
                                                                                                        typeof(bool),
                                                                                                        typeof(RadTreeListView),
                                                                                                          new PropertyMetadata(true));

        /// <summary>
        /// Identifies the IsDragPreviewEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDragPreviewEnabledProperty = DependencyProperty.Register(
                                                                                                        "IsDragPreviewEnabled",
                                                                                                        typeof(bool),
                                                                                                        typeof(RadTreeListView),
                                                                                                          new PropertyMetadata(true));

        /// <summary>
        /// Identifies the DragCueItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty DragCueItemTemplateProperty = DependencyProperty.Register(
                                                                                                        "DragCueItemTemplate",
                                                                                                        typeof(DataTemplate),
                                                                                                        typeof(RadTreeListView),
                                                                                                          new PropertyMetadata(null));

        /// <summary>
        /// Set by CancelDrag and cleared by InitDrag; while true, EndDrag reports the drag as
        /// cancelled instead of raising PreviewDragEnded.
        /// </summary>
        private bool cancelDragging;

        /// <summary>
        /// Lazily found GridViewScrollViewer, reset on every template application; see the
        /// ScrollViewer property.
        /// </summary>
        private GridViewScrollViewer scrollViewer;

        /// <summary>
        /// Points the default style key at this type so the control picks up its own default style
        /// rather than the base grid's.
        /// </summary>
        static RadTreeListView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
               typeof(RadTreeListView), new FrameworkPropertyMetadata(typeof(RadTreeListView)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadTreeListView"/> class.
        /// </summary>
        public RadTreeListView()
        {
            // Rows are always rendered flat; grouping is also disabled through CanUserGroup.
            this.GroupRenderMode = GroupRenderMode.Flat;

            // Drag and drop handlers are attached once for the lifetime of the control. Whether
            // they act is decided per event by IsDragDropEnabled.
            this.AttachDragDropHandlers();
        }

        #region Initializations

        /// <summary>
        /// Called before the 
        /// <see cref="OnInitialized"/> event occurs.
        /// </summary>
        /// <param name="e">The System.Windows.RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            // The theme style key is reset after base initialization so it is in place before the
            // template is applied.
            base.OnInitialized(e);
            this.ResetTheme();
        }

        /// <summary>
        /// Resets the theme of the control to the default one.
        /// </summary>
        public void ResetTheme()
        {
            // Makes StyleManager resolve themed styles for this type rather than for a base type.
            StyleManager.SetDefaultStyleKey(this, typeof(RadTreeListView));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or 
        ///     internal processes 
        /// (such as a rebuilding layout pass) call 
        /// <see cref="OnApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element 
        /// displays in an application.
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // May be null if the template lacks the part; every use of the field checks for null
            // first.
            this.dragBetweenItemsFeedback = (FrameworkElement)this.GetTemplateChild("DragBetweenItemsFeedback");
            // A new template creates a new visual tree, so the cached scroll viewer is dropped and
            // looked up again on next use.
            this.scrollViewer = null;
        }

        #endregion

        /// <summary>
        /// Creates a new child <see cref="TreeListViewRow">row</see>.
        /// </summary>
        /// <param name="item">The item used to create the row.</param>
        /// <returns>The row.</returns>
        protected override DependencyObject GetContainerForItemOverride(object item)
        {
            // Group items get a group row. Every other item gets a TreeListViewRow, the row type
            // that InitializeHierarchyProperties and ClearContainerForItemOverride work with.
            if (item is IGroup)
            {
                return new GridViewGroupRow();
            }

            return new TreeListViewRow();
        }

        /// <summary>
        /// Called when the items collection changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments for the event.</param>
        protected override void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsCollectionChanged(sender, e);
            // Only additions and replacements trigger a re-measure. Removals, moves and resets
            // rely on the base handling alone.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                this.InvalidateMeasureAndArrange();
            }
        }

        /// <summary>
        /// Measure and arrange are both invalidated so tree lines and indents are recomputed on the
        /// next layout pass.
        /// </summary>
        internal void InvalidateMeasureAndArrange()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();
        }

        internal override Type GetDefaultContainerType()
        {
            return typeof(TreeListViewRow);
        }

        /// <summary>
        /// Rebuilds the hierarchy descriptors whenever the child table definitions change, then
        /// lets the base class react. With no hierarchical view yet, only the base class runs, and
        /// the new definitions are picked up later when TransformItemsSource builds the view.
        /// </summary>
        internal override void OnChildTableDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.HierarchicalCollectionView != null)
            {
                // The clear-and-refill is wrapped in SuspendNotifications/ResumeNotifications so
                // it is done as one batch rather than as separate intermediate changes.
                this.HierarchicalCollectionView.HierarchyDescriptors.SuspendNotifications();
                this.HierarchicalCollectionView.HierarchyDescriptors.Clear();
                this.HierarchicalCollectionView.HierarchyDescriptors.AddRange(this.GetHierarchyDescriptors());
                this.HierarchicalCollectionView.HierarchyDescriptors.ResumeNotifications();
            }

            // The base handler runs after the descriptors are in place, so anything it triggers
            // sees the new hierarchy.
            base.OnChildTableDefinitionsCollectionChanged(sender, e);
        }

        /// <summary>
        /// The tree list always keeps its scroll state, for example when rows expand or collapse.
        /// </summary>
        internal override void InitializeShouldKeepScrollState()
        {
            this.ShouldKeepScrollState = true;
        }

        /// <summary>
        /// Wraps whatever the base transformation produces in a HierarchicalCollectionView.
        /// AutoLoadHierarchy, AutoExpandItems and the descriptors are read at this moment, so later
        /// changes to AutoLoadHierarchy only take effect when the source is transformed again.
        /// </summary>
        internal override IEnumerable TransformItemsSource(object itemsSource)
        {
            return new HierarchicalCollectionView(base.TransformItemsSource(itemsSource), this.AutoLoadHierarchy, this.AutoExpandItems, this.GetHierarchyDescriptors(), this.Items.ItemType);
        }

        /// <summary>
        /// Yields one HierarchyDescriptor per TreeListRelation found anywhere in the table
        /// definition tree. For example, a root with one TreeListViewTableDefinition that has a
        /// nested one gives two descriptors, root relation first. The sequence is lazy and is built
        /// each time it is enumerated.
        /// </summary>
        private IEnumerable<HierarchyDescriptor> GetHierarchyDescriptors()
        {
            // SelectRecursive walks nested ChildTableDefinitions. Definitions of other types, or
            // whose Relation is not a TreeListRelation, are filtered out.
            var relations = this.ChildTableDefinitions
                .SelectRecursive<TableDefinition>(td => td.ChildTableDefinitions)
                .OfType<TreeListViewTableDefinition>()
                .Select(td => td.Relation)
                .OfType<TreeListViewTableDefinition.TreeListRelation>();

            foreach (var treeListRelation in relations)
            {
                // A separate local is captured so each descriptor's delegate calls GetDataSource
                // on its own relation.
                var localCapture = treeListRelation;
                yield return new HierarchyDescriptor((i) => localCapture.GetDataSource(i));
            }
        }

        /// <summary>
        /// Deletion goes straight to the hierarchical view, one Remove call per item in enumeration
        /// order, so child items can be removed as well as root items.
        /// </summary>
        internal override void DeleteItems(IEnumerable<object> itemsToDelete)
        {
            foreach (object item in itemsToDelete)
            {
                this.HierarchicalCollectionView.Remove(item);
            }
        }

        /// <summary>
        /// Expands or collapses every item. With no hierarchical view, nothing happens.
        /// </summary>
        internal override void ToggleHierarchyItemsExpandState(bool shouldExpand, bool preserveLocalSettings)
        {
            if (this.HierarchicalCollectionView == null)
            {
                return;
            }

            // if the user has set an IsExpanded binding, update the expand state of all data items
            // maintains expand/collapse states when RadTreeListView is recyled (e.g. data virtualization and shared gridview scenarios)
            if (this.IsExpandedBinding != null)
            {
                // The bound property is written for every item of the filtered and sorted source
                // before ExpandAll/CollapseAll, so the data and the view agree.
                foreach (object item in this.HierarchicalCollectionView.FilterAndSortQueryableSourceCollection)
                {
                    ObjectDataBinder.SetValue(item, this.IsExpandedBinding, shouldExpand);
                }
            }

            // The view-level expand or collapse runs whether or not an IsExpandedBinding exists.
            if (shouldExpand)
            {
                this.HierarchicalCollectionView.ExpandAll();
            }
            else
            {
                this.HierarchicalCollectionView.CollapseAll();
            }
        }

        /// <summary>
        /// Automation Peer for the TreeListView control
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadTreeListViewAutomationPeer(this);
        }


        /// <summary>
        /// The hierarchical view is whatever collection view Items currently uses, cast to
        /// HierarchicalCollectionView. It is null until an items source is wrapped by
        /// TransformItemsSource, so callers check it.
        /// </summary>
        internal HierarchicalCollectionView HierarchicalCollectionView
        {
            get
            {
                return this.Items.CollectionView as HierarchicalCollectionView;
            }
        }

        /// <summary>
        /// Toggles a single item. A realized row is toggled through its IsExpanded so the visuals
        /// and the row update together. Items without a container, for example rows virtualized out
        /// of view, are expanded or collapsed directly in the hierarchical view.
        /// </summary>
        internal override void ToggleHierarchyItemExpandState(object hierarchyItem, bool newState, bool preserveLocalSettings)
        {
            // Expand/Collapse the row so it's visual changes
            var row = this.ItemContainerGenerator.ContainerFromItem(hierarchyItem) as GridViewRow;
            // The return means the view-level call below only runs when no container exists for
            // the item.
            if (row != null)
            {
                row.IsExpanded = newState;
                return;
            }

            // preserveLocalSettings is not passed on; only the item and the new state reach the
            // view.
            this.ToggleHierarchyItemExpandStateInHierarchyView(hierarchyItem, newState);
        }

        /// <summary>
        /// Calls ExpandItem or CollapseItem on the hierarchical view. It does nothing before a view
        /// exists.
        /// </summary>
        internal void ToggleHierarchyItemExpandStateInHierarchyView(object hierarchyItem, bool isExpanding)
        {
            if (this.HierarchicalCollectionView != null)
            {
                if (isExpanding)
                {
                    this.HierarchicalCollectionView.ExpandItem(hierarchyItem);
                }
                else
                {
                    this.HierarchicalCollectionView.CollapseItem(hierarchyItem);
                }
            }
        }

        /// <summary>
        /// Prepares the container for item.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="item">The item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base preparation runs first, then drag-and-drop flags are pushed to the new
            // container.
            base.PrepareContainerForItemOverride(element, item);

            // Rows prepared while IsDragDropEnabled is false are not updated later by this call;
            // it only runs at container preparation.
            this.PropagateDragDropProperties(element);
        }

        /// <summary>
        /// Copies the item's place in the hierarchy onto its row: children view, parent, level,
        /// expandability and expand state. User bindings are evaluated last so their results win
        /// over the defaults. Only TreeListViewRow containers are handled; group rows are skipped.
        /// </summary>
        internal override void InitializeHierarchyProperties(GridViewRowItem gridViewRow, object item)
        {
            TreeListViewRow row = gridViewRow as TreeListViewRow;

            if (row != null)
            {
                // The children view is null for items the view has no node for. In that case
                // row.Items becomes null and only the user bindings below are evaluated.
                var view = this.HierarchicalCollectionView.GetChildrenView(item);

                row.Items = view as HierarchicalChildCollectionView;

                if (view != null)
                {
                    // Root-level items have no parent view, so ParentItem becomes null.
                    row.ParentItem = view.ParentView != null ? view.ParentView.Item : null;
                    row.ParentView = view.ParentView;
                    // IndentLevel and Level both come from the view's depth. For example, a
                    // grandchild of a root item gets the level its view reports for that depth,
                    // and the row indents by it using HierarchyIndent.
                    row.IndentLevel = view.Level;
                    row.Level = view.Level;

                    // The binding has no Path or Source, so it binds to the row's DataContext.
                    // ConverterParameter tells the converter whether the row already has non-empty
                    // children (true) or not (false).
                    Binding childrenBinding = new Binding()
                    {
                        Converter = new GridViewDataControl.ChildTableDefinitionsConverter(),
                        ConverterParameter = row.Items != null && !row.Items.IsEmpty
                    };                        
                    row.SetBinding(GridViewRow.IsExpandableProperty, childrenBinding);
                    // The initial expand state comes from the root view, so a recycled row shows
                    // the state stored in the view rather than its previous item's state.
                    row.IsExpanded = view.RootView.IsItemExpanded(item);
                }
 
                // The IsExpanded binding is evaluated deferred, while the IsExpandable binding is
                // evaluated immediately, both after the defaults above.
                this.EvaluateIsExpandedBinding(row, item);
                this.EvaluateIsExpandableBinding(row, item);
            }
        }

        /// <summary>
        /// Reads the user's IsExpandedBinding for the item and applies it to the row. Missing
        /// binding, row or item means no change.
        /// </summary>
        internal void EvaluateIsExpandedBinding(TreeListViewRow row, object item)
        {
            if (this.IsExpandedBinding != null && row != null && item != null)
            {
                // The value is applied through Dispatcher.BeginInvoke, so it lands after the
                // current preparation work has finished.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    object result = ObjectDataBinder.GetValue(item, this.IsExpandedBinding);
                    // Non-boolean results, including null, are ignored and the row keeps its
                    // current state.
                    if (result is bool)
                    {
                        row.IsExpanded = (bool)result;
                    }
                }));
            }
        }

        /// <summary>
        /// Same as EvaluateIsExpandedBinding but for IsExpandable, and applied synchronously;
        /// non-boolean results are ignored.
        /// </summary>
        internal void EvaluateIsExpandableBinding(TreeListViewRow row, object item)
        {
            if (this.IsExpandableBinding != null && row != null && item != null)
            {
                object result = ObjectDataBinder.GetValue(item, this.IsExpandableBinding);
                if (result is bool)
                {
                    row.IsExpandable = (bool)result;
                }
            }
        }

        /// <summary>
        /// Removes all trace of being a container
        /// </summary>
        /// <param name="element">element container to be released</param>
        /// <param name="item">Previous item contained in this container</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // The row drops its children view on release so a recycled container does not keep the
            // previous item's children.
            base.ClearContainerForItemOverride(element, item);

            TreeListViewRow row = element as TreeListViewRow;
            if (row != null)
            {
                // Only TreeListViewRow containers carry Items; other containers are left to the
                // base cleanup.
                row.Items = null;
            }
        }        

        /// <summary>
        /// Grouping is always disabled for the tree list.
        /// </summary>
        internal override bool CanUserGroup
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Data.Binding"/> expression, which determines whether a particular item has child items.
        /// </summary>
        public Binding IsExpandableBinding
        {
            get
            {
                return this.isExpandableBinding;
            }
            set
            {
                // Only a different binding instance triggers the notification. UpdateTarget.All
                // passes the change on to all targets so rows can re-evaluate.
                if (this.isExpandableBinding != value)
                {
                    this.isExpandableBinding = value;
                    NotifyPropertyChanged(this, "IsExpandableBinding", default(DependencyPropertyChangedEventArgs), UpdateTarget.All);
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Data.Binding"/> expression, which determines whether a particular item is expanded.
        /// </summary>
        public Binding IsExpandedBinding
        {
            get
            {
                return this.isExpandedBinding;
            }
            set
            {
                // Same rule as IsExpandableBinding: assigning the same instance again raises
                // nothing.
                if (this.isExpandedBinding != value)
                {
                    this.isExpandedBinding = value;
                    NotifyPropertyChanged(this, "IsExpandedBinding", default(DependencyPropertyChangedEventArgs), UpdateTarget.All);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the children of multiple items should be loaded in the same time.
        /// </summary>
        public bool AutoLoadHierarchy
        {
            get { return (bool)this.GetValue(RadTreeListView.AutoLoadHierarchyProperty); }
            set { this.SetValue(RadTreeListView.AutoLoadHierarchyProperty, value); }
        }

        private static void OnAutoLoadHierarchyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the children of all items should be immediately expanded.
        /// </summary>
        public bool AutoExpandItems
        {
            get { return (bool)this.GetValue(RadTreeListView.AutoExpandItemsProperty); }
            set { this.SetValue(RadTreeListView.AutoExpandItemsProperty, value); }
        }

        /// <summary>
        /// Toggling AutoExpandItems at runtime expands or collapses all items at once. Before an
        /// items source exists, nothing happens here; the value is read when TransformItemsSource
        /// creates the view.
        /// </summary>
        private static void OnAutoExpandItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTreeListView treeListView = sender as RadTreeListView;
            // ItemsSource is checked rather than the view itself, so this only acts once data has
            // been supplied.
            if (treeListView != null && treeListView.ItemsSource != null)
            {
                if ((bool)e.NewValue)
                {
                    treeListView.ExpandAllHierarchyItems();
                }
                else
                {
                    treeListView.CollapseAllHierarchyItems();
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the column whose cells will be expandable.
        /// </summary>
        public int HierarchyColumnIndex
        {
            get { return (int)GetValue(HierarchyColumnIndexProperty); }
            set { SetValue(HierarchyColumnIndexProperty, value); }
        }

        private static void OnHierarchyColumnIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Hierarchy changes are forwarded to rows only (UpdateTarget.Rows), not to all targets.
        /// </summary>
        internal override void OnHasHierarchyChanged(DependencyPropertyChangedEventArgs args)
        {
            NotifyPropertyChanged(this, args, UpdateTarget.Rows);
        }

        /// <summary>
        /// The column that hosts the expand toggle, or null when there are no columns.
        /// CanExpand/CanCollapseHierarchyItemExecute compare the current cell's column with it.
        /// </summary>
        internal GridViewColumn HierarchyColumn
        {
            get
            {
                if (this.Columns.Count == 0)
                {
                    return null;
                }

                // The index is clamped to the last column and resolved by display index, so
                // reordering columns changes which column hosts the toggle. For example, with 3
                // columns and HierarchyColumnIndex 5 the index becomes 2, the rightmost displayed
                // column.
                int index = Math.Min(this.Columns.Count - 1, this.HierarchyColumnIndex);
                return this.ColumnFromDisplayIndex(index);
            }
        }

        /// <summary>
        /// Cells always use bindings.
        /// </summary>
        internal override bool ShouldUseBinding()
        {
            return true;
        }

        /// <summary>
        /// Use this property to set the TreeList indent. Set it to zero if you wish to remove ident for all child child elements.
        /// </summary>
        public double HierarchyIndent
        {
            get
            {
                return (double)this.GetValue(RadTreeListView.HierarchyIndentProperty);
            }
            set
            {
                this.SetValue(RadTreeListView.HierarchyIndentProperty, value);
            }
        }

        /// <summary>
        /// Scrolls the specified dataItem into view, if it is not already.
        /// </summary>
        /// <param name="dataItem">The dataItem element to scroll into view.</param>
        /// <param name="expandItem">Determines if the item to be scrolled into view should be expanded.</param>
        public void ScrollIntoView(object dataItem, bool expandItem)
        {
            // Expansion is done in the completion callback, that is only after the scroll has
            // finished and the row exists.
            this.ScrollIntoViewAsync(dataItem, (t) =>
            {
                this.ExpandItemIfNeeded(dataItem, expandItem);
            });
        }

        /// <summary>
        /// Scrolls the cell containing the specified dataItem and column into view, if it is not already.
        /// </summary>
        /// <param name="dataItem">The dataItem element to scroll into view.</param>
        /// <param name="column">The dataColumn element to scroll into view.</param>
        /// <param name="expandItem">Determines if the item to be scrolled into view should be expanded.</param>
        public void ScrollIntoView(object dataItem, GridViewColumn column, bool expandItem)
        {
            this.ScrollIntoViewAsync(dataItem, column, (t) =>
            {
                this.ExpandItemIfNeeded(dataItem, expandItem);
            });
        }

        /// <summary>
        /// Scrolls the specified dataItem into view, if it is not already.
        /// </summary>
        /// <param name="dataItem">The dataItem element to scroll into view.</param>
        /// <param name="expandItem">Determines if the item to be scrolled into view should be expanded.</param>
        /// <param name="scrollFinishedCallback">The callback to execute</param>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback, bool expandItem)
        {
            // In every overload that takes a callback, the item is expanded first and the caller's
            // callback runs afterwards, so the callback sees the expanded state. The failure
            // callback is passed through unchanged and no expansion is done on failure.
            this.ScrollIntoViewAsync(dataItem, (t) =>
            {
                this.ExpandItemIfNeeded(dataItem, expandItem);
                scrollFinishedCallback(t);
            });
        }

        /// <summary>
        /// Scrolls the specified dataItem into view, if it is not already.
        /// </summary>
        /// <param name="dataItem">The dataItem element to scroll into view.</param>
        /// <param name="scrollFinishedCallback">The callback to execute</param>
        /// <param name="scrollFailedCallback">The callback to execute</param>
        /// <param name="expandItem">Determines if the item to be scrolled into view should be expanded.</param>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback, bool expandItem)
        {
            this.ScrollIntoViewAsync(dataItem, (t) =>
            {
                this.ExpandItemIfNeeded(dataItem, expandItem);
                scrollFinishedCallback(t);
            }, scrollFailedCallback);
        }

        /// <summary>
        /// Scrolls the cell containing the specified dataItem and column into view, if it is not already.
        /// </summary>
        /// <param name="dataItem">The dataItem element to scroll into view.</param>
        /// <param name="column">The dataColumn element to scroll into view.</param>
        /// <param name="expandItem">Determines if the item to be scrolled into view should be expanded.</param>
        /// <param name="scrollFinishedCallback">The callback to execute</param>
        public void ScrollIntoViewAsync(object dataItem, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback, bool expandItem)
        {
            this.ScrollIntoViewAsync(dataItem, column, (t) =>
            {
                this.ExpandItemIfNeeded(dataItem, expandItem);
                scrollFinishedCallback(t);
            });
        }

        /// <summary>
        /// Scrolls the cell containing the specified dataItem and column into view, if it is not already.
        /// </summary>
        /// <param name="dataItem">The dataItem element to scroll into view.</param>
        /// <param name="column">The dataColumn element to scroll into view.</param>
        /// <param name="expandItem">Determines if the item to be scrolled into view should be expanded.</param>
        /// <param name="scrollFinishedCallback">The callback to execute</param>
        /// <param name="scrollFailedCallback">The callback to execute</param>
        public void ScrollIntoViewAsync(object dataItem, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback, bool expandItem)
        {
            this.ScrollIntoViewAsync(dataItem, column, (t) =>
            {
                this.ExpandItemIfNeeded(dataItem, expandItem);
                scrollFinishedCallback(t);
            }, scrollFailedCallback);
        }

        /// <summary>
        /// Shared by all ScrollIntoView overloads; when expandItem is false it does nothing.
        /// </summary>
        private void ExpandItemIfNeeded(object dataItem, bool expandItem)
        {
            if (expandItem)
            {
                this.ExpandHierarchyItem(dataItem, true);
            }
        }

        #region DragDrop

        /// <summary>
        /// Gets or sets a value indicating whether the drop preview line is visible.
        /// </summary>
        public bool IsDropPreviewLineEnabled
        {
            get { return (bool)this.GetValue(RadTreeListView.IsDropPreviewLineEnabledProperty); }
            set { this.SetValue(RadTreeListView.IsDropPreviewLineEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether drag and drop operations are enabled.
        /// </summary>
        public bool IsDragDropEnabled
        {
            get { return (bool)this.GetValue(RadTreeListView.IsDragDropEnabledProperty); }
            set { this.SetValue(RadTreeListView.IsDragDropEnabledProperty, value); }
        }

        /// <summary>
        /// AllowDrop on the control follows IsDragDropEnabled, whose default is false, so by
        /// default nothing can be dropped on the control itself.
        /// </summary>
        private static void OnIsDragDropEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadTreeListView treeListView = sender as RadTreeListView;
            if (treeListView != null)
            {
                // Only the control's own AllowDrop is updated here. Rows get AllowDrop and
                // AllowDrag when they are prepared in PropagateDragDropProperties.
                treeListView.AllowDrop = (bool)args.NewValue;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the drag tooltip is visible.
        /// </summary>
        public bool IsDragTooltipEnabled
        {
            get { return (bool)this.GetValue(RadTreeListView.IsDragTooltipEnabledProperty); }
            set { this.SetValue(RadTreeListView.IsDragTooltipEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dragged data cue is visible.
        /// </summary>
        public bool IsDragPreviewEnabled
        {
            get { return (bool)this.GetValue(RadTreeListView.IsDragPreviewEnabledProperty); }
            set { this.SetValue(RadTreeListView.IsDragPreviewEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataTemplate that is used to visualize the drag cue.
        /// </summary>
        public DataTemplate DragCueItemTemplate
        {
            get { return (DataTemplate)this.GetValue(RadTreeListView.DragCueItemTemplateProperty); }
            set { this.SetValue(RadTreeListView.DragCueItemTemplateProperty, value); }
        }

        #region Private Members

        /// <summary>
        /// The row the pointer was last over, recorded at the end of each DragOver. Drop and
        /// DragDropCompleted use it as the drop destination.
        /// </summary>
        private FrameworkElement CurrentDropTargetRow
        {
            get;
            set;
        }

        /// <summary>
        /// The TreeListViewDragCue created in StartDrag, or null when both preview and tooltip are
        /// disabled.
        /// </summary>
        private FrameworkElement CurrentDragVisual
        {
            get;
            set;
        }

        private static bool IsEscapePressed
        {
            get;
            set;
        }

        /// <summary>
        /// Before/Inside/After position from the latest DragOver. EndDrag copies it into the
        /// PreviewDragEnded arguments.
        /// </summary>
        private TreeListViewDropPosition CurrentDropPosition
        {
            get;
            set;
        }

        #endregion

        #region Events

        /// <summary>
        /// Wires the whole drag cycle: initialize, query-continue (Escape cancels), drag over
        /// (position and cue), give feedback (cursor), drop, and completion (DragEnded events).
        /// </summary>
        private void AttachDragDropHandlers()
        {
            DragDropManager.AddDragInitializeHandler(this, this.OnDragInitialize);
            DragDropManager.AddQueryContinueDragHandler(this, this.OnQueryContinueDrag);
            DragDropManager.AddDragDropCompletedHandler(this, this.OnDragDropCompleted);
            DragDropManager.AddDragOverHandler(this, this.OnDragOver, true);
            DragDropManager.AddGiveFeedbackHandler(this, this.OnGiveFeedback);
            DragDropManager.AddDropHandler(this, this.OnDrop);
        }

        /// <summary>
        /// Starts a drag when a row, or an element inside a row, is pressed. The payload from
        /// InitDrag becomes the drag data, and a null payload (drag disabled or vetoed by
        /// PreviewDragStarted) turns allowed effects off.
        /// </summary>
        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            RadTreeListView treeListView = sender as RadTreeListView;

            // The source may be the row itself or a descendant such as a cell's content, so the
            // nearest GridViewRow ancestor is used.
            GridViewRow draggedRow = e.OriginalSource as GridViewRow ??
                                    (e.OriginalSource as FrameworkElement).ParentOfType<GridViewRow>();

            if (treeListView.IsDragDropEnabled && draggedRow != null)
            {
                var draggedItems = treeListView.InitDrag(draggedRow.Item);

                e.Data = draggedItems;
                // DragDropEffects.None for a vetoed drag leaves nothing to drop, even though
                // StartDrag still builds a cue.
                e.AllowedEffects = draggedItems != null ? DragDropEffects.All : DragDropEffects.None;
                treeListView.StartDrag(draggedItems, e);
            }
        }

        /// <summary>
        /// Polled while dragging. Pressing Escape cancels the drag and raises DragEnded with the
        /// cancelled flag.
        /// </summary>
        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            RadTreeListView treeListView = sender as RadTreeListView;

            // Only the Escape key is checked; Keyboard.IsKeyDown reads the current key state.
            if (ShouldCancelDrag())
            {
                e.Action = DragAction.Cancel;
                treeListView.CancelDrag();
            }
        }

        /// <summary>
        /// Finishes the drag with the last recorded target row. EndDrag decides whether this counts
        /// as a cancel or raises PreviewDragEnded.
        /// </summary>
        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            RadTreeListView treeListView = sender as RadTreeListView;

            if (treeListView != null)
            {
                Collection<object> draggedItems = e.Data as Collection<object>;
                // If the data is not a Collection<object>, null is passed and EndDrag works with
                // an empty list.
                treeListView.EndDrag(treeListView.CurrentDropTargetRow, draggedItems);
            }
        }

        /// <summary>
        /// Tracks the pointer over rows. It updates the drag cue and drop preview line, computes
        /// the drop position relative to the row under the pointer, and records that row and
        /// position for the next event and for the drop.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            RadTreeListView treeListView = sender as RadTreeListView;

            GridViewRow destinationRow = e.OriginalSource as GridViewRow ??
                                        (e.OriginalSource as FrameworkElement).ParentOfType<GridViewRow>();

            if (treeListView != null && destinationRow != null && treeListView.IsDragDropEnabled)
            {

                // OnDropPossible works with the row and position recorded by the previous
                // DragOver; the current row and position are stored below, after the cue update.
                if (e.Effects == DragDropEffects.None)
                {
                    treeListView.OnDropImpossible(treeListView.CurrentDragVisual);
                }
                else if (e.Effects != DragDropEffects.None)
                {
                    treeListView.OnDropPossible(treeListView.CurrentDropTargetRow, treeListView.CurrentDragVisual as TreeListViewDragCue);
                }

                // Position is measured in the destination row's coordinates, so Y runs from 0 at
                // the row's top edge.
                TreeListViewDropPosition position = treeListView.GetDropPositionFromPoint(e.GetPosition(destinationRow));
                treeListView.CurrentDropPosition = position;
                // The position is also stored on the row itself through the attached DropPosition
                // property; UpdateBetweenItemsDragCue and ShowBetweenItemsDragCue read it from
                // there.
                destinationRow.SetValue(RadTreeListView.DropPositionProperty, position);

                // Effects are forced to All for any row, so later DragOver events take the
                // drop-possible branch.
                e.Effects = DragDropEffects.All;
                treeListView.CurrentDropTargetRow = destinationRow;
            }
            else if (destinationRow == null && treeListView != null)
            {
                // Over areas outside any row the preview line is hidden, but the previously
                // recorded target row is kept.
                treeListView.HideBetweenItemsDragCue();
            }
        }

        /// <summary>
        /// The arrow cursor is always used and the event is marked handled. A None effect also
        /// resets the cue and hides the preview line.
        /// </summary>
        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.SetCursor(Cursors.Arrow);
            e.Handled = true;

            // The cursor stays the arrow even when dropping is impossible; only the cue shows that
            // a drop is not possible.
            if (e.Effects == DragDropEffects.None)
            {
                this.OnDropImpossible(this.CurrentDragVisual);
            }
        }

        /// <summary>
        /// On drop, the payload is read back as a Collection&lt;object&gt; and handed to
        /// OnDropComplete together with the last recorded target row.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            RadTreeListView treeListView = sender as RadTreeListView;

            if (treeListView.IsDragDropEnabled)
            {
                // GetDataFromObject returns the payload stored in OnDragInitialize; if it is not
                // an IEnumerable, null reaches EndDrop, which then returns without raising events.
                object data = DragDropPayloadManager.GetDataFromObject(e.Data, typeof(Collection<object>));
                treeListView.OnDropComplete(treeListView.CurrentDropTargetRow, data as IEnumerable);
            }
        }

        #endregion

        /// <summary>
        /// Cancelling a drag depends on the Escape key alone.
        /// </summary>
        private static bool ShouldCancelDrag()
        {
            return IsEscapeKeyDown();
        }

        private static bool IsEscapeKeyDown()
        {
            return Keyboard.IsKeyDown(Key.Escape);
        }

        /// <summary>
        /// Lets prepared rows start drags and accept drops. It only ever turns the flags on, and
        /// only while IsDragDropEnabled is true at preparation time.
        /// </summary>
        private void PropagateDragDropProperties(DependencyObject element)
        {
            if (this.IsDragDropEnabled)
            {
                DragDropManager.SetAllowDrag(element, true);
                (element as FrameworkElement).AllowDrop = true;
            }
        }


        /// <summary>
        /// Splits a row into three vertical zones using RowHeight: the top quarter is Before, the
        /// bottom quarter is After and the middle half is Inside. For example, with RowHeight 24, Y
        /// 5 gives Before, Y 19 gives After and Y 12 gives Inside.
        /// </summary>
        private TreeListViewDropPosition GetDropPositionFromPoint(Point relativeMousePosition)
        {
            double pos = relativeMousePosition.Y;
            // The bounds are strict: Y exactly 6 or 18 in the example above falls into Inside.
            if (pos < this.RowHeight * 1.0 / 4.0)
            {
                return TreeListViewDropPosition.Before;
            }
            else if (pos > this.RowHeight * 3.0 / 4.0)
            {
                return TreeListViewDropPosition.After;
            }

            return TreeListViewDropPosition.Inside;
        }

        /// <summary>
        /// Marks the drag as cancelled and ends it with no destination and no items. EndDrag then
        /// raises DragEnded with the cancelled flag and an empty item list.
        /// </summary>
        internal void CancelDrag()
        {
            this.cancelDragging = true;
            this.EndDrag(null, null);
        }

        /// <summary>
        /// Ends a drag from the completion or cancel path. A cancelled drag, or one with no
        /// destination, raises DragEnded directly. Otherwise PreviewDragEnded is raised with the
        /// drop position, and its result is stored for EndDrop, which skips or reuses it.
        /// </summary>
        internal void EndDrag(FrameworkElement destinationItem, IEnumerable draggedItemsEnumerable)
        {
            // Nothing happens unless DragDropManager reports a drag in progress, so calls outside
            // a drag are ignored.
            if (!DragDropManager.IsDragInProgress)
            {
                return;
            }

            Collection<object> draggedItems = new Collection<object>();
            if (draggedItemsEnumerable != null)
            {
                foreach (object item in draggedItemsEnumerable)
                {
                    draggedItems.Add(item);
                }
            }

            // The preview line is hidden on every path that gets past the in-progress check,
            // cancelled or not.
            this.HideBetweenItemsDragCue();

            GridViewRow destination = destinationItem as GridViewRow;

            // The cancel flag of the event args is true here, and PreviewDragEnded is skipped on
            // this path.
            if (this.cancelDragging || destinationItem == null)
            {
                this.OnDragEnded(new RadTreeListViewDragEndedEventArgs(true, draggedItems, destination, DragEndedEvent, this));
                return;
            }

            // The preview event carries the last DropPosition from DragOver, so handlers can tell
            // Before, Inside and After apart.
            var e = new RadTreeListViewDragEndedEventArgs(false, draggedItems, destination, PreviewDragEndedEvent, this);
            e.DropPosition = this.CurrentDropPosition;
            // A true result (handled) is stored so a later EndDrop in the same drag returns
            // without raising DragEnded.
            this.PreviewDragEndResult = this.OnPreviewDragEnded(e);
            if (this.PreviewDragEndResult == true)
            {
                return;
            }

            foreach (var item in draggedItems)
            {
                GridViewRow draggedRow = (GridViewRow)this.ItemContainerGenerator.ContainerFromItem(item);
            }
        }

        /// <summary>
        /// Builds the drag payload and runs the start events. It returns null when drag and drop is
        /// disabled or when a PreviewDragStarted handler marks the event handled; otherwise
        /// DragStarted is raised and the payload is returned.
        /// </summary>
        internal ICollection<object> InitDrag(object item)
        {
            if (!this.IsDragDropEnabled)
            {
                return null;
            }

            // Per-drag state is reset before any events so a previous drag's cancel flag or
            // preview result cannot leak into this one.
            this.cancelDragging = false;
            this.PreviewDragEndResult = null;

            Collection<object> draggedItems = new Collection<object>();
            this.PopulatePayload(item, draggedItems);

            // Handling PreviewDragStarted cancels the drag: the payload is emptied and null is
            // returned, so OnDragInitialize disables all effects.
            if (this.OnPreviewDragStarted(new RadTreeListViewDragEventArgs(draggedItems, PreviewDragStartedEvent, this)))
            {
                draggedItems.Clear();
                return null;
            }

            // DragStarted receives the same collection that becomes the drag data.
            this.OnDragStarted(new RadTreeListViewDragEventArgs(draggedItems, DragStartedEvent, this));

            return draggedItems;
        }

        /// <summary>
        /// The payload is the current selection plus the pressed item if it is not selected. For
        /// example, with A and B selected, dragging C gives [A, B, C], dragging A gives [A, B], and
        /// with nothing selected dragging C gives [C].
        /// </summary>
        private void PopulatePayload(object item, Collection<object> draggedItems)
        {
            if (this.SelectedItems.Count > 0)
            {
                foreach (object draggedItem in this.SelectedItems)
                {
                    draggedItems.Add(draggedItem);
                }

                // Contains prevents the pressed item from being added twice when it is already
                // part of the selection.
                if (!draggedItems.Contains(item))
                {
                    draggedItems.Add(item);
                }
            }
            else
            {
                draggedItems.Add(item);
            }
        }

        /// <summary>
        /// Creates the drag cue, attaches it as the drag visual and remembers it for later DragOver
        /// and feedback updates. With both preview and tooltip disabled the cue is null and no
        /// visual is shown.
        /// </summary>
        internal virtual void StartDrag(IEnumerable draggedItems, DragInitializeEventArgs e)
        {
            TreeListViewDragCue dragCue = this.CreateDragCue();
            e.DragVisual = dragCue;
            // Using the press point as the visual offset keeps the cue at the same place under the
            // pointer as where the row was grabbed.
            e.DragVisualOffset = e.RelativeStartPoint;
            this.CurrentDragVisual = dragCue;

            // The template is assigned again here, after CreateDragCue, before the dragged items
            // become the cue's items source.
            if (dragCue != null)
            {
                dragCue.ItemTemplate = this.DragCueItemTemplate;
                dragCue.SetSafeItemsSource(draggedItems);
            }
        }

        /// <summary>
        /// Shows the preview line for Before/After positions and hides it for Inside, where the
        /// drop goes into the row rather than between rows.
        /// </summary>
        private void UpdateBetweenItemsDragCue(GridViewRow destinationItem)
        {
            TreeListViewDropPosition dropPosition = (TreeListViewDropPosition)destinationItem.GetValue(RadTreeListView.DropPositionProperty);

            if (dropPosition != TreeListViewDropPosition.Inside)
            {
                this.ShowBetweenItemsDragCue(destinationItem);
            }
            else
            {
                this.HideBetweenItemsDragCue();
            }
        }

        /// <summary>
        /// Displays the drop preview line at the specified destination and drop position.
        /// </summary>
        /// <param name="dropDestination">The destination row.</param>
        public void ShowBetweenItemsDragCue(GridViewRow dropDestination)
        {
            // Without the template part there is no line to show.
            if (this.dragBetweenItemsFeedback == null)
            {
                return;
            }

            // With the preview line disabled, any visible line is hidden and its width cache
            // cleared.
            if (!this.IsDropPreviewLineEnabled)
            {
                this.HideBetweenItemsDragCue();
                return;
            }

            // The Before/After decision is read from the attached property that OnDragOver stored
            // on the row.
            TreeListViewDropPosition dropPosition = (TreeListViewDropPosition)dropDestination.GetValue(RadTreeListView.DropPositionProperty);

            this.dragBetweenItemsFeedback.Visibility = Visibility.Visible;
            MatrixTransform transform;

            // Row coordinates are taken relative to the scroll viewer when one exists, otherwise
            // relative to the control.
            if (this.ScrollViewer != null)
            {
                transform = dropDestination.TransformToVisualSafe(this.ScrollViewer) as MatrixTransform;
            }
            else
            {
                transform = dropDestination.TransformToVisualSafe(this) as MatrixTransform;
            }

            // The line starts at the row's top edge (Before). For After it moves down by the row's
            // height to the bottom edge.
            double start = transform.Matrix.OffsetY;

            if (dropPosition == TreeListViewDropPosition.After)
            {
                start += dropDestination.ActualHeight;
            }

            // Together with the addition of VerticalOffset below, the net change to start is zero
            // when a scroll viewer exists, so start stays the row's offset relative to the scroll
            // viewer.
            if (this.ScrollViewer != null)
            {
                start -= this.ScrollViewer.VerticalOffset;
            }

            double actualWidth = this.ActualWidth;
            if (this.ScrollViewer != null)
            {
                start += this.ScrollViewer.VerticalOffset;

                // When the viewport width is infinite and a vertical scroll bar is visible, the
                // scroll bar's width is taken off so the line does not run under it.
                if (double.IsInfinity(this.ScrollViewer.ViewportWidth) && this.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    ScrollBar verticalScrollBar = this.ScrollViewer.ChildrenOfType<ScrollBar>().Where(sb => sb.Orientation == Orientation.Vertical).FirstOrDefault();
                    if (verticalScrollBar != null)
                    {
                        actualWidth -= verticalScrollBar.ActualWidth;
                    }
                }
            }

            // The cap is computed once per hover as the width minus 2. For example, a 500-wide
            // control gives a cap of 498 and a line width of min(500, 498) = 498, and the line
            // keeps that cap until HideBetweenItemsDragCue clears it.
            this.dragBetweenItemsFeedbackMaxWidth = this.dragBetweenItemsFeedbackMaxWidth.HasValue ? this.dragBetweenItemsFeedbackMaxWidth : Math.Max(1, actualWidth) - 2;
            this.dragBetweenItemsFeedback.Width = Math.Min(Math.Max(1, actualWidth), this.dragBetweenItemsFeedbackMaxWidth.Value);

            // A TranslateTransform is installed if the template set some other transform, so the
            // line can be moved by X and Y below.
            if (!(this.dragBetweenItemsFeedback.RenderTransform is TranslateTransform))
            {
                this.dragBetweenItemsFeedback.RenderTransform = new TranslateTransform();
            }

            TranslateTransform renderTransform = this.dragBetweenItemsFeedback.RenderTransform as TranslateTransform;

            if (renderTransform != null)
            {
                renderTransform.X = 0;
                // Subtracting half the line's height centres it on the row boundary. For example,
                // a boundary at 120 and a 4-high line give Y = 118.
                renderTransform.Y = start - this.dragBetweenItemsFeedback.Height / 2;

                if (this.ScrollViewer != null)
                {
                    // The scroll viewer's left and top padding shift the line into its content
                    // area.
                    renderTransform.X += this.ScrollViewer.Padding.Left;
                    renderTransform.Y -= this.ScrollViewer.Padding.Top;

                    // The line is made transparent, not collapsed, once it is more than its own
                    // height outside the scroll viewer's visible height. For example, with a
                    // viewer height of 300 and a line height of 4, a Y of -5 or 305 hides it.
                    if (renderTransform.Y < -this.dragBetweenItemsFeedback.Height || renderTransform.Y > this.ScrollViewer.ActualHeight + this.dragBetweenItemsFeedback.Height)
                    {
                        this.dragBetweenItemsFeedback.Opacity = 0;
                    }
                    else
                    {
                        this.dragBetweenItemsFeedback.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first GridViewScrollViewer in the visual tree on first use and caches it. If
        /// none is found, the null result is not cached and the lookup runs again on the next
        /// access.
        /// </summary>
        internal GridViewScrollViewer ScrollViewer
        {
            get
            {
                // OnApplyTemplate clears the cache, so the lookup also runs again after a new
                // template.
                if (this.scrollViewer == null)
                {
                    this.scrollViewer = this.ChildrenOfType<GridViewScrollViewer>().FirstOrDefault();
                }

                return this.scrollViewer;
            }
        }

        /// <summary>
        /// Builds the drag visual. It returns null when both the drag preview and the tooltip are
        /// disabled; otherwise each part is shown or collapsed according to its flag. The cue
        /// starts in the drop-impossible state.
        /// </summary>
        private TreeListViewDragCue CreateDragCue()
        {
            // Only disabling both flags suppresses the cue; disabling one just collapses that
            // part.
            if (!this.IsDragPreviewEnabled && !this.IsDragTooltipEnabled)
            {
                return null;
            }

            TreeListViewDragCue dragCue = new TreeListViewDragCue();
            dragCue.ItemTemplate = this.DragCueItemTemplate;

            dragCue.DragPreviewVisibility = this.IsDragPreviewEnabled ? Visibility.Visible : Visibility.Collapsed;
            dragCue.DragTooltipVisibility = this.IsDragTooltipEnabled ? Visibility.Visible : Visibility.Collapsed;
            dragCue.IsDropPossible = false;

            // The cue is shown outside the control's visual tree, so the control's StyleManager
            // theme is copied to keep it styled the same way.
            StyleManager.SetTheme(dragCue, StyleManager.GetTheme(this));

            return dragCue;
        }

        /// <summary>
        /// Resets the cue to its "cannot drop" state by clearing the action and tooltip content and
        /// templates, then hides the preview line.
        /// </summary>
        private void OnDropImpossible(FrameworkElement dragVisual)
        {
            TreeListViewDragCue dragCue = dragVisual as TreeListViewDragCue;

            if (dragCue != null)
            {
                dragCue.IsDropPossible = false;
                dragCue.DragActionContent = null;
                dragCue.DragActionContentTemplate = null;
                dragCue.DragTooltipContent = null;
                dragCue.DragTooltipContentTemplate = null;
            }

            // The line is hidden even when the drag visual is not a TreeListViewDragCue.
            this.HideBetweenItemsDragCue();
        }

        /// <summary>
        /// Hides the drop preview line.
        /// </summary>
        public void HideBetweenItemsDragCue()
        {
            // The visibility change is skipped if the template has no preview line part, but the
            // width cache below is always cleared.
            if (this.dragBetweenItemsFeedback != null)
            {
                this.dragBetweenItemsFeedback.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Clearing the cap makes the next ShowBetweenItemsDragCue recompute the line width
            // from the current size.
            this.dragBetweenItemsFeedbackMaxWidth = null;
        }

        /// <summary>
        /// Hides the preview line and ends the drop. If the destination is a RadTreeListView with
        /// items, the drop is redirected to the container of its last item, which may be null if
        /// that row is not realized.
        /// </summary>
        private void OnDropComplete(FrameworkElement dropDestination, IEnumerable draggedItems)
        {
            this.HideBetweenItemsDragCue();
            // Normally the destination is a GridViewRow recorded in DragOver, so this cast yields
            // null and the destination is used as is.
            RadTreeListView treeView = dropDestination as RadTreeListView;

            if (treeView != null && treeView.HasItems)
            {
                GridViewRow row = treeView.ItemContainerGenerator.ContainerFromIndex(treeView.Items.Count - 1) as GridViewRow;
                this.EndDrop(row, draggedItems);
            }
            else
            {
                this.EndDrop(dropDestination, draggedItems);
            }
        }

        /// <summary>
        /// Updates the preview line for the destination row and marks the cue as able to drop, with
        /// tooltip content describing the row.
        /// </summary>
        private void OnDropPossible(FrameworkElement dropDestination, TreeListViewDragCue treeCue)
        {
            GridViewRow destinationItem = dropDestination as GridViewRow;

            if (destinationItem != null)
            {
                this.UpdateBetweenItemsDragCue(destinationItem);
            }

            if (treeCue != null)
            {
                treeCue.IsDropPossible = true;
                this.UpdateTreeCueForDestinationItem(treeCue, destinationItem);
            }
        }

        /// <summary>
        /// Fills the cue's tooltip with a non-visual representation of the destination row and
        /// clears the action template. A null destination leaves the cue unchanged.
        /// </summary>
        internal virtual void UpdateTreeCueForDestinationItem(TreeListViewDragCue treeCue, GridViewRow destinationItem)
        {
            if (destinationItem != null)
            {
                treeCue.DragTooltipContent = TreeListViewDragCue.GetNonVisualRepresentation(destinationItem);
                treeCue.DragActionContentTemplate = null;
            }
        }

        /// <summary>
        /// Result of the PreviewDragEnded raised by EndDrag: null when it has not been raised in
        /// this drag, true when a handler handled it and false when not. InitDrag resets it, and
        /// EndDrop reads it.
        /// </summary>
        private bool? PreviewDragEndResult
        {
            get;
            set;
        }

        /// <summary>
        /// Raises the <see cref="PreviewDragEnded"/> routed event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual bool OnPreviewDragEnded(RadTreeListViewDragEndedEventArgs e)
        {
            // The event is raised on this control and the handlers' Handled flag is returned; true
            // means the drop is vetoed.
            this.RaiseEvent(e);

            return e.Handled;
        }

        /// <summary>
        /// Occurs when a (Preview) drag-drop operation is completed.
        /// </summary>
        public event RadTreeListViewDragEndedEventHandler PreviewDragEnded
        {
            add
            {
                this.AddHandler(RadTreeListView.PreviewDragEndedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RadTreeListView.PreviewDragEndedEvent, value);
            }
        }

        /// <summary>
        /// Completes a drop. Missing target or payload ends it silently. A PreviewDragEnded already
        /// handled in EndDrag stops it; if none was raised yet, one is raised here and can stop it.
        /// Otherwise DragEnded is raised with the target row.
        /// </summary>
        internal void EndDrop(FrameworkElement dropTarget, IEnumerable draggedItemsEnumerable)
        {
            if (dropTarget == null || draggedItemsEnumerable == null)
            {
                return;
            }

            Collection<object> draggedItems = new Collection<object>();

            foreach (object item in draggedItemsEnumerable)
            {
                draggedItems.Add(item);
            }

            GridViewRow targetRow = dropTarget as GridViewRow;

            // A stored true result from EndDrag vetoes the drop without raising PreviewDragEnded
            // again.
            if (this.PreviewDragEndResult.HasValue && this.PreviewDragEndResult.Value)
            {
                return;
            }

            // The preview event is raised here only when EndDrag has not raised it, so handlers
            // see it at most once per drop. This path passes no DropPosition.
            if (!this.PreviewDragEndResult.HasValue && this.OnPreviewDragEnded(new RadTreeListViewDragEndedEventArgs(false, draggedItems, targetRow, PreviewDragEndedEvent, this)))
            {
                return;
            }

            // A stored false result skips the second preview and goes straight to DragEnded.
            this.OnDragEnded(new RadTreeListViewDragEndedEventArgs(false, draggedItems, targetRow, DragEndedEvent, this));
        }

        /// <summary>
        /// Raises the <see cref="DragEnded"/> routed event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnDragEnded(RadTreeListViewDragEndedEventArgs e)
        {
            // Handlers of DragEnded run first, then the hierarchical view is asked to adjust
            // currency with the EndEdit cause.
            this.RaiseEvent(e);
            HierarchicalCollectionView collectionView = this.HierarchicalCollectionView;
            if (collectionView != null)
            {
                // The currency adjustment is skipped when no hierarchical view exists.
                collectionView.AdjustCurrencyForAdd(AdjustCurrencyCommandCause.EndEdit);
            }
        }

        /// <summary>
        /// Raises the <see cref="DragStarted"/> routed event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnDragStarted(RadTreeListViewDragEventArgs e)
        {
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Raises the <see cref="PreviewDragStarted"/> routed event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual bool OnPreviewDragStarted(RadTreeListViewDragEventArgs e)
        {
            // Returning Handled lets InitDrag treat a handled PreviewDragStarted as a veto of the
            // whole drag.
            this.RaiseEvent(e);
            return e.Handled;
        }
        #endregion
    }
}
