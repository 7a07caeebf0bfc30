using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Timeline;
using Telerik.Windows.Data;


namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a radtimeline visual candy visualization with grouped items.
    /// </summary>
    public partial class RadTimeline
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Telerik.Windows.Controls.RadTimeline.GroupPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupPathProperty =
            DependencyPropertyExtensions.Register(
            "GroupPath",
            typeof(string),
            typeof(RadTimeline),
            new PropertyMetadata(OnGroupPathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Telerik.Windows.Controls.RadTimeline.GroupExpandMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupExpandModeProperty =
            DependencyPropertyExtensions.Register(
            "GroupExpandMode",
            typeof(GroupExpandMode),
            typeof(RadTimeline),
            new PropertyMetadata(GroupExpandMode.None));
            
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the group path property
        /// </summary>
        [Description("Gets or sets the group path property")]
        [Category("Common Properties")]
        public string GroupPath
        {
            get
            {
                return (string)this.GetValue(GroupPathProperty);
            }
            set
            {
                this.SetValue(GroupPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets group expand mode
        /// </summary>
        public GroupExpandMode GroupExpandMode
        {
            get
            {
                return (GroupExpandMode)this.GetValue(GroupExpandModeProperty);
            }
            set
            {
                this.SetValue(GroupExpandModeProperty, value);
            }
        }
        
        #endregion



        /// <summary>
        /// Grouping is turned on by any non-empty GroupPath; it is only honoured if every item then
        /// has a non-null key.
        /// </summary>
        private bool IsDataGrouped
        {
            get
            {
                return !string.IsNullOrEmpty(this.GroupPath);
            }
        }

        /// <summary>
        /// Expands all items
        /// </summary>
        public void ExpandAll()
        {
            GroupExpandMode groupExpandMode = this.GroupExpandMode;

            if (groupExpandMode == GroupExpandMode.None)
            {
                return;
            }

            TimelineItemContainer container = this.TimelineItemContainer;
            if (container != null)
            {
                // Single mode expands only the first group, as at most one group is meant to be
                // open.
                if (groupExpandMode == GroupExpandMode.Single)
                {
                    TimelineItemGroupControl group = this.GetFirstGroup();
                    if (group != null)
                    {
                        group.IsExpanded = true;
                    }
                }
                else
                {
                    container.ExpandAll();
                }
            }
        }

        /// <summary>
        /// Collapse all items
        /// </summary>
        public void CollapseAll()
        {
            GroupExpandMode groupExpandMode = this.GroupExpandMode;

            if (groupExpandMode == GroupExpandMode.None)
            {
                return;
            }

            TimelineItemContainer container = this.TimelineItemContainer;
            if (container != null)
            {
                if (groupExpandMode == GroupExpandMode.Single)
                {
                    var groups = this.GetChildren<TimelineItemGroupControl>();

                    // In single mode at most one group is expected to be open, so the loop stops
                    // at the first one it collapses.
                    foreach (TimelineItemGroupControl group in groups)
                    {
                        if (group.IsExpanded)
                        {
                            group.IsExpanded = false;
                            break;
                        }
                    }
                }
                else
                {
                    container.CollapseAll();
                }
            }
        }

        /// <summary>
        /// Gets group by its header
        /// </summary>
        /// <param name="groupHeader">Header used to search group.</param>
        /// <returns>Needed group or null if such doesn't exists.</returns>
        public TimelineItemGroupControl GetGroupByGroupHeader(object groupHeader)
        {
            IEnumerable<TimelineItemGroupControl> groups = this.GetChildren<TimelineItemGroupControl>();

            // Headers are compared by ToString because group keys are stored as strings; a null
            // groupHeader throws here.
            string groupHeaderStr = groupHeader.ToString();
            foreach (TimelineItemGroupControl group in groups)
            {
                if (group.Header.Equals(groupHeaderStr))
                {
                    return group;
                }
            }

            return null;
        }

        private static void OnGroupPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.GroupPath = timeBar.GroupPath;
                timeBar.GenerateGroups();
            }
        }

        /// <summary>
        /// Returns the control for the first headered group, or null when there are no groups or
        /// the control has not been generated.
        /// </summary>
        private TimelineItemGroupControl GetFirstGroup()
        {
            TimelineDataItemGroup startGroup = this.GroupedDataItems.FirstOrDefault();
            if (startGroup != null)
            {
                return this.GetGroupByGroupHeader(startGroup.GroupKey);
            }

            return null;
        }



        #region RadTimeline Selection

        /// <summary>
        /// Event raised when selection changes
        /// </summary>
        public event EventHandler<SelectionChangeEventArgs> SelectionChanged
        {
            add
            {
                lock (this)
                {
                    this.AddHandler(RadTimeline.SelectionChangedEvent, value);
                }
            }

            remove
            {
                lock (this)
                {
                    this.RemoveHandler(RadTimeline.SelectionChangedEvent, value);
                }
            }
        }

        /// <summary>
        /// Identifies the <see cref="Telerik.Windows.Controls.RadTimeline.SelectionChangedEvent"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangeEventArgs>), typeof(RadTimeline));

        /// <summary>
        /// Identifies the <see cref="Telerik.Windows.Controls.RadTimeline.IsSelectionEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectionEnabledProperty =
            DependencyPropertyExtensions.Register(
            "IsSelectionEnabled",
            typeof(bool),
            typeof(RadTimeline),
            new PropertyMetadata(false, OnIsSelectionEnabledChanged));

        /// <summary>
        /// Identifies the <see cref="Telerik.Windows.Controls.RadTimeline.SelectionMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyPropertyExtensions.Register(
            "SelectionMode",
            typeof(SelectionMode),
            typeof(RadTimeline),
            new PropertyMetadata(SelectionMode.Single, OnSelectionModeChanged));

        /// <summary>
        /// Identifies the <see cref="Telerik.Windows.Controls.RadTimeline.SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyPropertyExtensions.Register(
            "SelectedItem",
            typeof(object),
            typeof(RadTimeline),
            new PropertyMetadata(null, OnSelectedItemChanged, CoerceSelectedItem));

        private static readonly DependencyPropertyKey SelectedItemsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "SelectedItems",
            typeof(IList<object>),
            typeof(RadTimeline),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Telerik.Windows.Controls.RadTimeline.SelectedItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = SelectedItemsPropertyKey.DependencyProperty;

        private TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems;

        /// <summary>
        /// Gets or sets a value indicating whether selection is enabled.
        /// </summary>
        public bool IsSelectionEnabled
        {
            get
            {
                return (bool)this.GetValue(IsSelectionEnabledProperty);
            }
            set
            {
                this.SetValue(IsSelectionEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get
            {
                return (SelectionMode)this.GetValue(SelectionModeProperty);
            }
            set
            {
                this.SetValue(SelectionModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets selected item property
        /// </summary>
        [Description("Gets or sets selected item property")]
        [Category("Common Properties")]
        public object SelectedItem
        {
            get
            {
                return this.GetValue(SelectedItemProperty);
            }
            set
            {
                this.SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// Gets the selected items property
        /// </summary>
        [Description("Gets the selected items property")]
        [Category("Common Properties")]
        public IList SelectedItems
        {
            get
            {
                return this.GetValue(SelectedItemsProperty) as IList;
            }

            private set
            {
                this.SetValue(SelectedItemsPropertyKey, value);
            }
        }

        internal IList SelectedTimelineItems
        {
            get
            {
                return this.selectedTimelineItems;
            }
        }

        private static bool IsShortcutKeyDown
        {
            get
            {
                return KeyboardModifiers.IsShortcutKeyDown;
            }
        }

        private bool IsSelectionHandlingSuspended { get; set; }

        internal void ChangeSelection(TimelineItemControlBase container)
        {
            TimelineDataItem timelineDataItem = TimelineItemFromContainer(container);
            this.ChangeSelection(timelineDataItem);
        }

        internal void ChangeExtendedSelection(IEnumerable<TimelineItemControlBase> selectedContainers)
        {
            // Notifications are held back while clearing and adding, so SelectedItems is
            // synchronised once from a single change notification.
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;

            selectedTimelineItems.SuspendNotifications();

            // Without the shortcut key this is a new selection: everything except the given
            // containers is deselected first.
            if (!IsShortcutKeyDown)
            {
                this.ClearSelection(selectedContainers);
            }

            selectedTimelineItems.AddRangeDistinct(NewSelectedTimelineItems(selectedContainers));

            selectedTimelineItems.ResumeNotifications();
        }

        internal IList<object> ClearSelection()
        {
            return this.ClearSelection(this.selectedTimelineItems);
        }

        private static void OnIsSelectionEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTimeline timeBar = sender as RadTimeline;

            timeBar.IsSelectionEnabledChanged();
        }

        private static void OnSelectionModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTimeline timeBar = sender as RadTimeline;

            timeBar.SelectionModeChanged();
        }

        private static object CoerceSelectedItem(DependencyObject sender, object value)
        {
            RadTimeline timeBar = sender as RadTimeline;

            // With selection disabled, any value is coerced to null, so SelectedItem cannot hold
            // an item.
            if (!timeBar.IsSelectionEnabled)
            {
                return null;
            }

            // Values not found among the current timeline items are coerced to null, so
            // SelectedItem always refers to a shown item or null.
            TimelineDataItem timelineItem = timeBar.TimelineItemFromItem(value);

            // Ensure item is actuallu in the timeline
            return timelineItem != null ? value : null;
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTimeline timeBar = sender as RadTimeline;

            timeBar.SelectedItemChanged(e.NewValue);
        }

        /// <summary>
        /// Two linked lists are kept: SelectedItems holds source objects for callers,
        /// selectedTimelineItems holds wrappers; each list's change handler mirrors changes into
        /// the other.
        /// </summary>
        private void InitializeSelection()
        {
            var selectedItems = new TimelineSelectionChanger<object>();
            selectedItems.CollectionChanging += this.SelectedItemsChanging;
            selectedItems.CollectionChanged += this.SelectedItemsChanged;

            this.SelectedItems = selectedItems;

            this.selectedTimelineItems = new TimelineSelectionChanger<TimelineDataItem>();
            this.selectedTimelineItems.CollectionChanged += this.SelectedTimelineItemsChanged;
        }

        private void IsSelectionEnabledChanged()
        {
            if (!this.IsSelectionEnabled && this.SelectedItem != null)
            {
                this.ClearSelection();
            }
        }

        private void SelectionModeChanged()
        {
            // Moving to Single keeps only the current SelectedItem and deselects every other item.
            if (this.SelectionMode == SelectionMode.Single && this.SelectedItems.Count > 1)
            {
                // Account both Extended and Multiple modes upon change to Single mode
                this.ClearSelection(this.SelectedItem);
            }
        }

        private void SelectedItemChanged(object newItem)
        {
            // Set while this control itself writes SelectedItem, so its own update does not start
            // a second round of selection changes.
            if (this.IsSelectionHandlingSuspended)
            {
                return;
            }

            TimelineDataItem newTimelineItem = this.TimelineItemFromItem(newItem);
            this.SetSingleSelection(newTimelineItem);
        }

        private void SelectedItemsChanging(object sender, CollectionChangingEventArgs e)
        {
            if (this.IsSelectionHandlingSuspended)
            {
                return;
            }

            // Every change is cancelled while selection is disabled; adds are also cancelled for
            // duplicates or objects not in the timeline.
            if (!this.IsSelectionEnabled)
            {
                e.Cancel = true;
            }

            // Skip items that are already added or not belonging to the timeline
            if (e.Action == System.ComponentModel.CollectionChangeAction.Add)
            {
                if (this.SelectedItems.Contains(e.Item) || this.TimelineItemFromItem(e.Item) == null)
                {
                    e.Cancel = true;
                }
            }
        }

        private void SelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.IsSelectionHandlingSuspended)
            {
                return;
            }

            // In Single mode SelectedItems may only change through SelectedItem; a direct change
            // by a caller throws.
            if (this.SelectionMode == SelectionMode.Single)
            {
                throw new InvalidOperationException("Can only change SelectedItems collection in multiple selection modes. Use SelectedItem in single select modes.");
            }

            // Suspends handling so the mirrored changes to selectedTimelineItems do not come back
            // into this method.
            this.SuspendSelectionHandling();

            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            IList<object> newTimelineItems = new List<object>();
            IList<object> oldTimelineItems = new List<object>();

            selectedTimelineItems.SuspendNotifications();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    newTimelineItems = selectedTimelineItems.AddRangeDistinct(this.NewSelectedTimelineItems(e.NewItems));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    oldTimelineItems = selectedTimelineItems.RemoveRangeDistinct(this.OldSelectedTimelineItems(e.OldItems));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    TimelineDataItem newTimelineItem = this.NewSelectedTimelineItem(e.NewItems[0]);
                    TimelineDataItem oldTimelineItem = this.OldSelectedTimelineItem(e.OldItems[0]);

                    oldTimelineItems = new List<object> { oldTimelineItem };

                    // The new wrapper takes the old one's place at the same index, so the order of
                    // selection stays the same as in SelectedItems.
                    newTimelineItems = selectedTimelineItems.ReplaceDistinct(newTimelineItem, oldTimelineItem, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        // On reset the wrapper list is rebuilt from SelectedItems, and only the
                        // difference is reported, so items that stayed selected are not announced
                        // again.
                        IList<object> oldSelectedItems = this.ClearSelection();
                        IList<object> newSelectedItems = selectedTimelineItems.AddRangeDistinct(this.NewSelectedTimelineItems(this.SelectedItems));

                        oldTimelineItems = oldSelectedItems.Except(newSelectedItems).ToList();
                        newTimelineItems = newSelectedItems.Except(oldSelectedItems).ToList();
                    }
                    break;
                default:
                    throw new NotSupportedException("Operation is not supported.");
            }

            selectedTimelineItems.ResumeNotifications();

            // SelectedItem always follows the first entry of the selection.
            this.UpdateSelectedItem();

            List<object> newSelectedItems2 = newTimelineItems.Select(timelineItem => ItemFromTimelineItem(timelineItem as TimelineDataItem)).ToList();
            List<object> oldSelectedItems2 = oldTimelineItems.Select(timelineItem => ItemFromTimelineItem(timelineItem as TimelineDataItem)).ToList();

            this.RaiseSelectionEvent(newSelectedItems2, oldSelectedItems2);

            this.ResumeSelectionHandling();
        }

        private void SelectedTimelineItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.IsSelectionHandlingSuspended)
            {
                return;
            }

            this.SuspendSelectionHandling();

            TimelineSelectionChanger<object> selectedItems = this.SelectedItems as TimelineSelectionChanger<object>;

            // Handling stays suspended when SelectedItems is not the expected type, so later
            // selection changes are ignored.
            if (selectedItems == null)
            {
                return;
            }

            selectedItems.SuspendNotifications();

            IList<object> newSelectedItems = null;
            IList<object> oldSelectedItems = null;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    newSelectedItems = selectedItems.AddRangeDistinct(NewSelectedItems(e.NewItems));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    oldSelectedItems = selectedItems.RemoveRangeDistinct(OldSelectedItems(e.OldItems));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    object newItem = ItemFromTimelineItem(e.NewItems[0] as TimelineDataItem);
                    object oldItem = ItemFromTimelineItem(e.OldItems[0] as TimelineDataItem);

                    oldSelectedItems = new List<object> { oldItem };

                    newSelectedItems = selectedItems.ReplaceDistinct(newItem, oldItem, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        // On reset SelectedItems is emptied and refilled from the wrappers, and
                        // only the difference is reported.
                        IList<object> oldItems = selectedItems.RemoveRangeDistinct(OldSelectedItems((IList<object>)selectedItems));
                        IList<object> newItems = selectedItems.AddRangeDistinct(NewSelectedItems(this.selectedTimelineItems));

                        oldSelectedItems = oldItems.Except(newItems).ToList();
                        newSelectedItems = newItems.Except(oldItems).ToList();
                    }
                    break;
                default:
                    throw new NotSupportedException("Operation is not supported.");
            }

            selectedItems.ResumeNotifications();

            this.UpdateSelectedItem();
            this.RaiseSelectionEvent(newSelectedItems, oldSelectedItems);

            this.ResumeSelectionHandling();
        }

        private void SuspendSelectionHandling()
        {
            this.IsSelectionHandlingSuspended = true;
        }

        private void ResumeSelectionHandling()
        {
            this.IsSelectionHandlingSuspended = false;
        }

        private IList<object> ClearSelection(IList<TimelineDataItem> itemsToClear)
        {
            IList<object> oldItems = null;

            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;

            // Only resumes notifications it suspended itself, so a caller that already suspended
            // them still gets one notification when it resumes.
            bool isPrevSuspended = selectedTimelineItems.NotificationsSuspended;
            if (!isPrevSuspended)
            {
                selectedTimelineItems.SuspendNotifications();
            }

            oldItems = selectedTimelineItems.RemoveRangeDistinct(OldSelectedTimelineItems(itemsToClear));

            if (!isPrevSuspended)
            {
                selectedTimelineItems.ResumeNotifications();
            }

            return oldItems;
        }

        /// <summary>
        /// Deselects everything except the wrapper of itemToSkip; if that item is not in the
        /// timeline, everything is cleared.
        /// </summary>
        private void ClearSelection(object itemToSkip)
        {
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            TimelineDataItem timelineItemToSkip = this.TimelineItemFromItem(itemToSkip);
            selectedTimelineItems.SuspendNotifications();
            selectedTimelineItems.RemoveItems(OldSelectedTimelineItems(selectedTimelineItems, timelineItemToSkip));
            selectedTimelineItems.ResumeNotifications();
        }

        /// <summary>
        /// Runs without suspending, so callers suspend notifications around it and the removal and
        /// the following add are reported together.
        /// </summary>
        private void ClearSelection(TimelineDataItem timelineItemToSkip)
        {
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            selectedTimelineItems.RemoveItems(OldSelectedTimelineItems(selectedTimelineItems, timelineItemToSkip));
        }

        private void ClearSelection(IEnumerable<TimelineItemControlBase> containersToSkip)
        {
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            selectedTimelineItems.RemoveItems(this.OldSelectedTimelineItems(selectedTimelineItems, containersToSkip));
        }

        private void ChangeSelection(TimelineDataItem timelineDataItem)
        {
            if (this.SelectionMode == SelectionMode.Multiple)
            {
                this.SetMultipleSelection(timelineDataItem);
            }
            else if (this.SelectionMode == SelectionMode.Extended)
            {
                this.SetExtendedSelection(timelineDataItem);
            }
            else
            {
                this.SetSingleSelection(timelineDataItem);
            }
        }

        private void SetSingleSelection(TimelineDataItem timelineDataItem)
        {
            if (timelineDataItem != null)
            {
                // Marked before clearing; the clear then skips this item, so its IsSelected flag
                // stays true.
                timelineDataItem.IsSelected = true;
            }

            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            selectedTimelineItems.SuspendNotifications();

            if (timelineDataItem == null)
            {
                this.ClearSelection();
            }
            else
            {
                this.ClearSelection(timelineDataItem);
                selectedTimelineItems.AddDistinct(timelineDataItem);
            }

            selectedTimelineItems.ResumeNotifications();
        }

        private void SetMultipleSelection(TimelineDataItem timelineDataItem)
        {
            if (timelineDataItem != null)
            {
                // Multiple mode toggles the item, and the list follows the new IsSelected value.
                timelineDataItem.IsSelected = !timelineDataItem.IsSelected;
            }

            if (timelineDataItem != null)
            {
                TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;

                if (timelineDataItem.IsSelected)
                {
                    selectedTimelineItems.AddDistinct(timelineDataItem);
                }
                else
                {
                    selectedTimelineItems.Remove(timelineDataItem);
                }
            }
        }

        private void SetExtendedSelection(TimelineDataItem timelineDataItem)
        {
            if (IsShortcutKeyDown)
            {
                this.SetMultipleSelection(timelineDataItem);
            }
            else
            {
                this.SetSingleSelection(timelineDataItem);
            }
        }

        private void UpdateSelectedItem()
        {
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            object newSelectedItem = null;
            if (selectedTimelineItems.Count > 0)
            {
                newSelectedItem = ItemFromTimelineItem(selectedTimelineItems[0]);
            }

            // Setting SelectedItem here must not start a new single selection through
            // SelectedItemChanged, which would drop the rest of a multiple selection.
            this.SuspendSelectionHandling();

            if (this.SelectedItem != newSelectedItem)
            {
                this.SelectedItem = newSelectedItem;
            }

            this.ResumeSelectionHandling();
        }

        private void RaiseSelectionEvent(IList<object> addedItems, IList<object> removedItems)
        {
            // Handlers always receive lists, never null, even when only one side changed.
            var added = addedItems ?? new List<object>();
            var deselected = removedItems ?? new List<object>();

            var selectionArgs = new SelectionChangeEventArgs(added, deselected)
            {
                RoutedEvent = SelectionChangedEvent
            };
            

            this.RaiseEvent(selectionArgs);
        }

        private static object ItemFromTimelineItem(TimelineDataItem timelineDataItem)
        {
            object item = null;

            if (timelineDataItem != null)
            {
                item = timelineDataItem.DataItem;
            }

            return item;
        }

        private static TimelineDataItem TimelineItemFromContainer(TimelineItemControlBase container)
        {
            TimelineDataItem timelineItem = null;

            if (container != null && container.DataContext != null)
            {
                timelineItem = container.DataContext as TimelineDataItem;
            }

            return timelineItem;
        }

        private static IEnumerable<TimelineDataItem> NewSelectedTimelineItems(IEnumerable<TimelineItemControlBase> newContainers)
        {
            foreach (TimelineItemControlBase container in newContainers)
            {
                TimelineDataItem timelineDataItem = TimelineItemFromContainer(container);

                if (timelineDataItem != null)
                {
                    timelineDataItem.IsSelected = true;
                    yield return timelineDataItem;
                }
            }
        }

        private static IEnumerable<object> NewSelectedItems(IList newTimelineItems)
        {
            foreach (TimelineDataItem timelineDataItem in newTimelineItems)
            {
                object item = ItemFromTimelineItem(timelineDataItem);
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Walks backwards so the yielded items can be removed from the same list while it is being
        /// enumerated.
        /// </summary>
        private static IEnumerable<TimelineDataItem> OldSelectedTimelineItems(IList<TimelineDataItem> oldTimelineItems)
        {
            for (int i = oldTimelineItems.Count() - 1; i >= 0; --i)
            {
                TimelineDataItem timelineDataItem = oldTimelineItems[i];

                timelineDataItem.IsSelected = false;

                yield return timelineDataItem;
            }
        }

        private static IEnumerable<TimelineDataItem> OldSelectedTimelineItems(IList<TimelineDataItem> oldTimelineItems, TimelineDataItem timelineItemToSkip)
        {
            for (int i = oldTimelineItems.Count() - 1; i >= 0; --i)
            {
                TimelineDataItem timelineDataItem = oldTimelineItems[i];
                if (timelineItemToSkip != timelineDataItem)
                {
                    timelineDataItem.IsSelected = false;

                    yield return timelineDataItem;
                }
            }
        }

        private static IEnumerable<object> OldSelectedItems(IList oldTimelineItems)
        {
            foreach (TimelineDataItem timelineDataItem in oldTimelineItems)
            {
                object item = ItemFromTimelineItem(timelineDataItem);
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Reversed for the same reason: the caller removes these items from the list being walked.
        /// </summary>
        private static IEnumerable<object> OldSelectedItems(IList<object> oldItems)
        {
            for (int i = oldItems.Count() - 1; i >= 0; --i)
            {
                object item = oldItems[i];

                yield return item;
            }
        }

        /// <summary>
        /// Finds the generated control by searching the visual children; returns null before the
        /// template is applied or when the item has no control.
        /// </summary>
        private TimelineItemControlBase ContainerFromTimelineItem(TimelineDataItem timelineItem)
        {
            ItemsControl itemsControl = this.TimelineItemContainer;

            if (itemsControl == null)
            {
                return null;
            }

            IEnumerable<TimelineItemControlBase> containers = itemsControl.GetChildren<TimelineItemControlBase>();
            foreach (TimelineItemControlBase container in containers)
            {
                if (container.DataContext == null)
                {
                    continue;
                }

                TimelineDataItem tdi = container.DataContext as TimelineDataItem;

                if (tdi != null && tdi.Equals(timelineItem))
                {
                    return container;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search over every group; the first wrapper whose data item equals the given
        /// object wins, so duplicate objects in the source resolve to the first one.
        /// </summary>
        private TimelineDataItem TimelineItemFromItem(object dataItem)
        {

            foreach (TimelineDataItemGroup group in this.GroupedDataItems)
            {
                foreach (TimelineDataItem item in group.DataItems)
                {
                    // A null dataItem never matches, since Equals is called on the wrapped item
                    // and not on the argument.
                    if (item.DataItem.Equals(dataItem))
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        private IEnumerable<TimelineDataItem> NewSelectedTimelineItems(IList newItems)
        {
            foreach (object item in newItems)
            {
                if (item == null)
                {
                    continue;
                }

                TimelineDataItem timelineDataItem = this.TimelineItemFromItem(item);
                if (timelineDataItem != null)
                {
                    timelineDataItem.IsSelected = true;
                    yield return timelineDataItem;
                }
            }
        }

        private TimelineDataItem NewSelectedTimelineItem(object item)
        {
            if (item != null)
            {
                var timelineItem = this.TimelineItemFromItem(item);

                if (timelineItem != null)
                {
                    timelineItem.IsSelected = true;
                    return timelineItem;
                }
            }

            return null;
        }

        private IEnumerable<TimelineDataItem> OldSelectedTimelineItems(IList oldItems)
        {
            foreach (object item in oldItems)
            {
                if (item == null)
                {
                    continue;
                }

                TimelineDataItem timelineDataItem = this.TimelineItemFromItem(item);
                if (timelineDataItem != null)
                {
                    timelineDataItem.IsSelected = false;
                    yield return timelineDataItem;
                }
            }
        }

        private TimelineDataItem OldSelectedTimelineItem(object item)
        {
            if (item != null)
            {
                var timelineItem = this.TimelineItemFromItem(item);

                if (timelineItem != null)
                {
                    timelineItem.IsSelected = false;
                    return timelineItem;
                }
            }

            return null;
        }

        private IEnumerable<TimelineDataItem> OldSelectedTimelineItems(IList<TimelineDataItem> oldTimelineItems, IEnumerable<TimelineItemControlBase> containersToSkip)
        {
            for (int i = oldTimelineItems.Count() - 1; i >= 0; --i)
            {
                TimelineDataItem timelineDataItem = oldTimelineItems[i];

                // Containers are looked up for each item, so this loop searches the visual tree
                // once per selected item.
                if (!containersToSkip.Contains(this.ContainerFromTimelineItem(timelineDataItem)))
                {
                    timelineDataItem.IsSelected = false;

                    yield return timelineDataItem;
                }
            }
        }
        #endregion

        #region Annotations

        /// <summary>
        /// Kept above item layers so annotations are drawn over timeline items.
        /// </summary>
        internal const int AnnotationZIndex = 300;

        private const string TimelineAnnotationsPanelPartName = "PART_TimelineAnnotationsPanel";

        /// <summary>
        /// Identifies the <see cref="Annotations"/> dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey AnnotationsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("Annotations", typeof(TimelineAnnotationCollection), typeof(RadTimeline), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Annotations"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = AnnotationsPropertyKey.DependencyProperty;

        /// <summary>
        /// The annotations added before the annotations panel is available.
        /// </summary>
        private List<TimelineAnnotation> unattachedAnnotations;

        /// <summary>
        /// Identifies the <c>AnnotationsSource</c> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationsSourceProperty = DependencyPropertyExtensions.Register(
            "AnnotationsSource",
            typeof(IEnumerable),
            typeof(RadTimeline),
            new PropertyMetadata(AnnotationsSourcePropertyChanged));

        /// <summary>
        /// Identifies the <c>AnnotationStartPath</c> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationStartPathProperty = DependencyPropertyExtensions.Register(
            "AnnotationStartPath",
            typeof(string),
            typeof(RadTimeline),
            new PropertyMetadata(AnnotationStartPathPropertyChanged));

        /// <summary>
        /// Identifies the <c>AnnotationDurationPath</c> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationDurationPathProperty = DependencyPropertyExtensions.Register(
            "AnnotationDurationPath",
            typeof(string),
            typeof(RadTimeline),
            new PropertyMetadata(AnnotationDurationPathPropertyChanged));

        /// <summary>
        /// Identifies the <c>AnnotationZIndexPath</c> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationZIndexPathProperty = DependencyPropertyExtensions.Register(
            "AnnotationZIndexPath",
            typeof(string),
            typeof(RadTimeline),
            new PropertyMetadata(AnnotationZIndexPathPropertyChanged));

        /// <summary>
        /// Identifies the <c>AnnotationContentPath</c> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationContentPathProperty = DependencyPropertyExtensions.Register(
            "AnnotationContentPath",
            typeof(string),
            typeof(RadTimeline),
            new PropertyMetadata(AnnotationContentPathPropertyChanged));

        /// <summary>
        /// Identifies the <c>AnnotationContentTemplate</c> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationContentTemplateProperty = DependencyPropertyExtensions.Register(
            "AnnotationContentTemplate",
            typeof(DataTemplate),
            typeof(TimeBarBase),
            new PropertyMetadata(AnnotationContentTemplatePropertyChanged));

        #region Properties

        /// <summary>
        /// Gets the annotations.
        /// </summary>
        [Description("Gets the annotations.")]
        [Category("Common Properties")]
        public TimelineAnnotationCollection Annotations
        {
            get
            {
                return (TimelineAnnotationCollection)this.GetValue(AnnotationsProperty);
            }
        }

        /// <summary>
        /// Gets or sets annotations source property
        /// </summary>
        [Description("Gets or sets annotations source property")]
        [Category("Common Properties")]
        public IEnumerable AnnotationsSource
        {
            get
            {
                return this.GetValue(AnnotationsSourceProperty) as IEnumerable;
            }
            set
            {
                this.SetValue(AnnotationsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the annotation start path property
        /// </summary>
        [Description("Gets or sets the annotation start path property")]
        [Category("Common Properties")]
        public string AnnotationStartPath
        {
            get
            {
                return (string) this.GetValue(AnnotationStartPathProperty);
            }
            set
            {
                this.SetValue(AnnotationStartPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the annotation duration path property
        /// </summary>
        [Description("Gets or sets the annotation duration path property")]
        [Category("Common Properties")]
        public string AnnotationDurationPath
        {
            get
            {
                return (string)this.GetValue(AnnotationDurationPathProperty);
            }
            set
            {
                this.SetValue(AnnotationDurationPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the annotation z-index path property
        /// </summary>
        [Description("Gets or sets the annotation z-index path property")]
        [Category("Common Properties")]
        public string AnnotationZIndexPath
        {
            get
            {
                return (string)this.GetValue(AnnotationZIndexPathProperty);
            }
            set
            {
                this.SetValue(AnnotationZIndexPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the annotation content path property
        /// </summary>
        [Description("Gets or sets the annotation content path property")]
        [Category("Common Properties")]
        public string AnnotationContentPath
        {
            get
            {
                return (string)this.GetValue(AnnotationContentPathProperty);
            }
            set
            {
                this.SetValue(AnnotationContentPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the annotation content template property
        /// </summary>
        [Description("Gets or sets the annotation content template property")]
        [Category("Common Properties")]
        public DataTemplate AnnotationContentTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(AnnotationContentTemplateProperty);
            }
            set
            {
                this.SetValue(AnnotationContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the TimelineAnnotationsPanel.
        /// </summary>
        internal TimelineAnnotationsPanel TimelineAnnotationsPanel { get; set; }
        #endregion

        #region Handle events

        /// <summary>
        /// Handles the event when the annotation is added.
        /// </summary>
        /// <param name="annotation">The TimelineAnnotation added</param>
        internal void OnAnnotationAdded(TimelineAnnotation annotation)
        {
            TimelineAnnotationsPanel panel = this.TimelineAnnotationsPanel;

            // Before the template supplies the panel, annotations are held as logical children so
            // they still inherit from the control, and are moved to the panel later in
            // AttachAnnotations.
            if (panel == null)
            {
                this.AddLogicalChild(annotation);
                this.unattachedAnnotations.Add(annotation);
                return;
            }

            this.AttachAnnotation(annotation);

            // Applying the template right away lets the panel measure the annotation in the next
            // pass.
            annotation.ApplyTemplate();

            panel.InvalidateMeasure();
        }

        /// <summary>
        /// Handles the event when the annotation is removed.
        /// </summary>
        /// <param name="annotation">The TimelineAnnotation removed</param>
        internal void OnAnnotationRemoved(TimelineAnnotation annotation)
        {
            if (this.TimelineAnnotationsPanel == null)
            {
                this.unattachedAnnotations.Remove(annotation);
                return;
            }

            this.TimelineAnnotationsPanel.Children.Remove(annotation);
            // Clearing DataContext stops the path bindings from reading the removed data item.
            annotation.DataContext = null;
            this.TimelineAnnotationsPanel.InvalidateMeasure();
        }

        private static void AnnotationsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((RadTimeline)sender).AnnotationsSourcePropertyChanged(e.NewValue as IEnumerable, e.OldValue as IEnumerable);
        }

        private static void AnnotationStartPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            timeBar.UpdateAnnotationStartPaths();
        }

        private static void AnnotationDurationPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            timeBar.UpdateAnnotationDurationPaths();
        }

        private static void AnnotationZIndexPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            timeBar.UpdateAnnotationZIndexPaths();
        }

        private static void AnnotationContentPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            timeBar.UpdateAnnotationContentPaths();
        }

        private static void AnnotationContentTemplatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            timeBar.UpdateAnnotationContentTemplates();
        }

        private void AnnotationsSourcePropertyChanged(IEnumerable newSource, IEnumerable oldSource)
        {
            TimelineAnnotationCollection annotations = this.Annotations;
            // The collection is opened just long enough to rebuild it; while a source is set it
            // stays read-only, so annotations can only change through the source.
            annotations.IsReadOnly = false;
            
            annotations.Clear();
            if (oldSource != null)
            {
                var notifyingItemsSource = oldSource as INotifyCollectionChanged;
                if (notifyingItemsSource != null)
                {
                    // The old source is unhooked, so changes to it no longer change the
                    // annotations.
                    notifyingItemsSource.CollectionChanged -= AnnotationsSourceCollectionChanged;
                }
            }

            if (newSource != null)
            {
                var notifyingItemsSource = newSource as INotifyCollectionChanged;
                if (notifyingItemsSource != null)
                {
                    notifyingItemsSource.CollectionChanged += AnnotationsSourceCollectionChanged;
                }
            }

            this.AddAnnotationItems(newSource);

            annotations.IsReadOnly = newSource != null;
        }

        private void AnnotationsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var annotations = this.Annotations;
            annotations.IsReadOnly = false;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.AddAnnotationItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.RemoveAnnotationItems(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace relies on the source and the collection having the same order, since
                    // the new annotation goes in at the source's index.
                    this.ReplaceAnnotationItem(e.NewItems[0], e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.Annotations.Clear();
                    // The sender is the bound source, so after a reset the annotations are rebuilt
                    // from its current contents.
                    this.AddAnnotationItems(sender as IEnumerable);
                    break;
            }

            annotations.IsReadOnly = this.AnnotationsSource != null;
        }
        #endregion

        private void AttachAnnotation(TimelineAnnotation annotation)
        {
            // The theme is copied from the control before the annotation enters the panel, so it
            // is styled like the timeline.
            StyleManager.SetThemeFromParent(annotation, this);
            this.TimelineAnnotationsPanel.Children.Add(annotation);
        }

        #region Handling initial setup

        private void AddAnnotationItems(IEnumerable data)
        {
            if (data == null)
            {
                return;
            }

            TimelineAnnotationCollection annotations = this.Annotations;

            foreach (object dataItem in data)
            {
                TimelineAnnotation annotation = this.CreateAnnotation(dataItem);
                annotations.Add(annotation);
            }
        }

        private void RemoveAnnotationItems(IEnumerable data)
        {
            if (data == null)
            {
                return;
            }

            TimelineAnnotationCollection annotations = this.Annotations;

            foreach (object dataItem in data)
            {
                TimelineAnnotation annotation = this.FindAnnotationFromDataItem(dataItem);
                annotations.Remove(annotation);
            }
        }

        private void ReplaceAnnotationItem(object dataItem, int index)
        {
            TimelineAnnotation annotation = this.CreateAnnotation(dataItem);
            this.Annotations[index] = annotation;
        }

        /// <summary>
        /// The DataContext is set before the bindings so every path resolves against the data item.
        /// </summary>
        private TimelineAnnotation CreateAnnotation(object dataItem)
        {
            var annotation = new TimelineAnnotation();

            annotation.DataContext = dataItem;

            this.SetAnnotationStartPath(annotation);
            this.SetAnnotationDurationPath(annotation);
            this.SetAnnotationZIndexPath(annotation);
            this.SetAnnotationContentPath(annotation);
            this.SetAnnotationContentTemplate(annotation);

            return annotation;
        }

        private TimelineAnnotation FindAnnotationFromDataItem(object dataItem)
        {
            // Matches by reference; First throws when no annotation belongs to the item.
            return this.Annotations.Cast<TimelineAnnotation>().Where(child => child.DataContext == dataItem).First();
        }
        
        private void InitializeAnnotations()
        {
            this.unattachedAnnotations = new List<TimelineAnnotation>();

            var annotations = new TimelineAnnotationCollection(this);
            this.SetValue(AnnotationsPropertyKey, annotations);
        }

        private void AttachAnnotations()
        {
            if (this.TimelineAnnotationsPanel == null)
            {
                return;
            }

            // Each annotation stops being a logical child of the control before it joins the
            // panel, since an element can have only one logical parent.
            foreach (TimelineAnnotation timelineAnnotation in this.unattachedAnnotations)
            {
                RemoveLogicalChild(timelineAnnotation);
                this.AttachAnnotation(timelineAnnotation);
            }

            this.unattachedAnnotations.Clear();
        }

        private void SetAnnotationStartPath(TimelineAnnotation annotation)
        {
            annotation.SetAnnotationBinding(TimelineAnnotation.StartDateProperty, this.AnnotationStartPath);
        }

        private void SetAnnotationDurationPath(TimelineAnnotation annotation)
        {
            annotation.SetAnnotationBinding(TimelineAnnotation.DurationProperty, this.AnnotationDurationPath);
        }

        private void SetAnnotationZIndexPath(TimelineAnnotation annotation)
        {
            annotation.SetAnnotationBinding(Panel.ZIndexProperty, this.AnnotationZIndexPath);
        }

        private void SetAnnotationContentPath(TimelineAnnotation annotation)
        {
            annotation.SetAnnotationBinding(TimelineAnnotation.ContentProperty, this.AnnotationContentPath);
        }

        private void SetAnnotationContentTemplate(TimelineAnnotation annotation)
        {
            annotation.SetAnnotationProperty(TimelineAnnotation.ContentTemplateProperty, this.AnnotationContentTemplate);
        }
        
        #endregion

        #region Property Changed Handlers

        /// <summary>
        /// Only annotations already in the panel are refreshed; those still waiting for the panel
        /// keep the path they were created with.
        /// </summary>
        private void UpdateAnnotationStartPaths()
        {
            TimelineAnnotationsPanel panel = this.TimelineAnnotationsPanel;
            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    var annotation = child as TimelineAnnotation;
                    if (annotation != null)
                    {
                        SetAnnotationStartPath(annotation);
                    }
                }
            }
        }

        private void UpdateAnnotationDurationPaths()
        {
            TimelineAnnotationsPanel panel = this.TimelineAnnotationsPanel;
            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    var annotation = child as TimelineAnnotation;
                    if (annotation != null)
                    {
                        SetAnnotationDurationPath(annotation);
                    }
                }
            }
        }

        private void UpdateAnnotationZIndexPaths()
        {
            TimelineAnnotationsPanel panel = this.TimelineAnnotationsPanel;
            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    var annotation = child as TimelineAnnotation;
                    if (annotation != null)
                    {
                        SetAnnotationZIndexPath(annotation);
                    }
                }
            }
        }

        private void UpdateAnnotationContentPaths()
        {
            TimelineAnnotationsPanel panel = this.TimelineAnnotationsPanel;
            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    var annotation = child as TimelineAnnotation;
                    if (annotation != null)
                    {
                        SetAnnotationContentPath(annotation);
                    }
                }
            }
        }

        private void UpdateAnnotationContentTemplates()
        {
            TimelineAnnotationsPanel panel = this.TimelineAnnotationsPanel;
            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    var annotation = child as TimelineAnnotation;
                    if (annotation != null)
                    {
                        SetAnnotationContentTemplate(annotation);
                    }
                }
            }
        }
        #endregion

        #endregion

    }
}
