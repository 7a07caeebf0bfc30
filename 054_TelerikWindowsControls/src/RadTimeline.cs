using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls.Timeline;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    [TemplatePart(Name = "PART_TimelineItemContainer", Type = typeof(TimelineItemContainer))]
    [TemplatePart(Name = "PART_TimelinePeriodContainer", Type = typeof(TimelinePeriodContainer))]
    [TemplatePart(Name = "PART_TimelineGroupPeriodContainer", Type = typeof(TimelineGroupPeriodContainer))]
    [TelerikToolboxCategory("Visualization")]
    public partial class RadTimeline : TimeBarBase

    {
        internal const string ItemTemplateSelectorPropertyName = "ItemTemplateSelector";

        private const string TimelineItemContainerPartName = "PART_TimelineItemContainer";

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyPropertyExtensions.Register(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(RadTimeline),
            new PropertyMetadata(ItemsSourcePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="StartPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartPathProperty =
            DependencyPropertyExtensions.Register(
            "StartPath",
            typeof(string),
            typeof(RadTimeline),
            new PropertyMetadata(StartPathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="DurationPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DurationPathProperty =
            DependencyPropertyExtensions.Register(
            "DurationPath",
            typeof(string),
            typeof(RadTimeline),
            new PropertyMetadata(DurationPathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ToolTipPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipPathProperty =
            DependencyPropertyExtensions.Register(
            "ToolTipPath",
            typeof(string),
            typeof(TimeBarBase),
            new PropertyMetadata(ToolTipPathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ToolTipFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipFormatProperty =
            DependencyPropertyExtensions.Register(
            "ToolTipFormat",
            typeof(string),
            typeof(TimeBarBase),
            new PropertyMetadata(ToolTipFormatPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ToolTipTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty =
            DependencyPropertyExtensions.Register(
            "ToolTipTemplate",
            typeof(DataTemplate),
            typeof(TimeBarBase),
            new PropertyMetadata(ToolTipTemplatePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="TimelineItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimelineItemTemplateProperty =
            DependencyPropertyExtensions.Register(
            "TimelineItemTemplate",
            typeof(DataTemplate),
            typeof(RadTimeline),
            new PropertyMetadata(TimelineItemTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="TimelineInstantItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimelineInstantItemTemplateProperty =
            DependencyPropertyExtensions.Register(
            "TimelineInstantItemTemplate",
            typeof(DataTemplate),
            typeof(RadTimeline),
            new PropertyMetadata(TimelineInstantItemTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyPropertyExtensions.Register(
            ItemTemplateSelectorPropertyName,
            typeof(DataTemplateSelector),
            typeof(RadTimeline),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="AutoSort"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoSortProperty =
            DependencyPropertyExtensions.Register(
            "AutoSort",
            typeof(bool),
            typeof(RadTimeline),
            new PropertyMetadata(true, OnAutoSortChanged));

        /// <summary>
        /// Identifies the <see cref="VerticalScrollBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register(
            "VerticalScrollBarVisibility",
            typeof(ScrollBarVisibility),
            typeof(RadTimeline),
            new PropertyMetadata(ScrollBarVisibility.Disabled, OnVerticalScrollBarVisibilityChanged));

        /// <summary>
        /// Identifies the <see cref="MinimumItemGap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumItemGapProperty =
            DependencyPropertyExtensions.Register(
            "MinimumItemGap",
            typeof(TimeSpan),
            typeof(RadTimeline),
            new FrameworkPropertyMetadata(TimeSpan.FromTicks(1), OnMinimumItemGapPropertyChanged, CoerceMinimumItemGap));

        /// <summary>
        /// Identifies the <see cref="ItemRowIndexGenerator"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemRowIndexGeneratorProperty =
            DependencyProperty.Register(
            "ItemRowIndexGenerator",
            typeof(IItemRowIndexGenerator),
            typeof(RadTimeline),
            new PropertyMetadata(null, OnItemRowIndexGeneratorChanged));

        private static readonly DependencyPropertyKey DataItemsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "DataItems",
            typeof(IEnumerable<TimelineDataItem>),
            typeof(RadTimeline),
            new PropertyMetadata());

        private static readonly DependencyPropertyKey DataGroupsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "DataGroups",
            typeof(List<TimelineGroupData>),
            typeof(RadTimeline),
            new PropertyMetadata());

        private static readonly DependencyPropertyKey GroupedDataItemsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "GroupedDataItems",
            typeof(IEnumerable<TimelineDataItemGroup>),
            typeof(RadTimeline),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="DataItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataItemsProperty = DataItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="DataGroups"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataGroupsProperty = DataGroupsPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="GroupedDataItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupedDataItemsProperty = GroupedDataItemsPropertyKey.DependencyProperty;

        private TimelineDataView projectedView;

        static RadTimeline()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTimeline), new FrameworkPropertyMetadata(typeof(RadTimeline)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadTimeline"/> class.
        /// </summary>
        public RadTimeline()
        {
            this.ItemTemplateSelector = this.CreateDefaultTemplateSelector();
            this.DataGroups = new List<TimelineGroupData>();
            this.DataItems = new List<TimelineDataItem>();
            this.GroupedDataItems = new List<TimelineDataItemGroup>();
            this.InitializeSelection();
            this.InitializeAnnotations();
        }

        /// <summary>
        /// Gets or sets items source property
        /// </summary>
        [Description("Gets or sets items source property")]
        [Category("Common Properties")]
        public IEnumerable ItemsSource
        {
            get
            {
                return this.GetValue(ItemsSourceProperty) as IEnumerable;
            }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the start path property
        /// </summary>
        [Description("Gets or sets the start path property")]
        [Category("Common Properties")]
        public string StartPath
        {
            get
            {
                return (string)this.GetValue(StartPathProperty);
            }
            set
            {
                this.SetValue(StartPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the duration path property
        /// </summary>
        [Description("Gets or sets the duration path property")]
        [Category("Common Properties")]
        public string DurationPath
        {
            get
            {
                return (string)this.GetValue(DurationPathProperty);
            }
            set
            {
                this.SetValue(DurationPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tooltip path property
        /// </summary>
        [Description("Gets or sets the tooltip path property")]
        [Category("Common Properties")]
        public string ToolTipPath
        {
            get
            {
                return (string)this.GetValue(ToolTipPathProperty);
            }
            set
            {
                this.SetValue(ToolTipPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets string format used when displaying tooltip text
        /// </summary>
        [Description("Gets or sets the tooltip format property")]
        [Category("Common Properties")]
        public string ToolTipFormat
        {
            get
            {
                return (string)this.GetValue(ToolTipFormatProperty);
            }
            set
            {
                this.SetValue(ToolTipFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets template used for displaying tooltip content
        /// </summary>
        [Description("Gets or sets the tooltip template property")]
        [Category("Common Properties")]
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ToolTipTemplateProperty);
            }
            set
            {
                this.SetValue(ToolTipTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the event template property
        /// </summary>
        [Description("Gets or sets the event template property")]
        [Category("Common Properties")]
        public DataTemplate TimelineItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(TimelineItemTemplateProperty);
            }
            set
            {
                this.SetValue(TimelineItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the instant event template property
        /// </summary>
        [Description("Gets or sets the instant event template property")]
        [Category("Common Properties")]
        public DataTemplate TimelineInstantItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(TimelineInstantItemTemplateProperty);
            }
            set
            {
                this.SetValue(TimelineInstantItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum gap between two items on the same row.
        /// </summary>
        /// <value>The minimum item gap.</value>
        [Description("Gets or sets the minimum gap between two items on the same row.")]
        [Category("Common Properties")]
        public TimeSpan MinimumItemGap
        {
            get
            {
                return (TimeSpan)this.GetValue(MinimumItemGapProperty);
            }

            set
            {
                this.SetValue(MinimumItemGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets an instance that generates row indexes for the items based on custom logic.
        /// </summary>
        [Description("Gets or sets an IItemRowIndexGenerator instance that generates row indexes for the items based on custom logic.")]
        [Category("Common Properties")]
        public IItemRowIndexGenerator ItemRowIndexGenerator
        {
            get
            {
                return (IItemRowIndexGenerator)this.GetValue(ItemRowIndexGeneratorProperty);
            }
            set
            {
                this.SetValue(ItemRowIndexGeneratorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selector of the item templates.
        /// </summary>
        public DataTemplateSelector ItemTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(ItemTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(ItemTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the items are arranged in rows automatically.
        /// </summary>
        public bool AutoSort
        {
            get
            {
                return (bool)this.GetValue(AutoSortProperty);
            }
            set
            {
                this.SetValue(AutoSortProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a vertical scrollBar should be displayed.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets a value that indicates whether a vertical scrollBar should be displayed.")]
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)this.GetValue(VerticalScrollBarVisibilityProperty);
            }
            set
            {
                this.SetValue(VerticalScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets the data items.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<TimelineDataItem> DataItems
        {
            get
            {
                return (IEnumerable<TimelineDataItem>)this.GetValue(DataItemsProperty);
            }
            private set
            {
                this.SetValue(DataItemsPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the data groups.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<TimelineGroupData> DataGroups
        {
            get
            {
                return (List<TimelineGroupData>)this.GetValue(DataGroupsProperty);
            }
            private set
            {
                this.SetValue(DataGroupsPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the grouped data items.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<TimelineDataItemGroup> GroupedDataItems
        {
            get
            {
                return (IList<TimelineDataItemGroup>)this.GetValue(GroupedDataItemsProperty);
            }
            private set
            {
                this.SetValue(GroupedDataItemsPropertyKey, value);
            }
        }

        internal TimelineItemContainer TimelineItemContainer { get; set; }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.TimelineItemContainer = this.GetTemplateChild(TimelineItemContainerPartName) as TimelineItemContainer;
            this.TimelineAnnotationsPanel = this.GetTemplateChild(TimelineAnnotationsPanelPartName) as TimelineAnnotationsPanel;
            this.AttachAnnotations();
        }

        /// <summary>
        /// Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        /// <param name="e">The RoutedEventArgs that contain the event data.</param>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadTimeline));
        }

        /// <summary>
        /// Called when an automation peer is requested.
        /// </summary>
        /// <returns>New automation peer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Telerik.Windows.Automation.Peers.RadTimelineAutomationPeer(this);
        }

        /// <summary>
        /// Handles StartPath property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void StartPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            // Before any ItemsSource is set there is no view; ConfigureProjectedView copies the
            // current path when one is created.
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.StartPath = timeBar.StartPath;
                timeBar.GenerateGroups();
            }
        }

        /// <summary>
        /// Handles DurationPath property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void DurationPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.DurationPath = timeBar.DurationPath;
                timeBar.GenerateGroups();
            }
        }

        /// <summary>
        /// Handles ToolTipPath property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void ToolTipPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.ToolTipPath = timeBar.ToolTipPath;
            }
        }

        /// <summary>
        /// Handles ToolTipFormat property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void ToolTipFormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.ToolTipFormat = timeBar.ToolTipFormat;
            }
        }

        /// <summary>
        /// Handles ToolTipTemplate property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void ToolTipTemplatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.ToolTipTemplate = timeBar.ToolTipTemplate;
            }
        }

        private static void TimelineItemTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            var selector = timeBar.ItemTemplateSelector as TimelineItemTemplateSelector;
            if (selector != null)
            {
                selector.TimelineItemTemplate = e.NewValue as DataTemplate;
            }
        }

        private static void TimelineInstantItemTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            var selector = timeBar.ItemTemplateSelector as TimelineItemTemplateSelector;
            if (selector != null)
            {
                selector.TimelineInstantItemTemplate = e.NewValue as DataTemplate;
            }
        }

        /// <summary>
        /// Handles AutoSort property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void OnAutoSortChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.GenerateGroups();
            }
        }

        /// <summary>
        /// Handles VerticalScrollBarVisibility property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void OnVerticalScrollBarVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;

            if (timeBar.TimelineItemContainer != null)
            {
                var itemsPanel = timeBar.TimelineItemContainer.GetItemsPanel() as TimelineItemGroupsPanel;
                if (itemsPanel != null)
                {
                    var verticalScrollBar = itemsPanel.VerticalScrollBar;
                    if (verticalScrollBar != null)
                    {
                        verticalScrollBar.ResetScollBarSelection();
                    }
                    
                    itemsPanel.InvalidateMeasure();
                }
            }
        }

        private static void OnMinimumItemGapPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.GenerateGroups();
            }
        }

        private static void OnItemRowIndexGeneratorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTimeline timeBar = (RadTimeline)sender;
            // Unlike the other handlers this one does not wait for a view, because GenerateGroups
            // returns early when there is none.
            if (timeBar != null)
            {
                timeBar.GenerateGroups();
            }
        }

        /// <summary>
        /// Handles MinimumItemGap property coerce.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="desiredMinimumItemGap">The desired minimum item gap.</param>
        private static object CoerceMinimumItemGap(DependencyObject sender, object desiredMinimumItemGap)
        {
            var minimumItemGap = (TimeSpan)desiredMinimumItemGap;
            // Negative gaps are coerced to zero; the default of one tick is what keeps adjacent
            // items from sharing a row.
            if (minimumItemGap < TimeSpan.Zero)
            {
                minimumItemGap = TimeSpan.Zero;
            }

            return minimumItemGap;
        }

        /// <summary>
        /// Handles ItemsSource property change.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The change arguments.</param>
        private static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((RadTimeline)sender).ItemsSourcePropertyChanged(e.NewValue as IEnumerable);
        }

        /// <summary>
        /// Gets sorted list of timeline items edges
        /// </summary>
        /// <param name="dataItems">List of timeline data items.</param>
        /// <param name="minimumItemGap">Minnimum gap between data items.</param>
        /// <returns>Sorted list of edges</returns>
        private static IEnumerable<EdgeData> GetEdges(List<TimelineDataItem> dataItems, TimeSpan minimumItemGap)
        {
            var unsortedEdges = new List<EdgeData>();
            foreach (var el in dataItems)
            {
                unsortedEdges.Add(new EdgeData(el, true, minimumItemGap));
                unsortedEdges.Add(new EdgeData(el, false, minimumItemGap));
            }

            return unsortedEdges.OrderBy(e => e);
        }

        /// <summary>
        /// Process items with default order.
        /// </summary>
        /// <param name="dataItems">The list of items.</param>
        /// <param name="dataGroups">List of groups.</param>
        /// <param name="periodStartTicks">The ticks of the start of the period.</param>
        /// <param name="minimumItemGap">The minimum gap between two timeline items. If events are too close to each other
        /// but should be placed on the same row, increase this value.</param>
        // ReSharper disable once InconsistentNaming
        private static void GenerateGroupsDefaultOrder(List<TimelineDataItem> dataItems, IList<TimelineGroupData> dataGroups, long periodStartTicks, TimeSpan minimumItemGap)
        {
            var i = 0;
            var resCount = 0;
            // Rows used by the current cluster of overlapping items; reset to zero once the
            // cluster closes, so each group counts its rows from zero.
            var maxRows = 0;
            var itemList = new List<TimelineDataItem>();
            var groupStartTicks = periodStartTicks;
            var groupEndTicks = periodStartTicks;
            // Row indexes at or beyond the instant-item rows that were released by ended items;
            // the lowest one is reused before a new row is opened.
            var freeRowIndexes = new List<int>();

            // Instant (zero-duration) items get their rows first, so spans can only share an
            // instant row when it is free and the span fits between its break points.
            RowData[] instantItemsRows = GenerateInstantItemsRows(dataItems, minimumItemGap).ToArray();

            // Each item yields a start and an end edge, and the sweep over the sorted edges keeps
            // resCount as the number of items currently open.
            IEnumerable<EdgeData> sortedEdges = GetEdges(dataItems, minimumItemGap);

            foreach (EdgeData edge in sortedEdges)
            {
                TimelineDataItem el = edge.DataItem;

                // A zero-duration item keeps the row given to it by GenerateInstantItemsRows and
                // never takes or releases a span row.
                bool isZeroDuration = el.Duration == TimeSpan.Zero;
                if (edge.IsStart)
                {
                    resCount += 1;

                    // Index follows the order of the start edges, so it runs from 0 through the
                    // item count minus 1 within one call.
                    el.Index = i++;

                    // maxRows is zero only when no item of the current cluster has been placed
                    // yet, so this start marks where the group begins.
                    if (maxRows == 0)
                    {
                        groupStartTicks = el.Start.Ticks;
                    }

                    // For zero durations periods we need to select an isolated row.
                    if (!isZeroDuration)
                    {
                        bool rowIsFound = false;
                        foreach (RowData row in instantItemsRows)
                        {
                            // The first free instant row that fits the item wins; every row tried
                            // and rejected still counts toward maxRows, because the group must be
                            // tall enough to show it.
                            rowIsFound = row.IsFree && row.FitItem(el, minimumItemGap);
                            if (rowIsFound)
                            {
                                el.RowIndex = row.RowIndex;
                                row.IsFree = false;
                                break;
                            }
                            else
                            {
                                maxRows = Math.Max(maxRows, row.RowIndex + 1);
                            }
                        }

                        if (!rowIsFound)
                        {
                            if (freeRowIndexes.Count == 0)
                            {
                                // Nothing was released, so a new row is opened just below the
                                // tallest row in use; with instant rows 0 and 1 taken this gives
                                // row 2.
                                el.RowIndex = maxRows;
                            }
                            else // Reuse old row
                            {
                                el.RowIndex = freeRowIndexes.Min();
                                freeRowIndexes.Remove(el.RowIndex);
                            }
                        }
                    }

                    // Also covers instant items, whose preassigned row can sit above every span
                    // row.
                    maxRows = Math.Max(maxRows, el.RowIndex + 1);

                    itemList.Add(el);
                }
                else
                {
                    resCount -= 1;
                    if (!isZeroDuration)
                    {
                        // Release row so it can be used by next instant events
                        if (el.RowIndex < instantItemsRows.Length)
                        {
                            // Instant rows keep their break points, so freeing them only
                            // re-enables FitItem checks; rows beyond them go back to the reuse
                            // list.
                            instantItemsRows[el.RowIndex].IsFree = true;
                        }
                        else
                        {
                            freeRowIndexes.Add(el.RowIndex);
                        }
                    }

                    // Once no item is open the cluster is closed: everything collected so far
                    // becomes one group with a common row count, and all row state is reset for
                    // the next cluster.
                    if (resCount == 0)
                    {
                        groupEndTicks = el.End.Ticks;
                        // ToList hands AddGroup its own copy, because itemList is cleared right
                        // after.
                        AddGroup(maxRows, itemList.ToList(), dataGroups, groupStartTicks, groupEndTicks);
                        maxRows = 0;
                        itemList.Clear();
                        freeRowIndexes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Process items with custom order.
        /// </summary>
        /// <param name="dataItems">The list of items.</param>
        /// <param name="dataGroups">List of groups.</param>
        /// <param name="periodStartTicks">The ticks of the start of the period.</param>
        /// <param name="minimumItemGap">The minimum gap between two timeline items. If events are too close to each other
        /// but should be placed on the same row, increase this value.</param>
        // ReSharper disable once InconsistentNaming
        private static void GenerateGroupsCustomOrder(List<TimelineDataItem> dataItems, IList<TimelineGroupData> dataGroups, long periodStartTicks, TimeSpan minimumItemGap)
        {
            // Custom order only finds the clusters here; rows are assigned per cluster by
            // AddGroupCustomOrder in OriginalIndex order.
            var timelineDataItemIndex = 0;
            var itemsCount = 0;
            bool newGroupStarted = true;

            var itemList = new List<TimelineDataItem>();
            var groupStartTicks = periodStartTicks;
            var groupEndTicks = periodStartTicks;

            IEnumerable<EdgeData> sortedEdges = GetEdges(dataItems, minimumItemGap);

            foreach (EdgeData edge in sortedEdges)
            {
                TimelineDataItem el = edge.DataItem;
                if (edge.IsStart)
                {
                    ++itemsCount;
                    el.Index = timelineDataItemIndex++;

                    if (newGroupStarted)
                    {
                        newGroupStarted = false;
                        groupStartTicks = el.Start.Ticks;
                    }

                    itemList.Add(el);
                }
                else
                {
                    --itemsCount;
                    // The counter returning to zero means every item of the cluster has ended, so
                    // the cluster is passed on as a group.
                    if (itemsCount == 0)
                    {
                        groupEndTicks = el.End.Ticks;
                        AddGroupCustomOrder(itemList.ToList(), dataGroups, groupStartTicks, groupEndTicks, minimumItemGap);
                        newGroupStarted = true;
                        itemList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Places zero-duration items by start time, each on the lowest row whose last break point
        /// lies at or before Start minus minimumItemGap.
        /// </summary>
        private static List<RowData> GenerateInstantItemsRows(List<TimelineDataItem> items, TimeSpan minimumItemGap)
        {
            var rows = new List<RowData>();
            var instantItems = from item in items
                               where item.Duration == TimeSpan.Zero
                               orderby item.Start
                               select item;

            foreach (TimelineDataItem instantItem in instantItems)
            {
                var rowIndex = 0;
                DateTime prevEdge;

                // Subtracting the gap near DateTime.MinValue would throw, so the edge is clamped
                // there instead; for example a start of 5 ticks with a 10-tick gap uses MinValue.
                if (instantItem.Start.Ticks - minimumItemGap.Ticks >= 0)
                {
                    prevEdge = instantItem.Start - minimumItemGap;
                }
                else
                {
                    prevEdge = DateTime.MinValue;
                }

                // Only the last break point is compared, since items come in start order and each
                // row's break points are therefore ascending.
                while (rows.Count > rowIndex &&
                    rows[rowIndex].BreakPoints.IsNotEmpty() &&
                    prevEdge < rows[rowIndex].BreakPoints.Last())
                {
                    rowIndex++;
                }

                if (rows.Count <= rowIndex)
                {
                    rows.Add(new RowData(rowIndex));
                }

                instantItem.RowIndex = rowIndex;
                rows[rowIndex].BreakPoints.Add(instantItem.Start);
            }

            foreach (RowData row in rows)
            {
                // BreakRow is called once every instant item has been placed, so it sees the full
                // set of break points for each row.
                row.BreakRow();
            }

            return rows;
        }

        private static void AddGroup(int rowsCount, List<TimelineDataItem> dataItems, IList<TimelineGroupData> dataGroups, long startTicks, long endTicks)
        {
            if (dataItems != null)
            {
                // Every item records the row count of its own group, so an item's height share is
                // known without looking up the group.
                dataItems.ForEach(row => row.RowsInGroup = rowsCount);
            }
            
            dataGroups.Add(new TimelineGroupData { RowsCount = rowsCount, DataItems = dataItems, StartTicks = startTicks, EndTicks = endTicks });
        }

        private static void AddGroupCustomOrder(List<TimelineDataItem> dataItems, IList<TimelineGroupData> dataGroups, long startTicks, long endTicks, TimeSpan minimumItemGap)
        {
            var rows = new List<RowDataCustomOrder>();
            var indexCounter = 0;
            var orderedDataItems = from item in dataItems
                                   orderby item.OriginalIndex
                                   select item;
            
            // Items are placed in source order, each on the first existing row that accepts it, so
            // an earlier row is always tried before a later one.
            foreach (TimelineDataItem item in orderedDataItems)
            {
                bool fitsInRow = false;
                foreach (RowDataCustomOrder row in rows)
                {
                    fitsInRow = row.FitItem(item, minimumItemGap);
                    if (fitsInRow)
                    {
                        item.RowIndex = row.RowIndex;
                        break;
                    }
                }

                if (!fitsInRow)
                {
                    // A new row takes the next index, so row indexes in a cluster run from 0
                    // through rows.Count minus 1.
                    var newRow = new RowDataCustomOrder(indexCounter++);
                    rows.Add(newRow);
                    // An item that does not fit even an empty row keeps its earlier RowIndex; the
                    // row is still added and counted.
                    fitsInRow = newRow.FitItem(item, minimumItemGap);
                    if (fitsInRow)
                    {
                        item.RowIndex = newRow.RowIndex;
                    }
                }
            }

            AddGroup(rows.Count, dataItems, dataGroups, startTicks, endTicks);
        }

        /// <summary>
        /// Lets a user generator override the computed rows for a whole headered group, then
        /// recomputes every group's row count from the highest index it assigned.
        /// </summary>
        private static void GenerateCustomRowIndexes(IItemRowIndexGenerator rowIndexGenerator, IEnumerable<TimelineDataItemGroup> headeredGroups)
        {
            if (rowIndexGenerator != null)
            {
                List<TimelineRowItem> rowItems;
                foreach (TimelineDataItemGroup group in headeredGroups)
                {
                    rowItems = new List<TimelineRowItem>();
                    foreach (TimelineDataItem item in group.DataItems)
                    {
                        rowItems.Add(new TimelineRowItem(item));
                    }

                    rowIndexGenerator.GenerateRowIndexes(rowItems);

                    foreach (TimelineGroupData dataGroup in group.DataGroups)
                    {
                        // The count comes from all items of the headered group, so each period
                        // group gets the same count; an empty DataItems would make Max throw.
                        int rowCount = group.DataItems.Max(item => item.RowIndex) + 1;

                        dataGroup.RowsCount = rowCount;

                        if (dataGroup.DataItems != null)
                        {
                            dataGroup.DataItems.ForEach(row => row.RowsInGroup = rowCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every layout list from scratch. The lists are replaced before the early
        /// returns, so a missing view, a missing StartPath or an empty source leaves empty
        /// collections rather than stale ones.
        /// </summary>
        private void GenerateGroups()
        {
            this.DataGroups = new List<TimelineGroupData>();
            this.DataItems = new List<TimelineDataItem>();
            this.GroupedDataItems = new List<TimelineDataItemGroup>();

            if (this.projectedView == null || string.IsNullOrEmpty(this.StartPath))
            {
                return;
            }

            List<TimelineDataItem> items = ((IEnumerable<TimelineDataItem>)this.projectedView).ToList();
            if (items.Count == 0)
            {
                return;
            }

            // OriginalIndex is only assigned when AutoSort is off, because it is only read by the
            // custom-order layout.
            if (!this.AutoSort)
            {
                for (int index = 0, count = items.Count; index < count; index++)
                {
                    items[index].OriginalIndex = index;
                }
            }

            bool allGroupsHaveKeys = true;
            IEnumerable<IGrouping<object, TimelineDataItem>> groupings = null;
            if (this.IsDataGrouped)
            {
                groupings = items.GroupBy(item => item.Group);
                // A single item without a group key drops the whole timeline back to one ungrouped
                // group rather than leaving that item out.
                if (groupings.Any(group => group.Key == null))
                {
                    allGroupsHaveKeys = false;
                }
            }

            // The period start is read once, and only seeds the group tick range until the first
            // item of a cluster is seen.
            long periodStartTicks = this.PeriodStart.Ticks;
            TimeSpan minimumItemGap = this.MinimumItemGap;

            if (this.IsDataGrouped && allGroupsHaveKeys && groupings != null)
            {
                var headeredGroups = new List<TimelineDataItemGroup>();
                foreach (IGrouping<object, TimelineDataItem> grouping in groupings)
                {
                    // Headers are compared as strings, so two keys with the same ToString text
                    // give two groups with equal headers.
                    string groupKey = grouping.Key.ToString();
                    var itemGroup = new TimelineDataItemGroup(groupKey);
                    headeredGroups.Add(itemGroup);

                    List<TimelineDataItem> groupItems = grouping.ToList();
                    IList<TimelineGroupData> dataGroups = itemGroup.DataGroups;
                    if (this.AutoSort)
                    {
                        GenerateGroupsDefaultOrder(groupItems, dataGroups, periodStartTicks, minimumItemGap);
                    }
                    else
                    {
                        GenerateGroupsCustomOrder(groupItems, dataGroups, periodStartTicks, minimumItemGap);
                    }
                }

                this.GroupedDataItems = headeredGroups;
            }
            else
            {
                var singleGroupList = new List<TimelineDataItemGroup>();
                var singleGroup = new TimelineDataItemGroup(null);
                singleGroupList.Add(singleGroup);

                List<TimelineDataItem> allItems = items.ToList();
                IList<TimelineGroupData> dataGroups = singleGroup.DataGroups;
                if (this.AutoSort)
                {
                    GenerateGroupsDefaultOrder(allItems, dataGroups, periodStartTicks, minimumItemGap);
                }
                else
                {
                    GenerateGroupsCustomOrder(allItems, dataGroups, periodStartTicks, minimumItemGap);
                }

                this.GroupedDataItems = singleGroupList;
                // DataGroups and DataItems are only filled in the ungrouped case; with grouping
                // they stay as the empty lists set at the top.
                this.DataGroups = singleGroup.DataGroups;
                this.DataItems = singleGroup.DataItems;
            }

            // Runs last so custom row indexes override the ones just computed by either layout.
            GenerateCustomRowIndexes(this.ItemRowIndexGenerator, this.GroupedDataItems);
        }

        private void ItemsSourcePropertyChanged(IEnumerable newSource)
        {
            // Selection refers to items of the old source, so it is cleared before the view is
            // replaced.
            this.ClearSelection();

            if (this.projectedView != null)
            {
                // Handlers are removed before Dispose so that the old view cannot call back into
                // this control later.
                this.projectedView.ItemChanged -= this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged -= this.ProjectedViewCollectionChanged;
                this.projectedView.Dispose();
            }

            if (newSource == null)
            {
                this.projectedView = null;
            }
            else
            {
                this.projectedView = new TimelineDataView(newSource);
                this.projectedView.ItemChanged += this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged += this.ProjectedViewCollectionChanged;
                // The new view must get every path before GenerateGroups reads items from it.
                this.ConfigureProjectedView();
            }

            this.GenerateGroups();
        }

        private void ProjectedViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    // Removed or replaced items are deselected first, because after the rebuild
                    // they can no longer be matched to timeline items.
                    IList<TimelineDataItem> oldItems = e.OldItems.Cast<TimelineDataItem>().ToList();
                    this.ClearSelection(oldItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.ClearSelection();
                    break;
            }

            this.GenerateGroups();
        }

        private void ProjectedViewItemChanged(object sender, ItemChangedEventArgs e)
        {
            // Only changes to Start or Duration affect placement; other property changes do not
            // trigger a rebuild.
            if (e.PropertyName == "Start" || e.PropertyName == "Duration")
            {
                this.GenerateGroups();
            }
        }

        private void ConfigureProjectedView()
        {
            this.projectedView.StartPath = this.StartPath;
            this.projectedView.DurationPath = this.DurationPath;
            this.projectedView.GroupPath = this.GroupPath;
            this.projectedView.ToolTipPath = this.ToolTipPath;
            this.projectedView.ToolTipTemplate = this.ToolTipTemplate;
            this.projectedView.ToolTipFormat = this.ToolTipFormat;
        }

        private DataTemplateSelector CreateDefaultTemplateSelector()
        {
            // The default selector is built in the constructor from the template values current at
            // that point; later template changes are pushed to it by the change handlers.
            var selector = new TimelineItemTemplateSelector
            {
                TimelineInstantItemTemplate = this.TimelineInstantItemTemplate,
                TimelineItemTemplate = this.TimelineItemTemplate
            };

            return selector;
        }
    }
}
