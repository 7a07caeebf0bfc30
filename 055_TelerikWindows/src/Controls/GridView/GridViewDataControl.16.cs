using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Data;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.CellNavigation;
using Telerik.Windows.Controls.ConditionalFormatting;
using Telerik.Windows.Controls.Decorators;
using Telerik.Windows.Controls.GridView.CellNavigation;
using Telerik.Windows.Controls.GridView.ConditionalFormatting;
using Telerik.Windows.Controls.GridView.ExportHelpers;
using Telerik.Windows.Controls.GridView.Helpers;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the base class for all grids.
    /// Extends <see cref="Telerik.Windows.Controls.BaseItemsControl" />.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        private partial class NestedLayoutStrategy : LayoutStrategyBase
        {
            /// <summary>
            /// Searches the realized containers of the items host depth first and returns the first
            /// GridViewRow whose Item equals the data item; group rows are searched recursively
            /// before the row test. Returns null when nothing realized matches.
            /// </summary>
            private static RadRowItem GetContainerFromItemRecursive(BaseItemsControl itemsControl, object dataItem)
            {
                RadRowItem overlayContainer = null;

                if (itemsControl != null && itemsControl.ItemsHost != null)
                {
                    foreach (var child in itemsControl.ItemsHost.Children)
                    {
                        GridViewGroupRow groupRow = child as GridViewGroupRow;
                        if (groupRow != null)
                        {
                            overlayContainer = GetContainerFromItemRecursive(groupRow, dataItem);
                        }

                        GridViewRow row = child as GridViewRow;
                        if (row != null && object.Equals(row.Item, dataItem))
                        {
                            overlayContainer = child as RadRowItem;
                        }

                        // A match found inside a nested group row ends the loop here, so the first
                        // match in visual order wins.
                        if (overlayContainer != null)
                        {
                            return overlayContainer;
                        }
                    }
                }

                return overlayContainer;
            }

            /// <summary>
            /// Scrolling by index runs as a chain of asynchronous steps, one per grouping level;
            /// each step waits for the panel's ElementBroughtIntoView before descending.
            /// </summary>
            public override void ScrollRowIndexIntoView(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                // The queue holds one index per level, outermost group first; without grouping it
                // holds only the flat index.
                Queue<int> indexesQueue = this.GenerateIndexesQueue(index);

                this.ScrollIndexIntoViewRecursive(this.Owner, index, indexesQueue, scrollFinishedCallback, scrollFailedCallback);
            }

            /// <summary>
            /// Scrolling by item works like scrolling by index, but each level is located by
            /// IndexOf on the generator's items instead of a precomputed index.
            /// </summary>
            public override void ScrollRowIntoView(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                Stack<object> itemStack = this.GenerateScrollingStack(dataItem);

                this.ScrollIntoViewRecursive(this.Owner, dataItem, itemStack, scrollFinishedCallback, scrollFailedCallback);
            }

            /// <summary>
            /// Turns a flat index into per-level positions. For example, with top groups of 3 and 5
            /// items and index 4, the first level gets group 1 and the index becomes 1 inside that
            /// group. Each level subtracts the counts of the groups it skips, so the last enqueued
            /// value is local to the innermost group.
            /// </summary>
            private Queue<int> GenerateIndexesQueue(int index)
            {
                Queue<int> indexesQueue = new Queue<int>();

                if (this.IsGrouping)
                {
                    // in this case the items host is the GroupsContainer which is not VirtualizingStackPanel
                    // so we have to handle the scrolling ourselves

                    if (this.Items != null && this.Items.CollectionView != null)
                    {
                        QueryableCollectionViewGroupRoot root = this.Items.CollectionView.RootQCVGGroup;
                        if (root != null)
                        {
                            QueryableCollectionViewGroup parentGroup = root;
                            int groupIndex = 0;

                            while (parentGroup != null)
                            {
                                if (parentGroup.HasSubgroups)
                                {
                                    int count = 0;
                                    // Stops at the first subgroup whose running total would pass
                                    // the index; groupIndex then points at the subgroup that holds
                                    // it.
                                    foreach (QueryableCollectionViewGroup subGroup in parentGroup.Items)
                                    {
                                        if (count + subGroup.ItemCount > index)
                                        {
                                            break;
                                        }

                                        count += subGroup.ItemCount;
                                        groupIndex++;
                                    }

                                    // Rebases the index so that it counts from the start of the
                                    // chosen subgroup.
                                    index -= count;

                                    indexesQueue.Enqueue(groupIndex);
                                }
                                else
                                {
                                    indexesQueue.Enqueue(index);
                                }

                                // At a leaf group, Items holds data items, so the cast yields null
                                // and ends the walk. Items[groupIndex] assumes the index lies
                                // inside the group; an index past the last item is not checked
                                // here.
                                parentGroup = parentGroup.Items[groupIndex] as QueryableCollectionViewGroup;
                                groupIndex = 0;
                            }
                        }
                    }
                }
                else
                {
                    indexesQueue.Enqueue(index);
                }

                return indexesQueue;
            }

            /// <summary>
            /// An empty queue means the target element has been reached. Otherwise one index is
            /// dequeued, the panel is asked to bring it into view, and the handler resumes on the
            /// element that was realized.
            /// </summary>
            private void ScrollIndexIntoViewRecursive(FrameworkElement element, int originalIndex, Queue<int> indexesQueue, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                if (indexesQueue.Count == 0)
                {
                    // Up to 100 restarts from the original index are made while the element is
                    // still outside the viewport, since realization and layout may settle over
                    // several passes. The counter is shared state on the strategy and is reset
                    // once an outcome is reported.
                    if (this.VirtualizingPanel != null && !this.VirtualizingPanel.IsInViewport(element) && this.BringIntoViewAttempts < 100)
                    {
                        this.BringIntoViewAttempts++;
                        this.ScrollRowIndexIntoView(originalIndex, scrollFinishedCallback, scrollFailedCallback);
                        return;
                    }

                    Action action = null;
                    if (this.VirtualizingPanel != null && this.VirtualizingPanel.IsInViewport(element))
                    {
                        // Callbacks are posted at Render priority so that they run after the
                        // pending layout, not inside the current call.
                        action = scrollFinishedCallback == null ? null : new Action(() => scrollFinishedCallback(element));
                    }
                    else
                    {
                        action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());
                    }

                    // This runs on both success and failure, so a group row marked during the
                    // scroll never stays marked.
                    this.UnMarkScrolledGroupRows(element);

                    if (action != null)
                    {
                        this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render, new object[0]);
                    }

                    this.BringIntoViewAttempts = 0;
                    return;
                }

                BaseItemsControl itemsControl = element as BaseItemsControl;
                if (itemsControl != null)
                {
                    var panel = itemsControl.ItemsHost as GridViewVirtualizingPanel;
                    if (panel != null)
                    {
                        var generator = panel.ItemContainerGenerator as GridViewItemContainerGenerator;
                        if (generator != null)
                        {
                            int index = indexesQueue.Dequeue();
                            // The bound check uses the top-level Items.Count even for indexes
                            // inside a nested group. An out-of-range index reports failure without
                            // touching the panel.
                            if (index < 0 || index >= this.Items.Count)
                            {
                                Action action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());

                                if (action != null)
                                {
                                    this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                }

                                return;
                            }

                            EventHandler<BroughtIntoViewEventArgs> broughtIntoViewEventHandler = null;
                            // A single-use handler that removes itself first, so a later scroll's
                            // events cannot re-enter this chain.
                            broughtIntoViewEventHandler = new EventHandler<BroughtIntoViewEventArgs>((s, e) =>
                            {
                                panel.ElementBroughtIntoView -= broughtIntoViewEventHandler;

                                GridViewGroupRow groupRow = e.Element as GridViewGroupRow;
                                if (groupRow != null)
                                {
                                    // Expanding the group row is needed so that its child panel
                                    // realizes rows for the next level.
                                    groupRow.IsExpanded = true;
                                }

                                // The next level is posted at Render priority after
                                // InvalidateArrange, so the expanded group has been laid out
                                // before its panel is searched.
                                Action action = () => this.ScrollIndexIntoViewRecursive(e.Element, index, indexesQueue, scrollFinishedCallback, scrollFailedCallback);

                                this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                panel.InvalidateArrange();
                            });

                            // The handler is subscribed before BringIndexIntoView in case the
                            // event fires synchronously during that call.
                            panel.ElementBroughtIntoView += broughtIntoViewEventHandler;
                            panel.BringIndexIntoView(index);
                            panel.InvalidateArrange();
                        }
                    }
                }
            }

            /// <summary>
            /// The group row gets marked when it was scrolled in viewport
            /// so next time its rows get virtualized we must unmark it
            /// otherwise its rows will not be shown if they are again scrolled into the viewport.
            /// </summary>
            private void UnMarkScrolledGroupRows(FrameworkElement element)
            {
                GridViewRow row = element as GridViewRow;

                if (row != null && this.IsGrouping)
                {
                    // Walks every enclosing group row outward, not only the nearest one, because a
                    // nested row can be marked at each level.
                    for (GridViewGroupRow parentGroupRow = row.ParentOfType<GridViewGroupRow>(); parentGroupRow != null; parentGroupRow = parentGroupRow.ParentOfType<GridViewGroupRow>())
                    {
                        MarkDecorator.SetMarked(parentGroupRow, false);
                    }
                }
            }

            /// <summary>
            /// This mirrors ScrollIndexIntoViewRecursive. Here the stack pops the outermost group
            /// first and the data item last.
            /// </summary>
            private void ScrollIntoViewRecursive(FrameworkElement element, object item, Stack<object> itemStack, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                if (itemStack.Count == 0)
                {
                    if (this.VirtualizingPanel != null && !this.VirtualizingPanel.IsInViewport(element) && this.BringIntoViewAttempts < 100)
                    {
                        this.BringIntoViewAttempts++;
                        this.ScrollRowIntoView(item, scrollFinishedCallback, scrollFailedCallback);
                        return;
                    }

                    Action action = null;
                    if (this.VirtualizingPanel != null && this.VirtualizingPanel.IsInViewport(element))
                    {
                        action = scrollFinishedCallback == null ? null : new Action(() => scrollFinishedCallback(element));
                    }
                    else
                    {
                        action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());
                    }

                    this.UnMarkScrolledGroupRows(element);

                    if (action != null)
                    {
                        this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                    }

                    this.BringIntoViewAttempts = 0;
                    return;
                }

                BaseItemsControl itemsControl = element as BaseItemsControl;
                if (itemsControl != null)
                {
                    var panel = itemsControl.ItemsHost as GridViewVirtualizingPanel;
                    if (panel != null)
                    {
                        var generator = panel.ItemContainerGenerator as GridViewItemContainerGenerator;
                        if (generator != null)
                        {
                            object dataItem = itemStack.Pop();
                            // IndexOf is taken from this level's generator items, so a group or
                            // item missing at this level fails the whole scroll.
                            int index = generator.Items.IndexOf(dataItem);
                            if (index < 0)
                            {
                                Action action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());

                                if (action != null)
                                {
                                    this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                }

                                return;
                            }

                            EventHandler<BroughtIntoViewEventArgs> broughtIntoViewEventHandler = null;
                            broughtIntoViewEventHandler = new EventHandler<BroughtIntoViewEventArgs>((s, e) =>
                            {
                                panel.ElementBroughtIntoView -= broughtIntoViewEventHandler;

                                GridViewGroupRow groupRow = e.Element as GridViewGroupRow;
                                if (groupRow != null)
                                {
                                    groupRow.IsExpanded = true;
                                }

                                Action action = () => this.ScrollIntoViewRecursive(e.Element, dataItem, itemStack, scrollFinishedCallback, scrollFailedCallback);

                                this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                panel.InvalidateArrange();
                            });

                            panel.ElementBroughtIntoView += broughtIntoViewEventHandler;
                            panel.BringIndexIntoView(index);
                            panel.InvalidateArrange();
                        }
                    }
                }
            }

            /// <summary>
            /// The result has the outermost group on top and the data item at the bottom, so
            /// popping walks from the root down to the row.
            /// </summary>
            private Stack<object> GenerateScrollingStack(object dataItem)
            {
                Stack<object> itemStack = new Stack<object>();
                Stack<object> groupStack = new Stack<object>();

                if (this.IsGrouping)
                {
                    bool checkForGroup = false;
                    // in this case the items host is the GroupsContainer which is not VirtualizingStackPanel
                    // so we have to handle the scrolling ourselves
                    if (this.Items != null && this.Items.CollectionView != null)
                    {
                        QueryableCollectionViewGroupRoot root = this.Items.CollectionView.RootQCVGGroup;

                        if (root != null)
                        {
                            QueryableCollectionViewGroup qcvGroup = root;

                            foreach (GroupInfo groupInfo in root.GroupInfos)
                            {
                                // Each GroupInfo level applies its key function to the data item
                                // and looks for a matching child group under the group matched one
                                // level up. When a level has no match, the walk stays on the
                                // current group and that level is skipped.
                                object key = groupInfo.GroupKeyFunction(dataItem);
                                var groups = from g in qcvGroup.Items.OfType<QueryableCollectionViewGroup>()
                                             where object.Equals(g.Key, key)
                                             select g;

                                if (groups.Count() > 0)
                                {
                                    qcvGroup = groups.First();
                                    groupStack.Push(qcvGroup);
                                }
                            }

                            itemStack.Push(dataItem);

                            // Enumerating a Stack goes from the top down (innermost first), so
                            // pushing in that order leaves the outermost group on top of
                            // itemStack.
                            foreach (var stackItem in groupStack)
                            {
                                itemStack.Push(stackItem);
                            }
                        }
                        else
                        {
                            checkForGroup = true;
                        }
                    }
                    else
                    {
                        checkForGroup = true;
                    }

                    // This is the fallback when no root group is available: the parent chain comes
                    // from Groups.FindGroupByItem. If no group is found, only the item itself is
                    // scrolled.
                    if (checkForGroup)
                    {
                        itemStack.Push(dataItem);
                        if (this.IsGrouping)
                        {
                            var group = this.Groups.FindGroupByItem(dataItem);
                            if (group != null)
                            {
                                // Reversed so that the outermost parent is pushed last and is
                                // popped first.
                                var parentGroups = group.ParentsAndSelf().Reverse();
                                foreach (var stackItem in parentGroups)
                                {
                                    itemStack.Push(stackItem);
                                }
                            }
                        }
                    }
                }
                else
                {
                    itemStack.Push(dataItem);
                }

                return itemStack;
            }
        }
    }
}
