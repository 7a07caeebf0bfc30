/*
 * Turns an items source into rows and clusters for a timeline control, and keeps selection and
 * annotations in step with that layout. A TimelineDataView projects ItemsSource through the start,
 * duration, group and tooltip paths. GenerateGroups reads the view, splits items by group key,
 * sweeps their start and end edges to find runs of overlapping items, gives each item a row, and
 * publishes the result through the read-only DataGroups, DataItems and GroupedDataItems
 * properties. Selection is held twice: as raw data objects in SelectedItems and as
 * TimelineDataItem wrappers in a private collection. Each side mirrors the other while a
 * suspension flag stops the echo. Annotations are built from AnnotationsSource and are queued
 * until OnApplyTemplate supplies the panel that hosts them.
 */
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
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls
{
    [TemplatePart(Name = "PART_TimelineItemContainer", Type = typeof(TimelineItemContainer))]
    [TemplatePart(Name = "PART_TimelinePeriodContainer", Type = typeof(TimelinePeriodContainer))]
    [TemplatePart(Name = "PART_TimelineGroupPeriodContainer", Type = typeof(TimelineGroupPeriodContainer))]
    [TelerikToolboxCategory("Visualization")]
    public partial class RadTimeline : TimeBarBase

    {
        /// <summary>
        /// Shared so that the dependency property registration below and any other code referring
        /// to the selector property by name use one string.
        /// </summary>
        internal const string ItemTemplateSelectorPropertyName = "ItemTemplateSelector";

        /// <summary>
        /// Template part looked up in OnApplyTemplate. When the template lacks it,
        /// TimelineItemContainer stays null, and the expand, collapse, scroll-bar and container
        /// lookups then do nothing.
        /// </summary>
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

        /// <summary>
        /// Read-only key, so only this control can replace the value, through the private DataItems
        /// setter; outside code sees DataItemsProperty. GenerateGroups fills it only when the data
        /// is not grouped by key.
        /// </summary>
        private static readonly DependencyPropertyKey DataItemsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "DataItems",
            typeof(IEnumerable<TimelineDataItem>),
            typeof(RadTimeline),
            new PropertyMetadata());

        /// <summary>
        /// Holds the overlap runs of the ungrouped layout. In the grouped layout it stays the empty
        /// list GenerateGroups creates first, and the runs live in each TimelineDataItemGroup
        /// instead.
        /// </summary>
        private static readonly DependencyPropertyKey DataGroupsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "DataGroups",
            typeof(List<TimelineGroupData>),
            typeof(RadTimeline),
            new PropertyMetadata());

        /// <summary>
        /// Set in both layouts: either one TimelineDataItemGroup per group key, or a single group
        /// with a null key. TimelineItemFromItem searches this value, so an object counts as part
        /// of the timeline for selection only once a layout has placed it.
        /// </summary>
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

        /// <summary>
        /// View that projects ItemsSource through the path properties. It is null while there is no
        /// source. The path and option handlers check it, so they touch the layout only after a
        /// source exists. ItemsSourcePropertyChanged is the only place that creates, rewires or
        /// disposes it.
        /// </summary>
        private TimelineDataView projectedView;

        static RadTimeline()
        {
            // Points the platform's default-style lookup at this type, so the control picks up a
            // style keyed to RadTimeline rather than to its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTimeline), new FrameworkPropertyMetadata(typeof(RadTimeline)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadTimeline"/> class.
        /// </summary>
        public RadTimeline()
        {
            // The default selector is built before any template property is set, so it starts with
            // whatever the template properties hold now. Later template changes reach it through
            // the two template change handlers, but only while ItemTemplateSelector is still a
            // TimelineItemTemplateSelector.
            this.ItemTemplateSelector = this.CreateDefaultTemplateSelector();
            // Empty lists rather than null, so bindings to the three output properties see an
            // empty layout until a source is assigned. GenerateGroups replaces all three lists on
            // every run.
            this.DataGroups = new List<TimelineGroupData>();
            this.DataItems = new List<TimelineDataItem>();
            this.GroupedDataItems = new List<TimelineDataItemGroup>();
            // The selection collections must exist before anything calls ClearSelection, which
            // ItemsSourcePropertyChanged does when the first source arrives.
            this.InitializeSelection();
            // Creates the Annotations collection and the queue for annotations that arrive before
            // the template supplies their panel.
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
                // The stored value is a List created by this control in the constructor or in
                // GenerateGroups, so the cast to IList succeeds; callers see it only as an
                // IEnumerable.
                return (IList<TimelineDataItemGroup>)this.GetValue(GroupedDataItemsProperty);
            }
            private set
            {
                this.SetValue(GroupedDataItemsPropertyKey, value);
            }
        }

        /// <summary>
        /// Items host taken from the template. It is null until OnApplyTemplate runs, and stays
        /// null when the template has no such part.
        /// </summary>
        internal TimelineItemContainer TimelineItemContainer { get; set; }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base template handling runs first, then the parts are fetched. AttachAnnotations
            // needs TimelineAnnotationsPanel, so it must come after the lookups.
            base.OnApplyTemplate();
            this.TimelineItemContainer = this.GetTemplateChild(TimelineItemContainerPartName) as TimelineItemContainer;
            this.TimelineAnnotationsPanel = this.GetTemplateChild(TimelineAnnotationsPanelPartName) as TimelineAnnotationsPanel;
            // Moves annotations that were added before the template existed into the panel that
            // now hosts them. When the template has no annotations panel, they stay queued.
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
            // Before a view exists, the change is only stored; ConfigureProjectedView copies the
            // current StartPath into the view when a source arrives. With a view, the new path is
            // pushed into it and the whole layout is rebuilt, because every run and row depends on
            // item start values.
            var timeBar = sender as RadTimeline;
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
            // A new duration path changes which items have zero duration and where items end. Both
            // affect runs and rows, so the layout is rebuilt after the view is updated.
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
            // Tooltip settings are only forwarded to the view. GenerateGroups never reads them, so
            // no layout rebuild follows.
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
            // The tooltip template follows the same rule as the other tooltip settings: it is
            // forwarded to an existing view and the layout is left as is.
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.ToolTipTemplate = timeBar.ToolTipTemplate;
            }
        }

        private static void TimelineItemTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The new template is forwarded into the selector only when the selector is the
            // built-in TimelineItemTemplateSelector. A custom selector is left alone; either way,
            // the value stays stored on the control.
            var timeBar = sender as RadTimeline;
            var selector = timeBar.ItemTemplateSelector as TimelineItemTemplateSelector;
            if (selector != null)
            {
                selector.TimelineItemTemplate = e.NewValue as DataTemplate;
            }
        }

        /// <summary>
        /// Mirrors TimelineItemTemplateChanged for the template of zero-duration items.
        /// </summary>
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
            // AutoSort switches GenerateGroups between two strategies: the edge sweep with row
            // reuse, and placement in source order. The groups are therefore rebuilt whenever a
            // view exists.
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

            // Changing visibility clears the scroll bar's selection and asks the items panel to
            // measure again, so rows are laid out for the new scroll-bar state. Nothing happens
            // before the template supplies the container, or when its items panel is not a
            // TimelineItemGroupsPanel.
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
            // The gap is used both when zero-duration items are stacked into rows and when ranged
            // items are tested against rows, so any change rebuilds the layout.
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.GenerateGroups();
            }
        }

        private static void OnItemRowIndexGeneratorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every generator change, even without a source. In that case GenerateGroups
            // resets the outputs to empty lists and returns.
            RadTimeline timeBar = (RadTimeline)sender;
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
            // Negative gaps are clamped to zero. For example, setting minus five minutes stores
            // TimeSpan.Zero, while the default of one tick and any positive value pass through
            // unchanged.
            var minimumItemGap = (TimeSpan)desiredMinimumItemGap;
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
            // Each item contributes two edges, a start and an end, so n items give 2n edges. The
            // order comes from EdgeData's own comparison, which also receives the gap. The sweeps
            // below count open items in that order, so a run closes when every start seen so far
            // has met its end.
            var unsortedEdges = new List<EdgeData>();
            foreach (var el in dataItems)
            {
                unsortedEdges.Add(new EdgeData(el, true, minimumItemGap));
                unsortedEdges.Add(new EdgeData(el, false, minimumItemGap));
            }

            // OrderBy is lazy and stable; the sort runs when the caller first enumerates the
            // result.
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
            // Sweeps the sorted edges and counts open items in resCount. Items whose spans
            // overlap, directly or through a chain, form one TimelineGroupData, which closes when
            // resCount returns to zero. Zero-duration items keep the rows GenerateInstantItemsRows
            // gave them. A ranged item first tries a free instant row it fits into, then the
            // lowest row released earlier in the same run, and only then a new row numbered
            // maxRows.
            var i = 0;
            var resCount = 0;
            var maxRows = 0;
            // Collects the items of the run that is still open. It is copied when the run closes
            // and then cleared for the next run.
            var itemList = new List<TimelineDataItem>();
            // Both tick values start as placeholders. The first start edge of each run overwrites
            // groupStartTicks, and the edge that closes the run sets groupEndTicks.
            var groupStartTicks = periodStartTicks;
            var groupEndTicks = periodStartTicks;
            // Row numbers at or above the instant rows whose items have already ended in the
            // current run, kept so the lowest one can be reused.
            var freeRowIndexes = new List<int>();

            // Computed once for the whole list before the sweep. It also writes RowIndex on every
            // zero-duration item, and the sweep keeps that value. Because the rows are built with
            // indexes 0, 1, 2 in order, a row's index equals its array position.
            RowData[] instantItemsRows = GenerateInstantItemsRows(dataItems, minimumItemGap).ToArray();

            IEnumerable<EdgeData> sortedEdges = GetEdges(dataItems, minimumItemGap);

            foreach (EdgeData edge in sortedEdges)
            {
                TimelineDataItem el = edge.DataItem;

                bool isZeroDuration = el.Duration == TimeSpan.Zero;
                if (edge.IsStart)
                {
                    // resCount is the number of items whose start has been seen and whose end has
                    // not; it is zero exactly between runs.
                    resCount += 1;

                    // Index numbers items in the order their start edges arrive and continues
                    // across runs within this call, so it is unique within one key group.
                    el.Index = i++;

                    // maxRows goes back to zero only when a run closes, and every start edge
                    // leaves it at one or more. Zero here therefore means this edge opens a new
                    // run.
                    if (maxRows == 0)
                    {
                        groupStartTicks = el.Start.Ticks;
                    }

                    // For zero durations periods we need to select an isolated row.
                    if (!isZeroDuration)
                    {
                        bool rowIsFound = false;
                        // A ranged item tries the instant rows first, in row order, and takes the
                        // first row that is free and that FitItem accepts. The taken row is marked
                        // busy until the item's end edge frees it.
                        foreach (RowData row in instantItemsRows)
                        {
                            rowIsFound = row.IsFree && row.FitItem(el, minimumItemGap);
                            if (rowIsFound)
                            {
                                el.RowIndex = row.RowIndex;
                                row.IsFree = false;
                                break;
                            }
                            else
                            {
                                // Each instant row passed over pushes maxRows past itself, so a
                                // newly opened row never reuses an instant row's number. For
                                // example, when instant rows 0 and 1 both reject the item, maxRows
                                // becomes 2 and the item lands on row 2 unless a released row is
                                // waiting.
                                maxRows = Math.Max(maxRows, row.RowIndex + 1);
                            }
                        }

                        if (!rowIsFound)
                        {
                            // No row has been released in this run, so the item opens the next row
                            // number.
                            if (freeRowIndexes.Count == 0)
                            {
                                el.RowIndex = maxRows;
                            }
                            else // Reuse old row
                            {
                                // The lowest released row is reused. Example with no instants,
                                // assuming edges come in time order: A from 0 to 10 takes row 0
                                // and B from 5 to 15 takes row 1. A then ends and releases row 0,
                                // so C from 12 to 20 takes row 0 instead of opening row 2.
                                el.RowIndex = freeRowIndexes.Min();
                                freeRowIndexes.Remove(el.RowIndex);
                            }
                        }
                    }

                    // For a zero-duration item, this is where its precomputed row widens the run's
                    // row count; for a ranged item, it records any newly opened row.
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
                            instantItemsRows[el.RowIndex].IsFree = true;
                        }
                        else
                        {
                            freeRowIndexes.Add(el.RowIndex);
                        }
                    }

                    // The run closes when its last open item ends, and that item's End becomes the
                    // group end. The list is copied because itemList is cleared right after.
                    // maxRows and the reuse list restart, so the next run numbers its rows from
                    // zero.
                    if (resCount == 0)
                    {
                        groupEndTicks = el.End.Ticks;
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
            // Uses the same edge sweep as the default order, but only to find runs of overlapping
            // items. Rows are chosen later, in AddGroupCustomOrder, once per closed run and in
            // OriginalIndex order. newGroupStarted takes the place of the maxRows test from the
            // default path for spotting the first start edge of a run.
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
                    // Index numbering matches the default path: start-edge order across all runs
                    // of this call.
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
                    // When the open count drops to zero, the collected run is laid out and stored.
                    // A copy is passed because itemList is cleared for the next run.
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

        private static List<RowData> GenerateInstantItemsRows(List<TimelineDataItem> items, TimeSpan minimumItemGap)
        {
            // Stacks zero-duration items into rows of their own before any ranged item is placed.
            // Instants are taken in start order, and each goes to the lowest row whose last
            // instant is at or before its own start minus the gap, or else to a new row. Example
            // with a one-hour gap: instants at 10:00, 10:30 and 11:30 go to rows 0, 1 and 0,
            // because 9:30 is earlier than 10:00 but 10:30 is not.
            var rows = new List<RowData>();
            var instantItems = from item in items
                               where item.Duration == TimeSpan.Zero
                               orderby item.Start
                               select item;

            foreach (TimelineDataItem instantItem in instantItems)
            {
                var rowIndex = 0;
                DateTime prevEdge;

                // A DateTime cannot go below tick zero, so subtracting a gap larger than the start
                // would throw. In that case prevEdge becomes DateTime.MinValue. For example, a
                // start of 100 ticks with a gap of 1000 ticks skips every row whose last
                // breakpoint is later than the minimum date.
                if (instantItem.Start.Ticks - minimumItemGap.Ticks >= 0)
                {
                    prevEdge = instantItem.Start - minimumItemGap;
                }
                else
                {
                    prevEdge = DateTime.MinValue;
                }

                // Rows are scanned from 0 upward. A row is skipped while it holds breakpoints and
                // its latest one is later than prevEdge; because instants arrive in start order,
                // the last breakpoint is the latest. An instant exactly one gap after the row's
                // last instant is accepted, since the test is a strict less-than.
                while (rows.Count > rowIndex &&
                    rows[rowIndex].BreakPoints.IsNotEmpty() &&
                    prevEdge < rows[rowIndex].BreakPoints.Last())
                {
                    rowIndex++;
                }

                // The scan can run one past the end, so a missing row is appended with the next
                // index. Indexes therefore match list positions, which the sweep relies on when it
                // frees rows by index.
                if (rows.Count <= rowIndex)
                {
                    rows.Add(new RowData(rowIndex));
                }

                instantItem.RowIndex = rowIndex;
                rows[rowIndex].BreakPoints.Add(instantItem.Start);
            }

            // BreakRow is called on every row only after all instants are placed, and before any
            // ranged item asks a row through FitItem.
            foreach (RowData row in rows)
            {
                row.BreakRow();
            }

            return rows;
        }

        private static void AddGroup(int rowsCount, List<TimelineDataItem> dataItems, IList<TimelineGroupData> dataGroups, long startTicks, long endTicks)
        {
            // Every item in the run learns how many rows its run uses, and the run is stored
            // together with its tick span.
            if (dataItems != null)
            {
                dataItems.ForEach(row => row.RowsInGroup = rowsCount);
            }
            
            dataGroups.Add(new TimelineGroupData { RowsCount = rowsCount, DataItems = dataItems, StartTicks = startTicks, EndTicks = endTicks });
        }

        private static void AddGroupCustomOrder(List<TimelineDataItem> dataItems, IList<TimelineGroupData> dataGroups, long startTicks, long endTicks, TimeSpan minimumItemGap)
        {
            // Places a run's items in source order rather than by time. Each item goes to the
            // first existing row whose FitItem accepts it; otherwise a new row is opened with the
            // next index. Example: with source order B, A, C, where A overlaps B and C overlaps
            // neither, B opens row 0, A opens row 1, and C returns to row 0 if that row accepts
            // it.
            var rows = new List<RowDataCustomOrder>();
            var indexCounter = 0;
            // OriginalIndex is written in GenerateGroups only when AutoSort is off, which is the
            // only case that reaches this method.
            var orderedDataItems = from item in dataItems
                                   orderby item.OriginalIndex
                                   select item;
            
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
                    // indexCounter equals rows.Count before the add, so row indexes run 0, 1, 2 in
                    // creation order.
                    var newRow = new RowDataCustomOrder(indexCounter++);
                    rows.Add(newRow);
                    fitsInRow = newRow.FitItem(item, minimumItemGap);
                    if (fitsInRow)
                    {
                        item.RowIndex = newRow.RowIndex;
                    }
                }
            }

            // The row count is the number of rows opened. The list passed on is the original one,
            // so the group keeps the start-edge order in which its items were collected.
            AddGroup(rows.Count, dataItems, dataGroups, startTicks, endTicks);
        }

        private static void GenerateCustomRowIndexes(IItemRowIndexGenerator rowIndexGenerator, IEnumerable<TimelineDataItemGroup> headeredGroups)
        {
            // With a generator set, the automatic rows of each key group are replaced. Every item
            // of the group is wrapped in a TimelineRowItem, and the whole list goes to the
            // generator at once. Afterwards every run in that key group gets the same row count:
            // one more than the highest RowIndex across the entire key group. Example: indexes 0,
            // 3 and 1 give every run four rows.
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
                        // The count reads RowIndex from the data items after the generator has
                        // run.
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

        private void GenerateGroups()
        {
            // All three outputs are replaced with fresh empty lists before any check. Every early
            // return therefore leaves an empty layout instead of the previous one, and bindings
            // see new list instances on each run.
            this.DataGroups = new List<TimelineGroupData>();
            this.DataItems = new List<TimelineDataItem>();
            this.GroupedDataItems = new List<TimelineDataItemGroup>();

            // Without a view or a start path, there is nothing to place on the time axis.
            if (this.projectedView == null || string.IsNullOrEmpty(this.StartPath))
            {
                return;
            }

            // The view is read once into a list, and the layout below works on this snapshot.
            List<TimelineDataItem> items = this.projectedView.ToList();
            if (items.Count == 0)
            {
                return;
            }

            // In source-order mode, each item records its position in the view, which
            // AddGroupCustomOrder later sorts by. In automatic mode the value is left untouched.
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
                // Items are split by their group value, and GroupBy yields groups in order of
                // first appearance. If any item has a null group value, grouping is dropped
                // entirely and all items fall into the single unkeyed layout below.
                groupings = items.GroupBy(item => item.Group);
                if (groupings.Any(group => group.Key == null))
                {
                    allGroupsHaveKeys = false;
                }
            }

            // Read once, so both layout strategies and every key group use the same period start
            // and gap.
            long periodStartTicks = this.PeriodStart.Ticks;
            TimeSpan minimumItemGap = this.MinimumItemGap;

            if (this.IsDataGrouped && allGroupsHaveKeys && groupings != null)
            {
                var headeredGroups = new List<TimelineDataItemGroup>();
                foreach (IGrouping<object, TimelineDataItem> grouping in groupings)
                {
                    // Keys are turned into their string form. GetGroupByGroupHeader later finds a
                    // group control by comparing its header with such a string.
                    string groupKey = grouping.Key.ToString();
                    var itemGroup = new TimelineDataItemGroup(groupKey);
                    headeredGroups.Add(itemGroup);

                    List<TimelineDataItem> groupItems = grouping.ToList();
                    IList<TimelineGroupData> dataGroups = itemGroup.DataGroups;
                    // Each key group gets its own runs and row numbering, because the layout
                    // writes into that group's DataGroups and starts rows at zero.
                    if (this.AutoSort)
                    {
                        GenerateGroupsDefaultOrder(groupItems, dataGroups, periodStartTicks, minimumItemGap);
                    }
                    else
                    {
                        GenerateGroupsCustomOrder(groupItems, dataGroups, periodStartTicks, minimumItemGap);
                    }
                }

                // In the grouped case, DataGroups and DataItems stay the empty lists set at the
                // top; only GroupedDataItems carries the layout.
                this.GroupedDataItems = headeredGroups;
            }
            else
            {
                var singleGroupList = new List<TimelineDataItemGroup>();
                // A null key marks the single group used when no grouping applies.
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
                // The flat properties are taken from the single group, so DataGroups is the same
                // list instance the layout filled.
                this.DataGroups = singleGroup.DataGroups;
                this.DataItems = singleGroup.DataItems;
            }

            // Runs for both branches once GroupedDataItems holds the finished layout; without a
            // generator it changes nothing.
            GenerateCustomRowIndexes(this.ItemRowIndexGenerator, this.GroupedDataItems);
        }

        private void ItemsSourcePropertyChanged(IEnumerable newSource)
        {
            // Selection is cleared first, while GroupedDataItems still describes the old source.
            this.ClearSelection();

            if (this.projectedView != null)
            {
                // The old view is unhooked before it is disposed, so it can no longer trigger a
                // rebuild of this control.
                this.projectedView.ItemChanged -= this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged -= this.ProjectedViewCollectionChanged;
                this.projectedView.Dispose();
            }

            // A null source leaves no view, and GenerateGroups then empties the outputs.
            if (newSource == null)
            {
                this.projectedView = null;
            }
            else
            {
                this.projectedView = new TimelineDataView(newSource);
                // Both events lead to a rebuild: ItemChanged for start or duration edits, and
                // CollectionChanged for any change in membership.
                this.projectedView.ItemChanged += this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged += this.ProjectedViewCollectionChanged;
                // The new view receives all current path and tooltip settings before the first
                // layout runs, because the path handlers only forward changes while a view already
                // exists.
                this.ConfigureProjectedView();
            }

            this.GenerateGroups();
        }

        private void ProjectedViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Selections tied to removed or replaced items are dropped before the rebuild, and a
            // reset drops all of them; additions and moves keep the selection. Every collection
            // change of the view rebuilds the layout.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    // OldItems are cast to TimelineDataItem, so the view must report its wrapper
                    // items here, not raw source objects.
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
            // Only edits to an item's start or duration change the layout; other property changes
            // reported by the view are ignored here.
            if (e.PropertyName == "Start" || e.PropertyName == "Duration")
            {
                this.GenerateGroups();
            }
        }

        private void ConfigureProjectedView()
        {
            // Copies every path and tooltip setting, including GroupPath, into the view. This is
            // the only place a new view learns settings made before the source was assigned.
            this.projectedView.StartPath = this.StartPath;
            this.projectedView.DurationPath = this.DurationPath;
            this.projectedView.GroupPath = this.GroupPath;
            this.projectedView.ToolTipPath = this.ToolTipPath;
            this.projectedView.ToolTipTemplate = this.ToolTipTemplate;
            this.projectedView.ToolTipFormat = this.ToolTipFormat;
        }

        private DataTemplateSelector CreateDefaultTemplateSelector()
        {
            // Built with the template values current at construction time; later changes arrive
            // through the template change handlers.
            var selector = new TimelineItemTemplateSelector
            {
                TimelineInstantItemTemplate = this.TimelineInstantItemTemplate,
                TimelineItemTemplate = this.TimelineItemTemplate
            };

            return selector;
        }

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



        private bool IsDataGrouped
        {
            get
            {
                // Any non-empty GroupPath requests grouping. GenerateGroups still falls back to
                // one group when any item has a null group value.
                return !string.IsNullOrEmpty(this.GroupPath);
            }
        }

        /// <summary>
        /// Expands all items
        /// </summary>
        public void ExpandAll()
        {
            // With GroupExpandMode.None nothing is expanded. In Single mode only the group control
            // for the first key group, found through GetFirstGroup, is opened; other modes let the
            // container expand everything. Nothing happens before the template supplies the
            // container.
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
            // Single mode closes the first expanded group control it finds among the children and
            // stops there. Other modes collapse everything through the container, and None does
            // nothing.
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

            // The header is compared by its string form, matching how GenerateGroups turns group
            // keys into strings. groupHeader must not be null, because ToString is called on it.
            // The first control whose Header equals that string is returned, and null is returned
            // when none does.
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
            // Grouping depends on this path, so when a view exists it is updated and the layout is
            // rebuilt. Before that, ConfigureProjectedView applies the path when a source arrives.
            var timeBar = sender as RadTimeline;
            if (timeBar.projectedView != null)
            {
                timeBar.projectedView.GroupPath = timeBar.GroupPath;
                timeBar.GenerateGroups();
            }
        }

        private TimelineItemGroupControl GetFirstGroup()
        {
            // The first entry follows GenerateGroups' order, so in the grouped case it holds the
            // key of the first item in the view. It is null while the layout is empty.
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
            // The CLR event wraps SelectionChangedEvent, so handlers added here are routed-event
            // handlers on this element; RaiseSelectionEvent fires them.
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

        /// <summary>
        /// Read-only, so the selected-items collection created in InitializeSelection is never
        /// swapped out. Callers edit it in place, and its change events drive the mirroring into
        /// the wrapper collection.
        /// </summary>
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

        /// <summary>
        /// Holds the TimelineDataItem wrappers of the selected data and is kept in step with
        /// SelectedItems. Its first entry decides SelectedItem.
        /// </summary>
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

        /// <summary>
        /// Exposes the wrapper collection to other types in the assembly as a plain IList.
        /// </summary>
        internal IList SelectedTimelineItems
        {
            get
            {
                return this.selectedTimelineItems;
            }
        }

        /// <summary>
        /// In Extended mode, decides whether a click toggles one item instead of replacing the
        /// selection, and whether a multi-container change keeps the existing selection.
        /// </summary>
        private static bool IsShortcutKeyDown
        {
            get
            {
                return KeyboardModifiers.IsShortcutKeyDown;
            }
        }

        /// <summary>
        /// Set while one side of the selection is mirrored into the other, or while SelectedItem is
        /// written internally. The change handlers return early while it is set, which stops the
        /// two collections from updating each other in a loop.
        /// </summary>
        private bool IsSelectionHandlingSuspended { get; set; }

        internal void ChangeSelection(TimelineItemControlBase container)
        {
            // A container whose DataContext is not a TimelineDataItem yields null. In Single mode,
            // and in Extended mode without the shortcut key, that clears the selection; in
            // Multiple mode it does nothing.
            TimelineDataItem timelineDataItem = TimelineItemFromContainer(container);
            this.ChangeSelection(timelineDataItem);
        }

        internal void ChangeExtendedSelection(IEnumerable<TimelineItemControlBase> selectedContainers)
        {
            // Notifications are held for the whole change, so mirroring runs once, after both
            // removal and addition. Without the shortcut key, items whose containers are not in
            // the new set are deselected first. With it, the existing selection is kept and the
            // new items are added to it.
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;

            selectedTimelineItems.SuspendNotifications();

            if (!IsShortcutKeyDown)
            {
                this.ClearSelection(selectedContainers);
            }

            selectedTimelineItems.AddRangeDistinct(NewSelectedTimelineItems(selectedContainers));

            selectedTimelineItems.ResumeNotifications();
        }

        internal IList<object> ClearSelection()
        {
            // Removes every selected wrapper and returns the removed items. It works on the live
            // collection, which is why the enumeration helpers walk their lists backwards.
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

            // SelectedItem is coerced to null while selection is disabled, and also when the value
            // is not the DataItem of any item in the current layout. Setting an object that is not
            // in the source therefore leaves SelectedItem null.
            if (!timeBar.IsSelectionEnabled)
            {
                return null;
            }

            // The lookup walks every key group of GroupedDataItems, so a value is kept only while
            // the current layout contains it.
            TimelineDataItem timelineItem = timeBar.TimelineItemFromItem(value);

            // Ensure item is actuallu in the timeline
            return timelineItem != null ? value : null;
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTimeline timeBar = sender as RadTimeline;

            timeBar.SelectedItemChanged(e.NewValue);
        }

        private void InitializeSelection()
        {
            // Two collections are wired in opposite directions. Edits to SelectedItems are checked
            // by SelectedItemsChanging and mirrored into the wrappers by SelectedItemsChanged;
            // edits to the wrappers are mirrored back by SelectedTimelineItemsChanged.
            var selectedItems = new TimelineSelectionChanger<object>();
            selectedItems.CollectionChanging += this.SelectedItemsChanging;
            selectedItems.CollectionChanged += this.SelectedItemsChanged;

            this.SelectedItems = selectedItems;

            this.selectedTimelineItems = new TimelineSelectionChanger<TimelineDataItem>();
            this.selectedTimelineItems.CollectionChanged += this.SelectedTimelineItemsChanged;
        }

        private void IsSelectionEnabledChanged()
        {
            // The check reads SelectedItem, so clearing runs only when it is non-null at the
            // moment selection is turned off.
            if (!this.IsSelectionEnabled && this.SelectedItem != null)
            {
                this.ClearSelection();
            }
        }

        private void SelectionModeChanged()
        {
            // When switching to Single with more than one item selected, every item except
            // SelectedItem is deselected, so what remains matches what SelectedItem already
            // reports.
            if (this.SelectionMode == SelectionMode.Single && this.SelectedItems.Count > 1)
            {
                // Account both Extended and Multiple modes upon change to Single mode
                this.ClearSelection(this.SelectedItem);
            }
        }

        private void SelectedItemChanged(object newItem)
        {
            // When outside code sets SelectedItem, the whole selection is replaced with that item
            // in every mode, and a null or coerced-away value clears it. Internal writes from
            // UpdateSelectedItem are skipped through the suspension flag, which keeps them from
            // collapsing a multiple selection.
            if (this.IsSelectionHandlingSuspended)
            {
                return;
            }

            TimelineDataItem newTimelineItem = this.TimelineItemFromItem(newItem);
            this.SetSingleSelection(newTimelineItem);
        }

        private void SelectedItemsChanging(object sender, CollectionChangingEventArgs e)
        {
            // Changes made while the control mirrors the wrappers into SelectedItems are never
            // vetoed.
            if (this.IsSelectionHandlingSuspended)
            {
                return;
            }

            // Edits are cancelled while selection is disabled. Additions are also cancelled when
            // the item is already present or is not the DataItem of any laid-out item, so
            // SelectedItems holds only distinct timeline data.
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

            // Editing SelectedItems directly is allowed only in Multiple and Extended modes; in
            // Single mode the edit throws InvalidOperationException.
            if (this.SelectionMode == SelectionMode.Single)
            {
                throw new InvalidOperationException("Can only change SelectedItems collection in multiple selection modes. Use SelectedItem in single select modes.");
            }

            // Handling stays suspended from here to the end, so the wrapper change caused here
            // does not come back through SelectedTimelineItemsChanged.
            this.SuspendSelectionHandling();

            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            IList<object> newTimelineItems = new List<object>();
            IList<object> oldTimelineItems = new List<object>();

            // Wrapper notifications are held until the whole edit has been applied.
            selectedTimelineItems.SuspendNotifications();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Additions and removals translate raw items into their wrappers, set
                    // IsSelected as they go, and keep the items the collection actually changed
                    // for the event.
                    newTimelineItems = selectedTimelineItems.AddRangeDistinct(this.NewSelectedTimelineItems(e.NewItems));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    oldTimelineItems = selectedTimelineItems.RemoveRangeDistinct(this.OldSelectedTimelineItems(e.OldItems));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // A replace swaps one item at the index the change reports, deselecting the
                    // old wrapper and selecting the new one.
                    TimelineDataItem newTimelineItem = this.NewSelectedTimelineItem(e.NewItems[0]);
                    TimelineDataItem oldTimelineItem = this.OldSelectedTimelineItem(e.OldItems[0]);

                    oldTimelineItems = new List<object> { oldTimelineItem };

                    newTimelineItems = selectedTimelineItems.ReplaceDistinct(newTimelineItem, oldTimelineItem, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        // A reset rebuilds the wrappers from whatever SelectedItems now holds and
                        // reports only the difference. Example: with wrappers for A and B before,
                        // and SelectedItems holding B and C after, A is reported as removed and C
                        // as added, while B appears in neither list.
                        IList<object> oldSelectedItems = this.ClearSelection();
                        IList<object> newSelectedItems = selectedTimelineItems.AddRangeDistinct(this.NewSelectedTimelineItems(this.SelectedItems));

                        oldTimelineItems = oldSelectedItems.Except(newSelectedItems).ToList();
                        newTimelineItems = newSelectedItems.Except(oldSelectedItems).ToList();
                    }
                    break;
                default:
                    // Move has no case here and throws NotSupportedException.
                    throw new NotSupportedException("Operation is not supported.");
            }

            selectedTimelineItems.ResumeNotifications();

            // SelectedItem follows the first wrapper once the edit is complete.
            this.UpdateSelectedItem();

            // The event carries raw data objects, so the wrappers are mapped back through their
            // DataItem.
            List<object> addedItems = newTimelineItems.Select(timelineItem => ItemFromTimelineItem(timelineItem as TimelineDataItem)).ToList();
            List<object> removedItems = oldTimelineItems.Select(timelineItem => ItemFromTimelineItem(timelineItem as TimelineDataItem)).ToList();

            this.RaiseSelectionEvent(addedItems, removedItems);

            this.ResumeSelectionHandling();
        }

        private void SelectedTimelineItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes the control makes while mirroring are ignored. A wrapper change from a
            // click, a clear or a source change is copied into SelectedItems below.
            if (this.IsSelectionHandlingSuspended)
            {
                return;
            }

            this.SuspendSelectionHandling();

            // Only the collection created by InitializeSelection provides the batching and
            // distinct-edit methods used below.
            TimelineSelectionChanger<object> selectedItems = this.SelectedItems as TimelineSelectionChanger<object>;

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
                    // Additions and removals are mapped to raw DataItem objects; wrappers without
                    // a DataItem are left out.
                    newSelectedItems = selectedItems.AddRangeDistinct(NewSelectedItems(e.NewItems));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    oldSelectedItems = selectedItems.RemoveRangeDistinct(OldSelectedItems(e.OldItems));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // A replace maps both wrappers to their raw objects and swaps them at the same
                    // index in SelectedItems.
                    object newItem = ItemFromTimelineItem(e.NewItems[0] as TimelineDataItem);
                    object oldItem = ItemFromTimelineItem(e.OldItems[0] as TimelineDataItem);

                    oldSelectedItems = new List<object> { oldItem };

                    newSelectedItems = selectedItems.ReplaceDistinct(newItem, oldItem, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        // A reset empties SelectedItems and refills it from every current wrapper,
                        // then reports only what differs between the two sets, as
                        // SelectedItemsChanged does.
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
            // For actions that fill only one side, the other list stays null; RaiseSelectionEvent
            // turns it into an empty list.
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

            // Notifications are suspended and resumed here only when no caller has already
            // suspended them. A clear inside a larger batch, such as the one in
            // SetSingleSelection, therefore does not release that batch early.
            bool isPrevSuspended = selectedTimelineItems.NotificationsSuspended;
            if (!isPrevSuspended)
            {
                selectedTimelineItems.SuspendNotifications();
            }

            // The helper marks each wrapper as not selected as it yields it.
            oldItems = selectedTimelineItems.RemoveRangeDistinct(OldSelectedTimelineItems(itemsToClear));

            if (!isPrevSuspended)
            {
                selectedTimelineItems.ResumeNotifications();
            }

            return oldItems;
        }

        private void ClearSelection(object itemToSkip)
        {
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            // Keeps the wrapper of itemToSkip and removes every other one, within its own
            // notification batch.
            TimelineDataItem timelineItemToSkip = this.TimelineItemFromItem(itemToSkip);
            selectedTimelineItems.SuspendNotifications();
            selectedTimelineItems.RemoveItems(OldSelectedTimelineItems(selectedTimelineItems, timelineItemToSkip));
            selectedTimelineItems.ResumeNotifications();
        }

        private void ClearSelection(TimelineDataItem timelineItemToSkip)
        {
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            // Opens no batch of its own. SetSingleSelection calls it inside a batch and adds the
            // kept item right after, so one notification covers both steps.
            selectedTimelineItems.RemoveItems(OldSelectedTimelineItems(selectedTimelineItems, timelineItemToSkip));
        }

        private void ClearSelection(IEnumerable<TimelineItemControlBase> containersToSkip)
        {
            // Deselects the items whose container is not in containersToSkip. Each check searches
            // the child containers, so the cost grows with both the selection size and the number
            // of containers.
            TimelineSelectionChanger<TimelineDataItem> selectedTimelineItems = this.selectedTimelineItems;
            selectedTimelineItems.RemoveItems(this.OldSelectedTimelineItems(selectedTimelineItems, containersToSkip));
        }

        private void ChangeSelection(TimelineDataItem timelineDataItem)
        {
            // Any mode other than Multiple or Extended is handled as Single.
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
            // The item is flagged before the batch opens. A null item clears the whole selection;
            // otherwise every other item is removed and this one is added, and a single
            // notification follows on resume.
            if (timelineDataItem != null)
            {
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
            // Multiple mode toggles: a selected item is removed and an unselected one is added.
            // Each call raises its own notification because no batch is opened.
            if (timelineDataItem != null)
            {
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
            // In Extended mode, the shortcut key turns a click into a toggle; without it, the
            // click selects only this item.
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
            // SelectedItem is set to the data of the first wrapper, or to null when nothing is
            // selected. It is written under suspension so that SelectedItemChanged does not turn
            // it into a single selection. The comparison skips the write when nothing changed, and
            // the value still passes through CoerceSelectedItem.
            object newSelectedItem = null;
            if (selectedTimelineItems.Count > 0)
            {
                newSelectedItem = ItemFromTimelineItem(selectedTimelineItems[0]);
            }

            this.SuspendSelectionHandling();

            if (this.SelectedItem != newSelectedItem)
            {
                this.SelectedItem = newSelectedItem;
            }

            this.ResumeSelectionHandling();
        }

        private void RaiseSelectionEvent(IList<object> addedItems, IList<object> removedItems)
        {
            // Handlers never receive null lists; a missing side becomes an empty list.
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
            // A null wrapper maps to null; otherwise the raw source object behind the wrapper is
            // returned.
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

            // A container's DataContext is its wrapper; any other context yields null.
            if (container != null && container.DataContext != null)
            {
                timelineItem = container.DataContext as TimelineDataItem;
            }

            return timelineItem;
        }

        private static IEnumerable<TimelineDataItem> NewSelectedTimelineItems(IEnumerable<TimelineItemControlBase> newContainers)
        {
            // Lazy: IsSelected is set only as the caller enumerates, so each item is flagged at
            // the moment it is handed to the collection.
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

        private static IEnumerable<TimelineDataItem> OldSelectedTimelineItems(IList<TimelineDataItem> oldTimelineItems)
        {
            // Walks from the last index down and yields lazily. When the list passed in is the
            // selection itself and the caller removes each yielded item, this order keeps the
            // indexes still to be visited valid.
            for (int i = oldTimelineItems.Count() - 1; i >= 0; --i)
            {
                TimelineDataItem timelineDataItem = oldTimelineItems[i];

                timelineDataItem.IsSelected = false;

                yield return timelineDataItem;
            }
        }

        private static IEnumerable<TimelineDataItem> OldSelectedTimelineItems(IList<TimelineDataItem> oldTimelineItems, TimelineDataItem timelineItemToSkip)
        {
            // Same backward walk, leaving out only the item to keep, which stays selected.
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

        private static IEnumerable<object> OldSelectedItems(IList<object> oldItems)
        {
            // Yields the raw items from last to first, for the same in-place removal reason as the
            // wrapper variants.
            for (int i = oldItems.Count() - 1; i >= 0; --i)
            {
                object item = oldItems[i];

                yield return item;
            }
        }

        private TimelineItemControlBase ContainerFromTimelineItem(TimelineDataItem timelineItem)
        {
            // Searches the child controls of the item container for one whose DataContext equals
            // the wrapper. Returns null before the template is applied, or when no container shows
            // the item.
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

        private TimelineDataItem TimelineItemFromItem(object dataItem)
        {

            // Linear search over every item of every key group, matching the raw object with
            // Equals. The first match wins, and null means the object is not in the current
            // layout.
            foreach (TimelineDataItemGroup group in this.GroupedDataItems)
            {
                foreach (TimelineDataItem item in group.DataItems)
                {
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
            // Null entries are skipped. For every object found in the layout, its wrapper is
            // flagged selected and yielded lazily.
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
            // Returns the flagged wrapper, or null when the item is null or not in the layout.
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
            // Null entries and objects outside the layout are skipped; wrappers that are found are
            // flagged not selected as they are yielded.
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

                if (!containersToSkip.Contains(this.ContainerFromTimelineItem(timelineDataItem)))
                {
                    timelineDataItem.IsSelected = false;

                    yield return timelineDataItem;
                }
            }
        }
        #endregion

        #region Annotations

        internal const int AnnotationZIndex = 300;

        /// <summary>
        /// Template part that hosts annotation controls. Until it is found, new annotations wait in
        /// unattachedAnnotations.
        /// </summary>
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
            // Before the template is applied there is no panel, so the annotation is kept as a
            // logical child of the control and queued for AttachAnnotations. When a panel exists,
            // the annotation joins it at once, gets its template applied, and the panel is asked
            // to measure again so the annotation is placed.
            TimelineAnnotationsPanel panel = this.TimelineAnnotationsPanel;

            if (panel == null)
            {
                this.AddLogicalChild(annotation);
                this.unattachedAnnotations.Add(annotation);
                return;
            }

            this.AttachAnnotation(annotation);

            annotation.ApplyTemplate();

            panel.InvalidateMeasure();
        }

        /// <summary>
        /// Handles the event when the annotation is removed.
        /// </summary>
        /// <param name="annotation">The TimelineAnnotation removed</param>
        internal void OnAnnotationRemoved(TimelineAnnotation annotation)
        {
            // A queued annotation is only dropped from the queue. An attached one leaves the panel
            // and loses its data context, so its path bindings no longer read the source item.
            if (this.TimelineAnnotationsPanel == null)
            {
                this.unattachedAnnotations.Remove(annotation);
                return;
            }

            this.TimelineAnnotationsPanel.Children.Remove(annotation);
            annotation.DataContext = null;
            this.TimelineAnnotationsPanel.InvalidateMeasure();
        }

        private static void AnnotationsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((RadTimeline)sender).AnnotationsSourcePropertyChanged(e.NewValue as IEnumerable, e.OldValue as IEnumerable);
        }

        private static void AnnotationStartPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The path change handlers refresh only annotations already in the panel, through the
            // matching Update method.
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
            // The collection is made writable while this control clears and refills it. It is
            // marked read-only again at the end whenever a source is bound.
            annotations.IsReadOnly = false;
            
            // Clearing discards every current annotation, including any added directly before the
            // source was set.
            annotations.Clear();
            if (oldSource != null)
            {
                // The change handler moves from the old source to the new one, so only the bound
                // collection's changes are mirrored. A source that does not raise collection
                // changes is read once.
                var notifyingItemsSource = oldSource as INotifyCollectionChanged;
                if (notifyingItemsSource != null)
                {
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
            // Each handled action is mirrored while the collection is briefly writable; Move has
            // no case and leaves the annotations as they are. Replace rebuilds only the annotation
            // at NewStartingIndex from the first new item, and Reset rebuilds everything from the
            // sender.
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
                    this.ReplaceAnnotationItem(e.NewItems[0], e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.Annotations.Clear();
                    this.AddAnnotationItems(sender as IEnumerable);
                    break;
            }

            annotations.IsReadOnly = this.AnnotationsSource != null;
        }
        #endregion

        private void AttachAnnotation(TimelineAnnotation annotation)
        {
            // The theme is copied from the timeline before the annotation joins the panel.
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

            // One new annotation per data item, appended in enumeration order.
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
                // Each removed data item must have an annotation, because
                // FindAnnotationFromDataItem uses First.
                TimelineAnnotation annotation = this.FindAnnotationFromDataItem(dataItem);
                annotations.Remove(annotation);
            }
        }

        private void ReplaceAnnotationItem(object dataItem, int index)
        {
            TimelineAnnotation annotation = this.CreateAnnotation(dataItem);
            // The replaced slot gets a fresh annotation built from the new item.
            this.Annotations[index] = annotation;
        }

        private TimelineAnnotation CreateAnnotation(object dataItem)
        {
            var annotation = new TimelineAnnotation();

            // The data context is set first, so the path bindings set next read from this data
            // item.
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
            // Matches DataContext by reference. First throws InvalidOperationException when no
            // annotation shows the item.
            return this.Annotations.Cast<TimelineAnnotation>().Where(child => child.DataContext == dataItem).First();
        }
        
        private void InitializeAnnotations()
        {
            // The queue is created together with the collection, so OnAnnotationAdded can queue
            // from the first addition.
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

            foreach (TimelineAnnotation timelineAnnotation in this.unattachedAnnotations)
            {
                // Removes the logical link made in OnAnnotationAdded before the annotation moves
                // into the panel.
                RemoveLogicalChild(timelineAnnotation);
                this.AttachAnnotation(timelineAnnotation);
            }

            // The queue is emptied once every queued annotation is in the panel.
            this.unattachedAnnotations.Clear();
        }

        private void SetAnnotationStartPath(TimelineAnnotation annotation)
        {
            // Each path property maps to one annotation property through SetAnnotationBinding,
            // using the path as set when the annotation is created or refreshed.
            annotation.SetAnnotationBinding(TimelineAnnotation.StartDateProperty, this.AnnotationStartPath);
        }

        private void SetAnnotationDurationPath(TimelineAnnotation annotation)
        {
            annotation.SetAnnotationBinding(TimelineAnnotation.DurationProperty, this.AnnotationDurationPath);
        }

        private void SetAnnotationZIndexPath(TimelineAnnotation annotation)
        {
            // The z-index path feeds Panel.ZIndex, which orders overlapping annotations inside the
            // panel.
            annotation.SetAnnotationBinding(Panel.ZIndexProperty, this.AnnotationZIndexPath);
        }

        private void SetAnnotationContentPath(TimelineAnnotation annotation)
        {
            annotation.SetAnnotationBinding(TimelineAnnotation.ContentProperty, this.AnnotationContentPath);
        }

        private void SetAnnotationContentTemplate(TimelineAnnotation annotation)
        {
            // The content template is applied as a plain value, not as a binding.
            annotation.SetAnnotationProperty(TimelineAnnotation.ContentTemplateProperty, this.AnnotationContentTemplate);
        }
        
        #endregion

        #region Property Changed Handlers

        private void UpdateAnnotationStartPaths()
        {
            // Only annotations already in the panel are rebound to the new path; queued
            // annotations keep the path they were created with.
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
            // Same walk as UpdateAnnotationStartPaths, applied to the duration binding.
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
            // Same walk, applied to the z-index binding.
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
            // Same walk, applied to the content binding.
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
            // Same walk, reapplying the content template value to each annotation in the panel.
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
