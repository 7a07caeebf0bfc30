using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the base class for all data bound controls.
    /// Includes improved support for editing and selection.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        #region Editing

        internal object AddNew()
        {
            if (this.Items != null && this.Items.CanAddNew)
            {
                return this.Items.AddNew();
            }

            return null;
        }

        /// <summary>
        /// Returns false only when Items rejects the new item with InvalidOperationException. Any
        /// other exception is passed on to the caller.
        /// </summary>
        internal bool AddNew(object newItem)
        {
            try
            {
                this.Items.AddNew(newItem);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        internal bool HasPendingEdit
        {
            get
            {
                return this.CurrentCell != null &&
                       this.CurrentCell.ParentDataControl != null &&
                       this.CurrentCell.ParentDataControl.IsInEditMode;
            }
        }

        #endregion Editing

        #region IDataControl members

        bool IDataControl.CanUserSelect
        {
            get
            {
                return this.CanUserSelect;
            }
        }

        #endregion IDataControl members

        #region ChildTableDefinitionsConverter class

        internal class ChildTableDefinitionsConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The value being bound is ignored, and the result is always the converter
                // parameter. The parameter has to be a boolean, or the cast throws.
                var isChildTableDefinitionEnabled = (bool)parameter;
                return isChildTableDefinitionEnabled;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IValueConverter Members
        }

        #endregion ChildTableDefinitionsConverter class

        #region LayoutStrategyBase class

        private abstract class LayoutStrategyBase
        {
            private int bringIntoViewAttempts;

            public LayoutStrategyBase(GridViewDataControl owner)
            {
                this.Owner = owner;
            }

            protected GridViewDataControl Owner { get; private set; }

            protected IContainerGeneratorInternal ItemContainerGeneratorInternal
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.ItemContainerGeneratorInternal;
                }
            }

            protected IEnumerable<IGroup> Groups
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.Groups;
                }
            }

            protected bool EnableRowVirtualization
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.EnableRowVirtualization;
                }
            }

            protected Style GroupRowStyle
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.GroupRowStyle;
                }
            }

            protected StyleSelector GroupRowStyleSelector
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.GroupRowStyleSelector;
                }
            }

            protected ItemAttachedStorage ItemStorage
            {
                [DebuggerStepThrough]
                get { return this.Owner.ItemStorage; }
            }

            protected GridViewVirtualizingPanel VirtualizingPanel
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.VirtualizingPanel;
                }
            }

            protected bool IsGrouping
            {
                [DebuggerStepThrough]
                get { return this.Owner.IsGrouping; }
            }

            protected bool AutoExpandGroups
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.AutoExpandGroups;
                }
            }

            protected DataItemCollection Items
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.Items;
                }
            }

            public int BringIntoViewAttempts
            {
                get
                {
                    return this.bringIntoViewAttempts;
                }
                set
                {
                    if (this.bringIntoViewAttempts != value)
                    {
                        this.bringIntoViewAttempts = value;
                    }
                }
            }

            [DebuggerStepThrough]
            protected void RestoreItemValue(DependencyObject container, DependencyProperty property, object item)
            {
                this.Owner.RestoreItemValue(container, property, item);
            }

            public abstract void NotifyGroupsForModifiedItems(IEnumerable modifiedItems);

            public abstract void PrepareContainerForGroup(DependencyObject element, object item);
            public abstract void ClearContainerForGroup(DependencyObject element, object item);

            public abstract void ExpandGroup(IGroup group);

            public abstract void CollapseGroup(IGroup group);

            public abstract void ExpandAllGroups();

            public abstract void CollapseAllGroups();

            public abstract void StoreGroupExpandState(IGroup group, bool isExpanded);

            public abstract void OnShowGroupFootersChange();

            public abstract void UpdateScrollIndicator(bool isScrolling, int itemIndex);

            public abstract GridViewRow GetRowForItem(object item, bool forceGroupExpand);

            public abstract bool IsGroupExpanded(IGroup group);

            public abstract void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target);

            public abstract void ScrollRowIndexIntoView(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback);

            public abstract void ScrollRowIntoView(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback);

            public abstract RadRowItem FindContainerForDataItem(object item);
        }

        #endregion LayoutStrategyBase class

        #region FlatLayoutStrategy class

        private class FlatLayoutStrategy : LayoutStrategyBase
        {
            public FlatLayoutStrategy(GridViewDataControl owner)
                : base(owner)
            {
            }

            public override void NotifyGroupsForModifiedItems(IEnumerable modifiedItems)
            {
                throw new NotImplementedException();
            }

            public override void PrepareContainerForGroup(DependencyObject element, object item)
            {
                throw new NotImplementedException();
            }

            public override void ClearContainerForGroup(DependencyObject element, object item)
            {
                throw new NotImplementedException();
            }

            private FlatContainerGenerator FlatContainerGenerator
            {
                get
                {
                    return this.ItemContainerGeneratorInternal as FlatContainerGenerator;
                }
            }

            private void ToggleGroupsExpandState(IEnumerable<IGroup> groups, bool expand)
            {
                foreach (var group in groups)
                {
                    bool? isExpandedNullable = GetGroupExpandStateFromItemStorage(group);

                    // A group with no stored state is always written, even if its default would
                    // already match. This way every group it touches ends up with an explicit
                    // entry, and the panel is told about each change.
                    if (!isExpandedNullable.HasValue || isExpandedNullable.Value != expand)
                    {
                        this.StoreGroupExpandState(group, expand);
                        this.VirtualizingPanel.OnGroupExpandStateChanged(group, expand);
                    }
                }
            }

            public override void ExpandGroup(IGroup group)
            {
                // Every ancestor is expanded along with the group itself. If a parent stayed
                // collapsed, the group's header would have no row in the flat list.
                this.ToggleGroupsExpandState(group.ParentsAndSelf(), true);

                var qcvgGroup = group as QueryableCollectionViewGroup;
                var rebuilResult = true;
                if (qcvgGroup != null && this.VirtualizingPanel.IndexStorage != null)
                {
                    // The flat list finds a header by comparing it with a fresh GroupRowItem built
                    // for the same group, so this IndexOf depends on GroupRowItem's equality
                    // rather than on object identity.
                    int groupToExpandIndex =
                        this.FlatContainerGenerator.Rows.IndexOf(new GroupRowItem(qcvgGroup, GroupRowType.GroupHeader));
                    if (groupToExpandIndex > -1)
                    {
                        // The row count is calculated after the expand state is stored, so it
                        // counts the rows the group now shows, including its header.
                        int rowCount = qcvgGroup.GetRowCount(this.IsGroupExpanded, this.Owner.ShowGroupFooters,
                            this.FlatContainerGenerator.Rows.GroupToRowCountCache);

                        // The header row already exists in the index storage, so only rowCount - 1
                        // new entries are inserted after it, each at the owner's RowHeight. If the
                        // header cannot be found, or this is not a QueryableCollectionViewGroup,
                        // the whole storage is rebuilt instead.
                        this.VirtualizingPanel.IndexStorage.InsertRange(groupToExpandIndex, this.Owner.RowHeight, rowCount - 1);

                        rebuilResult = false;
                    }
                }

                if (rebuilResult)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }

                this.VirtualizingPanel.InvalidateMeasure();
            }

            public override void CollapseGroup(IGroup group)
            {
                // Only the group itself is collapsed. Its parents keep their state, and its
                // subgroups keep their stored state for the next time it is expanded.
                this.ToggleGroupsExpandState(new[] { group }, false);

                var qcvgGroup = group as QueryableCollectionViewGroup;
                var rebuilResult = true;
                if (qcvgGroup != null)
                {
                    int groupToExpandIndex =
                        this.FlatContainerGenerator.Rows.IndexOf(new GroupRowItem(qcvgGroup, GroupRowType.GroupHeader));
                    if (groupToExpandIndex > -1)
                    {
                        // The count is taken after the collapse is stored, and the same rowCount -
                        // 1 is removed from after the header. This mirrors ExpandGroup, so the two
                        // calls must count rows the same way.
                        int rowCount = qcvgGroup.GetRowCount(this.IsGroupExpanded, this.Owner.ShowGroupFooters,
                            this.FlatContainerGenerator.Rows.GroupToRowCountCache);

                        if (this.VirtualizingPanel.IndexStorage != null)
                        {
                            this.VirtualizingPanel.IndexStorage.RemoveRange(groupToExpandIndex, rowCount - 1);
                        }

                        rebuilResult = false;
                    }
                }

                if (rebuilResult)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }

                this.VirtualizingPanel.InvalidateMeasure();
            }

            public override void ExpandAllGroups()
            {
                if (this.Groups != null)
                {
                    this.ToggleGroupsExpandState(this.Groups.SelectRecursive(g => g.Subgroups), true);

                    if (this.VirtualizingPanel != null)
                    {
                        this.VirtualizingPanel.InvalidateIndexStorage();
                        this.VirtualizingPanel.InvalidateMeasure();
                    }
                }
            }

            public override void CollapseAllGroups()
            {
                if (this.Groups != null)
                {
                    this.ToggleGroupsExpandState(this.Groups.SelectRecursive(g => g.Subgroups), false);

                    if (this.VirtualizingPanel != null)
                    {
                        this.VirtualizingPanel.InvalidateIndexStorage();
                        this.VirtualizingPanel.InvalidateMeasure();
                    }
                }
            }

            public override void StoreGroupExpandState(IGroup group, bool isExpanded)
            {
                // Expand state is keyed by the group's hash code. Two groups with equal hash codes
                // share one state, and a group whose hash code changes loses its stored state.
                int hashCode = group.GetHashCode();
                this.ItemStorage.SetValue(hashCode, GroupHeaderRow.IsExpandedProperty, isExpanded);
            }

            public override void OnShowGroupFootersChange()
            {
                this.Owner.RecreateItemContainerGenerator();
            }

            public override void UpdateScrollIndicator(bool isScrolling, int itemIndex)
            {
                this.Owner.IsScrolling = isScrolling;

                if (this.Owner.ScrollIndicator != null && this.Items != null)
                {
                    if (!this.Items.IsGrouped)
                    {
                        // here we get the index relative to the GridView and not to the Items collection since the index might be below 0 when there is top row in ltacy pining mode 
                        itemIndex++;
                        if (itemIndex >= 0 && itemIndex < this.Items.Count)
                        {
                            // A VirtualQueryableCollectionView is read by enumeration instead of
                            // the indexer. When it yields too few items, ElementAtOrDefault gives
                            // null, and that null is passed on to the indicator.
                            object item = this.Owner.ItemsSource is VirtualQueryableCollectionView ?
                                this.Items.OfType<object>().ElementAtOrDefault(itemIndex) :
                                this.Items[itemIndex];

                            this.Owner.ScrollIndicator.UpdateDataItem(item);
                        }
                    }
                    else
                    {
                        var rows = ((FlatContainerGenerator)this.ItemContainerGeneratorInternal).Rows;
                        // Indexes outside the flat row count are ignored. The single row at this
                        // index is either a group header or footer, which shows its group, or a
                        // data row, which shows its item.
                        if (itemIndex < 0 || itemIndex > rows.CalculateRowCount() - 1)
                        {
                            return;
                        }

                        var items = rows.GetRowItemsAtRange(itemIndex, itemIndex);
                        GroupRowItem groupRowItem;
                        foreach (var item in items)
                        {
                            groupRowItem = item as GroupRowItem;
                            if (groupRowItem != null)
                            {
                                this.Owner.ScrollIndicator.UpdateGroupItem(groupRowItem.Group);
                            }
                            else
                            {
                                this.Owner.ScrollIndicator.UpdateDataItem(item);
                            }
                        }
                    }
                }
            }

            private bool? GetGroupExpandStateFromItemStorage(IGroup group)
            {
                int hashCode = group.GetHashCode();
                object isExpandedObject;
                if (this.ItemStorage.TryGetValue(hashCode, GroupHeaderRow.IsExpandedProperty, out isExpandedObject))
                {
                    return (bool)isExpandedObject;
                }
                return null;
            }

            /// <summary>
            /// A group with no stored state follows AutoExpandGroups, so changing that setting
            /// affects only groups that have not yet been toggled.
            /// </summary>
            public override bool IsGroupExpanded(IGroup group)
            {
                bool? isExpanded = GetGroupExpandStateFromItemStorage(group);

                if (isExpanded.HasValue)
                {
                    return isExpanded.Value;
                }
                else
                {
                    return this.AutoExpandGroups;
                }
            }

            public override GridViewRow GetRowForItem(object item, bool forceGroupExpand)
            {
                if (item == null)
                {
                    return null;
                }

                IContainerGenerator dataContainersOwner = this.Owner.ItemContainerGenerator;

                if (dataContainersOwner != null)
                {
                    return dataContainersOwner.ContainerFromItem(item) as GridViewRow;
                }

                return null;
            }

            public override void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
            {
                if (this.VirtualizingPanel != null)
                {
                    foreach (GroupHeaderRow groupHeaderRow in this.VirtualizingPanel.Children.OfType<GroupHeaderRow>())
                    {
                        groupHeaderRow.NotifyPropertyChanged(d, propertyName, e, target);
                    }

                    foreach (GridViewGroupFooterRow footerRow in this.VirtualizingPanel.Children.OfType<GridViewGroupFooterRow>())
                    {
                        footerRow.NotifyPropertyChanged(d, propertyName, e, target);
                    }
                }
            }

            public override void ScrollRowIndexIntoView(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                // This method retries itself through the dispatcher at Render priority until the
                // row is in view, with at most 100 attempts. The counter is shared by the strategy
                // instance, so overlapping scroll requests use up the same limit.
                if (!IsRowInViewport(index, this.VirtualizingPanel) && this.BringIntoViewAttempts < 100)
                {
                    this.BringIntoViewAttempts++;
                    this.VirtualizingPanel.BringIndexIntoView(index);

                    this.VirtualizingPanel.InvalidateArrange();

                    this.Owner.Dispatcher.BeginInvoke(
                        new Action(() => this.ScrollRowIndexIntoView(index, scrollFinishedCallback, scrollFailedCallback)), DispatcherPriority.Render);
                }
                else
                {
                    // When the row is in view, the finished callback gets the row's container.
                    // Otherwise the failed callback runs. Either one is queued at Render priority,
                    // so it always runs after the current layout pass.
                    Action callback = IsRowInViewport(index, this.VirtualizingPanel)
                        ? (scrollFinishedCallback == null ? (Action)null : () => scrollFinishedCallback((FrameworkElement)this.ItemContainerGeneratorInternal.ContainerFromIndex(index)))
                        : scrollFailedCallback == null ? (Action)null : () => scrollFailedCallback();

                    if (callback != null)
                    {
                        this.Owner.Dispatcher.BeginInvoke(callback, DispatcherPriority.Render);
                    }
                    // The counter is reset when the method stops, whether it succeeded or failed,
                    // so the next request gets the full 100 attempts again.
                    this.BringIntoViewAttempts = 0;
                }
            }

            private static bool IsRowInViewport(int index, GridViewVirtualizingPanel panel)
            {
                // An index past the end of the index storage, or a missing panel or storage,
                // counts as not in view. This makes ScrollRowIndexIntoView keep retrying until its
                // attempt limit is reached.
                if (panel == null || panel.IndexStorage == null || index >= panel.IndexStorage.Count)
                {
                    return false;
                }

                var rowTop = panel.IndexStorage.OffsetFromIndex(index);
                var rowHeight = panel.IndexStorage.ValueForIndex(index);
                // OffsetFromIndex is taken as the bottom edge of the row, so the row height is
                // subtracted to get its top. Example: offset 120 and height 20 give a top of 100.
                rowTop -= rowHeight;

                // A row at least as tall as the viewport can never fit inside it, so it counts as
                // in view only when the scroll offset sits exactly on its top edge. Without this
                // check the method would return false forever and scrolling would always run out
                // its attempts.
                if (rowHeight >= panel.ViewportHeight)
                {
                    return panel.VerticalOffset == rowTop;
                }

                var isInViewport = false;
                // The row is in view only when its top is at or below the offset and its bottom is
                // at or above it. Example: offset 100 and viewport 200 accept a top of 100 to 280
                // for a 20 high row.
                if (panel.VerticalOffset <= rowTop &&
                    panel.VerticalOffset + panel.ViewportHeight >= rowTop &&
                    panel.VerticalOffset + panel.ViewportHeight >= rowTop + rowHeight)
                {
                    isInViewport = true;
                }

                return isInViewport;
            }

            public override void ScrollRowIntoView(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                int index = -1;
                // When grouping is active, the item's innermost group and all its parents must be
                // expanded before the item has a row index. If the item belongs to no group, the
                // failed callback runs right away, with no dispatcher.
                if (this.Owner.GroupDescriptors != null && this.Owner.GroupDescriptors.Count > 0)
                {
                    QueryableCollectionViewGroup group = null;
                    if (this.Items != null && this.Items.CollectionView != null && this.Items.CollectionView.RootQCVGGroup != null)
                    {
                        group = ((QueryableCollectionViewGroup)this.Items.CollectionView.RootQCVGGroup).FindLastLevelGroupByItem(dataItem);
                    }

                    if (group == null)
                    {
                        if (scrollFailedCallback != null)
                        {
                            scrollFailedCallback();
                        }

                        return;
                    }

                    List<IGroup> groupsToExpand = null;
                    IEnumerable<IGroup> parentsAndSelf = group.ParentsAndSelf();
                    if (parentsAndSelf != null)
                    {
                        groupsToExpand = parentsAndSelf.ToList();
                    }

                    var expandIsNeeded = false;
                    foreach (var groupToExpand in groupsToExpand)
                    {
                        if (!this.IsGroupExpanded(groupToExpand))
                        {
                            expandIsNeeded = true;
                            break;
                        }
                    }

                    // After expanding, the whole lookup is rerun at Render priority. If no expand
                    // is needed, the index is searched within the chain of groups. When no index
                    // is found, the failed callback is queued rather than called directly.
                    if (expandIsNeeded)
                    {
                        this.ExpandGroup(group);

                        // This recursion must be done with a dispatcher since the row index might not yet be available.
                        this.Owner.Dispatcher.BeginInvoke(new Action(() => this.ScrollRowIntoView(dataItem, scrollFinishedCallback, scrollFailedCallback)), DispatcherPriority.Render);
                    }
                    else
                    {
                        if (this.FlatContainerGenerator != null)
                        {
                            index = this.FlatContainerGenerator.Rows.GetRowIndexFromItem(dataItem, groupsToExpand);
                        }
                    }
                }
                else
                {
                    // Without group descriptors the row index is simply the item's position in
                    // Items.
                    index = this.Items.IndexOf(dataItem);
                }

                if (index > -1)
                {
                    this.ScrollRowIndexIntoView(index, scrollFinishedCallback, scrollFailedCallback);
                }
                else if (scrollFailedCallback != null)
                {
                    this.Owner.Dispatcher.BeginInvoke(scrollFailedCallback, DispatcherPriority.Render);
                }
            }

            public override RadRowItem FindContainerForDataItem(object item)
            {
                if (item == null)
                {
                    return null;
                }

                return this.ItemContainerGeneratorInternal.ContainerFromItem(item) as RadRowItem;
            }
        }

        #endregion FlatLayoutStrategy class

        #region NestedLayoutStrategy class

        private partial class NestedLayoutStrategy : LayoutStrategyBase
        {
            public NestedLayoutStrategy(GridViewDataControl owner)
                : base(owner)
            {
            }

            public override void NotifyGroupsForModifiedItems(IEnumerable modifiedItems)
            {
                // The generator is refreshed first. After that, each changed item's innermost
                // group row gets its group's Items again as its ItemsSource, so it shows the
                // current contents.
                this.ItemContainerGeneratorInternal.Refresh();

                foreach (var item in modifiedItems)
                {
                    IGroup group = this.Groups.FindGroupByItem(item);

                    if (group != null)
                    {
                        var groupAndParents = group.ParentsAndSelf();
                        var groupRow = this.GetGroupRows(groupAndParents).LastOrDefault() as GridViewGroupRow;

                        if (groupRow != null)
                        {
                            groupRow.ItemsSource = group.Items;
                        }
                    }
                }
            }

            public override void PrepareContainerForGroup(DependencyObject element, object item)
            {
                var groupRow = element as GridViewGroupRow;

                if (groupRow != null)
                {
                    GridViewVirtualizingPanel.SetIsVirtualizing(groupRow, this.EnableRowVirtualization);

                    groupRow.ParentDataControl = this.Owner;

                    // GroupRowStyle takes precedence over the selector, and the selector is
                    // consulted only when no style is set.
                    if (this.GroupRowStyle != null)
                    {
                        groupRow.Style = this.GroupRowStyle;
                    }
                    else if (this.GroupRowStyleSelector != null)
                    {
                        groupRow.Style = this.GroupRowStyleSelector.SelectStyle(groupRow.DataContext, groupRow);
                    }

                    groupRow.PrepareItemContainer();
                    // Group rows are recycled, so the stored expand state is restored each time a
                    // row is prepared. It is looked up by GroupUniqueKey, which must match the
                    // hash code StoreGroupExpandState uses, or the state is lost.
                    this.RestoreGroupPropeprties(groupRow);
                }
            }

            private void RestoreGroupPropeprties(GridViewGroupRow groupRow)
            {
                int hashCode = groupRow.GroupUniqueKey;
                this.RestoreItemValue(groupRow, GridViewGroupRow.IsExpandedProperty, hashCode);
            }

            public override void ClearContainerForGroup(DependencyObject element, object item)
            {
                var groupRow = element as GridViewGroupRow;
                var itemAsGroup = item as IGroup;
                if (groupRow != null && itemAsGroup != null)
                {
                    groupRow.ClearValue(DataControl.ItemsSourceProperty);
                }
            }

            public override void ExpandGroup(IGroup group)
            {
                if (group == null)
                {
                    throw new ArgumentNullException("group");
                }

                // The state is stored for the whole chain first. The rows can only be found from
                // the outside in, because each group row's own generator holds its child rows.
                IEnumerable<IGroup> groups = group.ParentsAndSelf();
                foreach (var g in groups)
                {
                    this.StoreGroupExpandState(g, true);
                }

                foreach (var groupRow in this.GetGroupRows(groups))
                {
                    groupRow.IsExpanded = true;
                }
            }

            public override void CollapseGroup(IGroup group)
            {
                if (group == null)
                {
                    throw new ArgumentNullException("group");
                }

                this.StoreGroupExpandState(group, false);

                // GetGroupRows walks from the outermost group inward, so its last result is the
                // row for this group, if that row has been created.
                IGroupRow groupRow = this.GetGroupRows(group.ParentsAndSelf()).LastOrDefault();
                if (groupRow != null)
                {
                    groupRow.IsExpanded = false;
                }
            }

            public override void ExpandAllGroups()
            {
                this.ToggleGroupsExpandStateRecursive(true);

                // Only expanding rebuilds the index storage. Collapsing leaves it as it is.
                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }
            }

            public override void CollapseAllGroups()
            {
                this.ToggleGroupsExpandStateRecursive(false);
            }

            public override void StoreGroupExpandState(IGroup group, bool isExpanded)
            {
                int hashCode = group.GetHashCode();
                this.ItemStorage.SetValue(hashCode, GridViewGroupRow.IsExpandedProperty, isExpanded);
            }

            public override void OnShowGroupFootersChange()
            {
                this.Owner.OnPropertyChanged("ShowGroupFooters");
            }

            public override void UpdateScrollIndicator(bool isScrolling, int itemIndex)
            {
                this.Owner.IsScrolling = isScrolling;

                if (this.Owner.ScrollIndicator != null && this.Items != null)
                {
                    if (!this.Items.IsGrouped)
                    {
                        // here we get the index relative to the GridView and not to the Items collection since the index might be below 0 when there is top row in ltacy pining mode 
                        itemIndex++;
                        if (itemIndex >= 0 && itemIndex < this.Items.Count)
                        {
                            object item = this.Owner.ItemsSource is VirtualQueryableCollectionView ?
                                this.Items.OfType<object>().ElementAtOrDefault(itemIndex) :
                                this.Items[itemIndex];

                            this.Owner.ScrollIndicator.UpdateDataItem(item);
                        }
                    }
                    else
                    {
                        // In the nested layout, a grouped index refers to a top-level group, not
                        // to a flat row.
                        if (this.Items.Groups != null && (itemIndex >= 0 && itemIndex < this.Items.Groups.Count))
                        {
                            this.Owner.ScrollIndicator.UpdateGroupItem(this.Items.Groups[itemIndex] as IGroup);
                        }
                    }
                }
            }

            private void ToggleGroupsExpandStateRecursive(bool isExpanded)
            {
                foreach (IGroup group in this.Groups.SelectRecursive(g => g.Subgroups))
                {
                    this.StoreGroupExpandState(group, isExpanded);
                }

                foreach (GridViewGroupRow groupRow in GetGroupRowsRecursive(this.Groups, this.ItemContainerGeneratorInternal))
                {
                    groupRow.IsExpanded = isExpanded;
                }
            }

            /// <summary>
            /// Stops going deeper at the first group whose row is missing. The rows of later groups
            /// are not searched in the wrong generator, because the generator is not advanced past
            /// that point.
            /// </summary>
            private IEnumerable<IGroupRow> GetGroupRows(IEnumerable<IGroup> groups)
            {
                IContainerGenerator generator = this.ItemContainerGeneratorInternal;
                foreach (var group in groups)
                {
                    if (generator != null)
                    {
                        var groupRow = generator.ContainerFromItem(group) as GridViewGroupRow;
                        if (groupRow != null)
                        {
                            yield return groupRow;
                            generator = groupRow.ItemContainerGenerator;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns only rows that have been created, going depth first through each row's own
            /// generator. Groups without a row are skipped along with all their subgroups.
            /// </summary>
            private static IEnumerable<GridViewGroupRow> GetGroupRowsRecursive(IEnumerable<IGroup> groups, IContainerGenerator generator)
            {
                foreach (var group in groups)
                {
                    var groupRow = generator.ContainerFromItem(group) as GridViewGroupRow;
                    if (groupRow != null)
                    {
                        yield return groupRow;

                        if (groupRow.ItemContainerGenerator != null)
                        {
                            foreach (GridViewGroupRow subGroupRow in GetGroupRowsRecursive(group.Subgroups, groupRow.ItemContainerGenerator))
                            {
                                yield return subGroupRow;
                            }
                        }
                    }
                }
            }

            public override GridViewRow GetRowForItem(object item, bool forceGroupExpand)
            {
                IContainerGenerator dataContainersOwner = this.ItemContainerGeneratorInternal;

                // Goes down through the group rows to the generator that holds the item's row. If
                // a group row in the chain is missing, the search stops there and looks for the
                // item in the deepest generator it reached, which may not find it.
                if (this.IsGrouping && this.Items.CollectionView.IsGrouped)
                {
                    var qcvg = ((QueryableCollectionViewGroup)this.Items.CollectionView.RootQCVGGroup).FindLastLevelGroupByItem(item);
                    if (qcvg != null)
                    {
                        List<IGroup> groups = qcvg.ParentsAndSelf().ToList();

                        if (forceGroupExpand)
                        {
                            // Expanding changes only the stored state and the existing rows. Rows
                            // created later pick up that state when they are prepared.
                            this.ExpandGroup(groups.Last());
                        }

                        foreach (IGroup group in groups)
                        {
                            if (dataContainersOwner != null)
                            {
                                var groupRow = dataContainersOwner.ContainerFromItem(group) as GridViewGroupRow;
                                if (groupRow == null)
                                {
                                    break;
                                }

                                dataContainersOwner = groupRow.ItemContainerGenerator;
                            }
                        }
                    }
                }

                if (dataContainersOwner != null)
                {
                    return dataContainersOwner.ContainerFromItem(item) as GridViewRow;
                }

                return null;
            }

            public override bool IsGroupExpanded(IGroup group)
            {
                // Stored state is only used while grouping is active. Otherwise every group
                // reports AutoExpandGroups.
                if (this.IsGrouping)
                {
                    var hashCode = group.GetHashCode();
                    object isExpandedObject;
                    if (this.ItemStorage.TryGetValue(hashCode, GridViewGroupRow.IsExpandedProperty, out isExpandedObject))
                    {
                        return (bool)isExpandedObject;
                    }
                }

                return this.AutoExpandGroups;
            }

            public override void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
            {
                if (this.VirtualizingPanel != null)
                {
                    foreach (GridViewGroupRow groupRow in this.VirtualizingPanel.Children.OfType<GridViewGroupRow>())
                    {
                        groupRow.NotifyPropertyChanged(d, propertyName, e, target);
                    }
                }
            }

            public override RadRowItem FindContainerForDataItem(object item)
            {
                if (item == null)
                {
                    return null;
                }

                if (this.IsGrouping)
                {
                    return GetContainerFromItemRecursive(this.Owner, item);
                }
                else
                {
                    return this.ItemContainerGeneratorInternal.ContainerFromItem(item) as RadRowItem;
                }
            }
        }

        #endregion NestedLayoutStrategy class
    }
}
