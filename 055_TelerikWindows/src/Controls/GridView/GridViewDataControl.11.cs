using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Collections.Specialized;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System.Globalization;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the source for all data (underlying data and columns), elements (row, cells...) in a RadGridView instance and visualizes it.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<Telerik.Windows.Data.DataErrorsChangedEventArgs>
    {
        /// <summary>
        /// Gets or sets the grid lines visibility settings for the GridMain view. 
        /// </summary>
        public GridLinesVisibility GridLinesVisibility
        {
            get
            {
                return (GridLinesVisibility)this.GetValue(GridViewDataControl.GridLinesVisibilityProperty);
            }

            set
            {
                this.SetValue(GridViewDataControl.GridLinesVisibilityProperty, value);
            }
        }

        private static void OnGridLinesVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            owner.NotifyPropertyChanged(owner, GridViewDataControl.GridLinesVisibilityPropertyName, e, UpdateTarget.Cells | UpdateTarget.Rows);
        }

        /// <summary>
        /// Gets or sets the line style for lines between columns.
        /// </summary>
        public Brush VerticalGridLinesBrush
        {
            get
            {
                return (Brush)GetValue(VerticalGridLinesBrushProperty);
            }
            set
            {
                this.SetValue(VerticalGridLinesBrushProperty, value);
            }
        }

        private static void OnVerticalGridLinesBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            owner.NotifyPropertyChanged(owner, GridViewDataControl.VerticalGridLinesBrushPropertyName, e, UpdateTarget.Cells);
        }

        /// <summary>
        /// Gets or sets the line style for lines between rows.
        /// </summary>
        public Brush HorizontalGridLinesBrush
        {
            get
            {
                return (Brush)this.GetValue(GridViewDataControl.HorizontalGridLinesBrushProperty);
            }

            set
            {
                this.SetValue(GridViewDataControl.HorizontalGridLinesBrushProperty, value);
            }
        }

        private static void OnHorizontalGridLinesBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            owner.NotifyPropertyChanged(owner, GridViewDataControl.HorizontalGridLinesBrushPropertyName, e, UpdateTarget.Rows);
        }

        bool IDataControl.IsInEditMode
        {
            get { return this.IsInEditMode; }
        }

        internal CultureInfo GetCultureInfo()
        {
            return this.cultureInfo;
        }

        private void InitializeCultureInfo()
        {
            if (this.IsLocalizationLanguageRespected)
            {
                // The culture follows the Language property only when Language was set locally on
                // this control or is non-null. Otherwise the previous cultureInfo stays unchanged.
                if (this.ReadLocalValue(GridViewDataControl.LanguageProperty) != DependencyProperty.UnsetValue || this.Language != null)
                {
                    cultureInfo = new CultureInfo(this.Language.IetfLanguageTag);
                }
            }
            else
            {
                // When the localization language is not respected, the current thread culture wins
                // and Language is overwritten to match it. Bindings that read Language then agree
                // with cultureInfo.
                cultureInfo = CultureInfo.CurrentCulture;
                this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
            }
        }

        private void UpdateCultureInfoIfNeeded()
        {
            // Compares culture names case-insensitively; only a real language change reinitializes
            // the culture and rebinds the columns. Skipped while cultureInfo is still null, so the
            // first initialization must come from elsewhere.
            if (cultureInfo != null && cultureInfo.Name.ToUpper(cultureInfo) != this.Language.IetfLanguageTag.ToUpper(cultureInfo))
            {
                InitializeCultureInfo();
                //Refresh the cells if their data has failed to convert based on the previous cultureInfo
                foreach (GridViewBoundColumnBase column in this.Columns.OfType<GridViewBoundColumnBase>())
                {
                    // Setting the binding to null and then back forces each bound column to
                    // rebuild its cell bindings, so values that failed to convert under the old
                    // culture are converted again.
                    var binding = column.DataMemberBinding;
                    column.DataMemberBinding = null;
                    column.DataMemberBinding = binding;
                }
            }
        }

        internal ICellLocator CellLocator { get; private set; }

        internal void SetCellLocator(ICellLocator cellLocator)
        {
            if (cellLocator == null)
            {
                // A null locator is rejected, so TryFindCell can call CellLocator once
                // SetCellLocator has been called.
                throw new ArgumentNullException("cellLocator");
            }

            this.CellLocator = cellLocator;
        }

        internal GridViewCell TryFindCell(GridViewCellInfo cellInfo)
        {
            return this.CellLocator.FindCell(cellInfo);
        }

        #region layoutStrategy

        private LayoutStrategyBase LayoutStrategy
        {
            [DebuggerStepThrough]
            get
            {
                if (this.layoutStrategy == null)
                {
                    // The strategy is created lazily from GroupRenderMode and cached.
                    // OnGroupRenderModeChanged clears the cache so the next access builds the
                    // strategy for the new mode. A mode other than Nested or Flat throws.
                    switch (this.GroupRenderMode)
                    {
                        case GroupRenderMode.Nested:
                            this.layoutStrategy = new NestedLayoutStrategy(this);
                            break;
                        case GroupRenderMode.Flat:
                            this.layoutStrategy = new FlatLayoutStrategy(this);
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                }

                return this.layoutStrategy;
            }
        }
        #endregion

        #region Customize Nested component

        internal bool IsNewRowVisibleFunc()
        {
            return this.IsNewRowVisible;
        }

        internal bool IsGroupExpanded(IGroup group)
        {
            return this.LayoutStrategy.IsGroupExpanded(group);
        }

        internal override object GetItemAssotiatedWithContainer(RadRowItem container)
        {
            if (container == null)
            {
                return null;
            }

            return container.Item;
        }

        internal void UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction action, int oldDisplayIndex, GridViewColumn oldColumn, int newDisplayIndex)
        {
            this.Selection.HandleColumnsChanged(action, oldDisplayIndex, oldColumn, newDisplayIndex);
        }

        internal virtual bool ShouldUseBinding()
        {
            // Binding is used only when RadControl.HasPermissions returns false.
            return !RadControl.HasPermissions();
        }

        internal virtual bool ShouldHandleCollectionChanged(NotifyCollectionChangedAction action)
        {
            return true;
        }

        #endregion

        /// <override>
        /// Called after the end of initialization. This means the end of initialization of both GridViewDataControl and RadGridView. 
        /// Hence, the columns are generated.
        /// </override>
        public override void EndInit()
        {
            base.EndInit();
            // Set before validation so that the new row position and group render mode are checked
            // only after the columns have been generated.
            isInitialized = true;
            this.ValidateNewRowPositionAndGroupRenderModeCombination();
        }

        #region Private clearing

        internal void RefreshVirtualizingPanelDispatch(NotifyGroupCollectionChangedEventArgs args)
        {
            // Runs synchronously on the UI thread. From any other thread the refresh is queued to
            // the dispatcher, because the panel may only be touched by its owning thread.
            if (this.Dispatcher.CheckAccess())
            {
                this.RefreshVirtualizingPanel();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.RefreshVirtualizingPanel();
                    }));
            }
        }

        private void RefreshVirtualizingPanel()
        {
            if (this.VirtualizingPanel != null)
            {
                this.VirtualizingPanel.InvalidateIndexStorage();
                this.VirtualizingPanel.InvalidateMeasure();
            }
        }

        internal void RefreshVirtualizingPanelOnItemsChangedDispatch(NotifyCollectionChangedEventArgs args)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.RefreshVirtualizingPanel(args);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.RefreshVirtualizingPanel(args);
                    }));
            }
        }

        private void RefreshVirtualizingPanel(NotifyCollectionChangedEventArgs args)
        {
            if (this.VirtualizingPanel != null)
            {
                // A Reset gives no item details, so the whole index storage is rebuilt. Other
                // actions only update it incrementally. Measure is invalidated in both cases.
                if (args.Action == NotifyCollectionChangedAction.Reset)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }
                else
                {
                    this.VirtualizingPanel.UpdateIndexStorage();
                }

                this.VirtualizingPanel.InvalidateMeasure();
            }
        }

        private bool ShouldDestroyContainersOnReset()
        {
            return this.IsChangingGroupingState() || this.IsGrouping || AutoGenerateColumns || !this.ControlLoaded;
        }

        private bool IsChangingGroupingState()
        {
            if (this.GroupDescriptors.Count > 0)
            {
                return true;
            }
            if (this.IsGrouping)
            {
                return true;
            }
            return false;
        }

        internal virtual void InitializeShouldKeepScrollState()
        {
            if (this.VirtualizingPanel != null && this.VirtualizingPanel.IndexStorage != null && this.Items != null)
            {
                // Scroll state is kept only when the panel's index storage still has one entry per
                // item and no grouping is active. Any mismatch or grouping makes the saved offsets
                // meaningless.
                if (this.VirtualizingPanel.IndexStorage.Count != this.Items.Count || IsGrouping || this.Items.IsGrouped)
                {
                    this.ShouldKeepScrollState = false;
                }
                else
                {
                    this.ShouldKeepScrollState = true;
                }
            }
        }

        private void ClearBringIntoViewContainerOnCollectionChanged(NotifyCollectionChangedEventArgs changedArgs)
        {
            if (changedArgs == null || this.VirtualizingPanel == null)
            {
                return;
            }

            // After a remove or replace, the container waiting to be brought into view may belong
            // to an item that is gone, so it is cleared.
            if (changedArgs.Action == NotifyCollectionChangedAction.Remove || changedArgs.Action == NotifyCollectionChangedAction.Replace)
            {
                this.VirtualizingPanel.ClearBringIntoViewContainer();
            }
        }

        #endregion Private clearing

        #region RedGrid Collections BulkAction

        internal void RequestGrouping(IGroupDescriptor descriptor, int? insertionIndex, GroupingEventAction action)
        {
            // Runs under the time-consuming-operation cursor, because regrouping can rebuild every
            // row.
            CursorManager.PerformTimeConsumingOperation(this,
                () =>
                {
                    // Scrolls to the top and forces a layout pass before the grouping changes, so
                    // the virtualizing panel regenerates rows from a known position.
                    GridViewScrollViewer scroller = this.ItemsScrollViewer;

                    if (scroller != null)
                    {
                        scroller.ScrollToHome();
                        scroller.UpdateLayout();                        
                    }
                    
                    this.PerformGrouping(descriptor, insertionIndex, action);
                });
        }
        #endregion

        #region IDataControl Members
        public event EventHandler<EditorCreatedEventArgs> FieldFilterEditorCreated
        {
            add
            {
                this.iv += value;
            }
            remove
            {
                this.iv -= value;
            }
        }

        internal void OnFieldFilterEditorCreated(EditorCreatedEventArgs args)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot cause a null call.
            EventHandler<EditorCreatedEventArgs> handler = this.iv;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion IDataControl Members

        #region Filtering

        /// <summary>
        /// Gets or sets a value that determines whether the user is allowed to filter data by column values.
        /// </summary>
        public bool IsFilteringAllowed
        {
            get
            {
                return (bool)this.GetValue(GridViewDataControl.IsFilteringAllowedProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.IsFilteringAllowedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the filtering will be performed by values or by a rule.
        /// </summary>
        public FilteringMode FilteringMode
        {
            get
            {
                return (FilteringMode)this.GetValue(GridViewDataControl.FilteringModeProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.FilteringModeProperty, value);
            }
        }

        private static void OnFilteringModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnNotifyColumnHeaderPropertyChanged(d, e);
        }

        /// <summary>
        /// Occurs before the user filters rows in the grid.
        /// </summary>
        public event EventHandler<GridViewFilteringEventArgs> Filtering
        {
            add
            {
                this.AddHandler(FilteringEvent, value);
            }
            remove
            {
                this.RemoveHandler(FilteringEvent, value);
            }
        }

        /// <summary>
        /// Occurs after filters are applied.
        /// </summary>
        public event EventHandler<GridViewFilteredEventArgs> Filtered
        {
            add
            {
                this.AddHandler(FilteredEvent, value);
            }
            remove
            {
                this.RemoveHandler(FilteredEvent, value);
            }
        }

        internal virtual void OnFilteringInternal(GridViewFilteringEventArgs args)
        {
            // Filtering is cancelled if the pending edit cannot be committed, so filters never
            // apply over an uncommitted row.
            if (!this.CommitEdit())
            {
                args.Cancel = true;
                return;
            }

            this.RaiseEvent(args);
        }

        internal virtual void OnFilteredInternal(GridViewFilteredEventArgs e)
        {
            // Filtered is raised asynchronously, so handlers run after the filter pass has
            // finished.
            this.ExecuteAsyncAction(() => this.RaiseEvent(e));
        }
        #endregion Filtering

        public event EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading
        {
            add
            {
                this.iw += value;
            }
            remove
            {
                this.iw -= value;
            }
        }

        internal void OnFilterOperatorsLoadingInternal(FilterOperatorsLoadingEventArgs e)
        {
            this.OnFilterOperatorsLoading(e);
        }

        /// <summary>
        /// Called before the filter operators are loaded for a particular <see cref="GridViewColumn"/>.
        /// </summary>
        protected virtual void OnFilterOperatorsLoading(FilterOperatorsLoadingEventArgs e)
        {
            EventHandler<FilterOperatorsLoadingEventArgs> handler = this.iw;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gets the filter descriptors of the CollectionView.
        /// </summary>
        public CompositeFilterDescriptorCollection FilterDescriptors
        {
            get
            {
                if (this.Items != null)
                {
                    return this.Items.FilterDescriptors;
                }
                return null;
            }
        }

        public event EventHandler<GridViewDistinctValuesLoadingEventArgs> DistinctValuesLoading
        {
            add
            {
                this.ix += value;
            }
            remove
            {
                this.ix -= value;
            }
        }

        internal void OnDistinctValuesLoading(GridViewDistinctValuesLoadingEventArgs args)
        {
            if (this.ix != null)
            {
                this.ix(this, args);
            }
        }

        internal IEnumerable GetDistinctValuesInternal(GridViewColumn column)
        {
            var args = new GridViewDistinctValuesLoadingEventArgs(column);
            this.OnDistinctValuesLoading(args);

            // A cancelled load returns an empty array rather than null, so callers can always
            // enumerate the result.
            if (args.Cancel)
            {
                return new object[0];
            }

            // Values supplied by a DistinctValuesLoading handler win. Otherwise the distinct
            // values are computed with the current filters applied.
            return args.ItemsSource ?? this.GetDistinctValues(column, true);
        }

        /// <summary>
        /// Gets the DistincValues for the <see cref="GridViewColumn"/>.
        /// </summary>
        /// <param name="filter">If set to true the current filtering will also be applied on the DistinctValues, otherwise false.</param>
        public IEnumerable GetDistinctValues(GridViewColumn column, bool filter)
        {
            return this.GetDistinctValues(column, filter, DefaultDistinctValueCount);
        }

        /// <summary>
        /// Gets the DistincValues for the <see cref="GridViewColumn"/>.
        /// </summary>
        /// <param name="filter">If set to true the current filtering will also be applied on the DistinctValues, otherwise false.</param>
        public IEnumerable GetDistinctValues(GridViewColumn column, bool filter, int? maximumValueCount)
        {
            IEnumerable sourceCollection = this.Items.SourceCollection;

            DataView dataView = sourceCollection as DataView;
            // An empty DataView short-circuits to no values before the query is built.
            if (dataView != null
                && dataView.Count == 0)
            {
                return Enumerable.Empty<object>();
            }

            // A null maximum counts as zero for this check, so null and any non-negative count
            // pass. Only negative counts throw.
            if (maximumValueCount.GetValueOrDefault(0) < 0)
            {
                throw new InvalidOperationException("Cannot get a negative number of distinct values.");
            }

            QueryableCollectionView collectionView = this.Items.CollectionView;
            if (collectionView == null)
            {
                return Enumerable.Empty<object>();
            }

            IQueryable queryableSourceCollection = collectionView.QueryableSourceCollection;

            // A source that exposes its own IQueryable is queried directly instead of through the
            // collection view's queryable wrapper.
            IQueryableSource queryableSource = sourceCollection as IQueryableSource;
            if (queryableSource != null)
            {
                queryableSourceCollection = queryableSource.Queryable;
            }

            return column.GetDistinctValuesCore(queryableSourceCollection, filter, maximumValueCount);
        }

        #region Grouping Region

        protected override void OnGroupRenderModeChanged()
        {
            base.OnGroupRenderModeChanged();
            this.ValidateNewRowPositionAndGroupRenderModeCombination();
            // Dropping the cached strategy makes the LayoutStrategy getter rebuild it for the new
            // GroupRenderMode on next use. The new row position is validated before the strategy
            // is dropped.
            this.layoutStrategy = null;
        }

        internal static void FixMemoryLeakOnDataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets the <see cref="GridViewGroupPanel"/> that is associated with the current <see cref="GridViewDataControl"/> instance.
        /// </summary>
        internal GridViewGroupPanel GroupPanel
        {
            get
            {
                return this.groupPanel;
            }

            private set
            {
                if (value != this.groupPanel)
                {
                    var oldPanel = this.groupPanel;
                    this.groupPanel = value;
                    this.OnGroupPanelChanged(oldPanel, this.groupPanel);
                }
            }
        }

        private void OnGroupPanelCellRequestGroupAction(object sender, RequestGroupActionEventArgs e)
        {
            if (e.RequestType == GroupingActionRequestType.Sort)
            {
                this.PerformGroupSort(e.GroupDescriptor);
            }
            else if (e.RequestType == GroupingActionRequestType.Remove)
            {
                this.RequestGrouping(e.GroupDescriptor, null, GroupingEventAction.Remove);
            }
            // The request is marked handled even when its type is neither Sort nor Remove.
            e.Handled = true;
        }

        private void PerformGroupSort(IGroupDescriptor descriptor)
        {
            if (this.ShouldGroup(descriptor, GroupingEventAction.Sort, null))
            {
                // The sort direction cycles only when no Grouping handler cancels the action.
                // Grouped is raised only in that case.
                descriptor.CycleGroupSortDirection();
                this.RaiseGroupedEvent(descriptor, GroupingEventAction.Sort);
            }
        }

        private void PerformGrouping(IGroupDescriptor descriptor, int? insertionIndex, GroupingEventAction action)
        {
            // Grouping is abandoned if the current edit cannot be committed. In that case no
            // Grouping or Grouped event is raised.
            if (!this.CommitEdit())
            {
                return;
            }
                        
            if (this.Items.CollectionView == null)
            {
                return;
            }

            // For an existing descriptor, Remove removes it and any other action with an index
            // moves it. An existing descriptor with no index and no Remove only raises Grouped.
            // Each change can be cancelled through the Grouping event.
            if (GroupDescriptors.Contains(descriptor))
            {
                if (action == GroupingEventAction.Remove && this.ShouldGroup(descriptor, action, null))
                {
                    GroupDescriptors.Remove(descriptor);
                }
                else if (insertionIndex.HasValue && this.ShouldGroup(descriptor, action, insertionIndex.Value))
                {
                    this.MoveGroupDescriptor(descriptor, insertionIndex.Value);
                }
            }
            else
            {
                // A new descriptor goes at the given index, or at the end when there is none. An
                // index past the end is clamped to Count. For example, index 5 with 2 descriptors
                // inserts at 2.
                var index = insertionIndex != null ? insertionIndex.GetValueOrDefault(): GroupDescriptors.Count;
                if (index > GroupDescriptors.Count)
                {
                    index = GroupDescriptors.Count;
                }
                if (this.ShouldGroup(descriptor, GroupingEventAction.Place, index))
                {
                    GroupDescriptors.Insert(index, descriptor);
                }
            }

            var columnDescriptor = descriptor as ColumnGroupDescriptor;
            if (columnDescriptor != null && columnDescriptor.Column != null)
            {
                // Only placing and removing a column group are tracked. Sorting and moving a group
                // are not.
                if (action == GroupingEventAction.Place || action == GroupingEventAction.Remove)
                {
                    TraceMonitor.TrackAtomicFeature(this, action == GroupingEventAction.Place ? "Grouped" : "UnGrouped", string.Format("{0}", columnDescriptor.Column.EffectiveGroupMemberPath));
                }
            }

            // Grouped is raised even when the Grouping event cancelled the change.
            this.RaiseGroupedEvent(descriptor, action);
        }

        private void MoveGroupDescriptor(IGroupDescriptor groupDescriptor, int newIndex)
        {
            // An index equal to Count means "drop at the end". For a move this is the last valid
            // position, Count - 1. For example, a drop index of 3 with 3 descriptors moves the
            // descriptor to 2.
            if (newIndex == this.GroupDescriptors.Count)
            {
                newIndex--;
            }
            var currentIndex = this.GroupDescriptors.IndexOf(groupDescriptor);

            // Notifications are suspended around the move, so listeners see one change rather than
            // the intermediate states.
            this.GroupDescriptors.SuspendNotifications();
            this.GroupDescriptors.Move(currentIndex, newIndex);
            this.GroupDescriptors.ResumeNotifications();
        }

        private void RaiseGroupedEvent(IGroupDescriptor groupDescriptor, GroupingEventAction action)
        {
            var args = new GridViewGroupedEventArgs(groupDescriptor, action);
            args.RoutedEvent = GridViewDataControl.GroupedEvent;
            RaiseEvent(args);
        }

        private bool RaiseGroupingEvent(IGroupDescriptor groupDescriptor, GroupingEventAction action, int? index)
        {
            var args = new GridViewGroupingEventArgs(groupDescriptor, action, index);
            args.RoutedEvent = GridViewDataControl.GroupingEvent;
            RaiseEvent(args);
            // Returns false when a Grouping handler cancelled the action.
            return !args.Cancel;
        }

        private bool ShouldGroup(IGroupDescriptor groupDescriptor, GroupingEventAction action, int? index)
        {
            return this.RaiseGroupingEvent(groupDescriptor, action, index);
        }

        private void GroupDescriptors_ItemChanged(object sender, ItemChangedEventArgs<IGroupDescriptor> e)
        {
            // Column visibility is updated only when a descriptor's Column changes. The cast
            // assumes such descriptors are ColumnGroupDescriptor.
            if (e.PropertyName == "Column")
            {
                this.UpdateColumnVisibility((ColumnGroupDescriptor)e.Item);
            }
        }

        public event EventHandler<GridViewGroupingEventArgs> Grouping
        {
            add { this.AddHandler(GridViewDataControl.GroupingEvent, value); }
            remove { this.RemoveHandler(GridViewDataControl.GroupingEvent, value); }
        }

        public event EventHandler<GridViewGroupedEventArgs> Grouped
        {
            add { this.AddHandler(GridViewDataControl.GroupedEvent, value); }
            remove { this.RemoveHandler(GridViewDataControl.GroupedEvent, value); }
        }

        private Dictionary<GridViewColumn, bool> ColumnOriginalIsVisibleState
        {
            get
            {
                // Created on first use. It maps each column to its visibility before grouping
                // changed it.
                if (this.columnOriginalIsVisibleState == null)
                {
                    this.columnOriginalIsVisibleState = new Dictionary<GridViewColumn, bool>();
                }
                return this.columnOriginalIsVisibleState;
            }
        }

        /// <summary>
        /// Expands the group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <exception cref="System.ArgumentNullException"><c>group</c> is null.</exception>
        public void ExpandGroup(IGroup group)
        {
            this.LayoutStrategy.ExpandGroup(group);
        }

        /// <summary>
        /// Collapses the group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <exception cref="System.ArgumentNullException"><c>group</c> is null.</exception>
        public void CollapseGroup(IGroup group)
        {
            this.LayoutStrategy.CollapseGroup(group);
        }

        /// <summary>
        /// Expands all groups.
        /// </summary>
        public void ExpandAllGroups()
        {
            this.LayoutStrategy.ExpandAllGroups();
        }

        /// <summary>
        /// Collapses all groups.
        /// </summary>
        public void CollapseAllGroups()
        {
            this.LayoutStrategy.CollapseAllGroups();
        }

        /// <summary>
        /// Determines whether the specified group is expanded.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>
        /// 	<c>true</c> if the specified group is expanded; otherwise, <c>false</c>.
        /// </returns>
        public bool IsExpanded(IGroup group)
        {
            return this.LayoutStrategy.IsGroupExpanded(group);
        }

        #region Flat Layout

        internal void StoreGroupExpandState(IGroup group, bool isExpanded)
        {
            this.LayoutStrategy.StoreGroupExpandState(group, isExpanded);
        }

        /// <summary>
        /// Called when NotifyCollectionChanged event is raised from the underlying collection.
        /// </summary>
        /// <param name="e">Contains information about the event.</param>
        internal void NotifyGroupsForCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            IList modifiedItems = null;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    modifiedItems = e.NewItems;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    modifiedItems = e.OldItems;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // For Replace, both the old and the new items are passed on, so groups losing
                    // an item and groups gaining one are both refreshed. Move and Reset leave
                    // modifiedItems null and notify nothing.
                    var items = new List<object>();
                    if (e.OldItems != null)
                    {
                        items.AddRange(e.OldItems.Cast<object>());
                    }
                    if (e.NewItems != null)
                    {
                        items.AddRange(e.NewItems.Cast<object>());
                    }
                    modifiedItems = items;
                    break;
            }

            if (modifiedItems != null)
            {
                this.LayoutStrategy.NotifyGroupsForModifiedItems(modifiedItems);
            }
        }
        #endregion

        protected virtual void OnGroupPanelChanged(GridViewGroupPanel oldPanel, GridViewGroupPanel newPanel)
        {           
            if (newPanel != null)
            {
                // Drag-and-drop tracking is attached to the new panel only. The old panel is not
                // untracked here.
                this.DragDropController.TrackGroupPanel(newPanel);
            }

            if (oldPanel != null)
            {
                // The old panel is detached from GroupDescriptors. Its styles are cleared only
                // when this control supplied them, so styles set by others stay in place.
                oldPanel.ClearValue(ItemsControl.ItemsSourceProperty);

                if (this.GroupPanelStyle != null)
                {
                    oldPanel.ClearValue(FrameworkElement.StyleProperty);
                }

                if (this.GroupPanelItemStyle != null)
                {
                    oldPanel.ClearValue(ItemsControl.ItemContainerStyleProperty);
                }
            }

            if (newPanel != null)
            {
                // The panel's items are bound to GroupDescriptors, so the group panel always
                // mirrors the current grouping.
                var itemsSourceBinding = new Binding("GroupDescriptors") { Source = this };
                newPanel.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBinding);

                if (this.GroupPanelStyle != null)
                {
                    newPanel.Style = this.GroupPanelStyle;
                }

                if (this.GroupPanelItemStyle != null)
                {
                    newPanel.ItemContainerStyle = this.GroupPanelItemStyle;
                }
            }
        }

        /// <summary>
        /// Clears the container in the event that it is a GroupContainer.
        /// </summary>
        /// <param name="element">The element that was used as a container.</param>
        /// <param name="item">The item that was presented with it.</param>
        protected override void ClearContainerForGroupOverride(DependencyObject element, object item)
        {
            this.LayoutStrategy.ClearContainerForGroup(element, item);
        }

        /// <summary>
        /// Readies the container in the event that it is a GroupContainer.
        /// </summary>
        /// <param name="element">The element that will be used as a container.</param>
        /// <param name="item">The item that is getting presented.</param>
        protected override void PrepareContainerForGroupItemOverride(DependencyObject element, object item)
        {
            // The internal scroll controls must exist before a group container is prepared,
            // because the layout strategy can use them.
            this.EnsureInternalScrollControls();
            // Group containers inherit the theme of the grid so that they render consistently with
            // the rows.
            StyleManager.SetThemeFromParent(element, this);
            this.LayoutStrategy.PrepareContainerForGroup(element, item);
        }

        #endregion Grouping Region
    }
}
