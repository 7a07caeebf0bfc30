namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telerik.Windows.Controls.TimeBar;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a base class for controls that visualize a period of time from the TimeLine.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    [StyleTypedProperty(Property = "SliderStyle", StyleTargetType = typeof(RadSlider))]
    [StyleTypedProperty(Property = "PeriodHeaderStyle", StyleTargetType = typeof(Border))]
    [TemplatePart(Name = "PART_Slider", Type = typeof(RadSlider))]
    [StyleTypedProperty(Property = "GroupPeriodHeaderStyle", StyleTargetType = typeof(Border))]
    public abstract class TimeBarBase : ContentControl, ISupportInitialize
    {
        /// <summary>
        /// Name of the template part looked up in OnApplyTemplate; a template without a RadSlider
        /// under this name leaves Slider null, and the zoom-range callbacks then skip their slider
        /// updates.
        /// </summary>
        private const string SliderPartName = "PART_Slider";

        /// <summary>
        /// Identifies the <see cref="VisiblePeriodChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent VisiblePeriodChangedEvent = EventManager.RegisterRoutedEvent(
            "VisiblePeriodChanged", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(TimeBarBase));


        /// <summary>
        /// Identifies the <see cref="GroupIntervalChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent GroupIntervalChangedEvent = EventManager.RegisterRoutedEvent(
            "GroupIntervalChanged", RoutingStrategy.Bubble, typeof(EventHandler<DrillEventArgs>), typeof(TimeBarBase));


        /// <summary>
        /// Identifies the <see cref="ItemIntervalChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ItemIntervalChangedEvent = EventManager.RegisterRoutedEvent(
            "ItemIntervalChanged", RoutingStrategy.Bubble, typeof(EventHandler<DrillEventArgs>), typeof(TimeBarBase));

        /// <summary>
        /// Identifies the <see cref="ActualVisiblePeriodRange"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ActualVisiblePeriodRangeProperty = DependencyProperty.Register(
            "ActualVisiblePeriodRange", typeof(SelectionRange<DateTime>), typeof(TimeBarBase), new PropertyMetadata(OnActualVisiblePeriodRangeChanged));


        /// <summary>
        /// Identifies the <see cref="ActualMinZoomRange"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ActualMinZoomRangeProperty = DependencyPropertyExtensions.Register(
            "ActualMinZoomRange", typeof(TimeSpan), typeof(TimeBarBase), new FrameworkPropertyMetadata(TimeSpan.Zero, OnActualMinZoomRangePropertyChanged, CoerceActualMinZoomRange));

        /// <summary>
        /// Identifies the <see cref="PeriodEnd"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PeriodEndProperty = DependencyPropertyExtensions.Register(
            "PeriodEnd", typeof(DateTime), typeof(TimeBarBase), new FrameworkPropertyMetadata(DateTime.MinValue, OnPeriodEndPropertyChanged, CoercePeriodEnd));


        /// <summary>
        /// Identifies the <see cref="PeriodStart"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PeriodStartProperty = DependencyPropertyExtensions.Register(
            "PeriodStart", typeof(DateTime), typeof(TimeBarBase), new FrameworkPropertyMetadata(DateTime.MinValue, OnPeriodStartPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="VisiblePeriod"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty VisiblePeriodProperty = DependencyPropertyExtensions.Register(
            "VisiblePeriod", typeof(SelectionRange<DateTime>), typeof(TimeBarBase), new FrameworkPropertyMetadata(default(SelectionRange<DateTime>), OnVisiblePeriodPropertyChanged, CoerceVisiblePeriod));

        /// <summary>
        /// Identifies the <see cref="VisiblePeriodEnd"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty VisiblePeriodEndProperty = DependencyPropertyExtensions.Register(
            "VisiblePeriodEnd", typeof(DateTime), typeof(TimeBarBase), new FrameworkPropertyMetadata(DateTime.MinValue, OnVisiblePeriodEndPropertyChanged, CoerceVisiblePeriodEnd));

        /// <summary>
        /// Identifies the <see cref="VisiblePeriodStart"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty VisiblePeriodStartProperty = DependencyPropertyExtensions.Register(
            "VisiblePeriodStart", typeof(DateTime), typeof(TimeBarBase), new FrameworkPropertyMetadata(DateTime.MinValue, OnVisiblePeriodStartPropertyChanged, CoerceVisiblePeriodStart));

        /// <summary>
        /// Identifies the <see cref="LargeChange"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register(
            "LargeChange", typeof(TimeSpan), typeof(TimeBarBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="SmallChange"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
            "SmallChange", typeof(TimeSpan), typeof(TimeBarBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="MinZoomRange"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MinZoomRangeProperty = DependencyPropertyExtensions.Register(
            "MinZoomRange", typeof(TimeSpan), typeof(TimeBarBase), new PropertyMetadata(TimeSpan.Zero, OnMinZoomRangePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MaxZoomRange"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MaxZoomRangeProperty = DependencyPropertyExtensions.Register(
            "MaxZoomRange", typeof(TimeSpan), typeof(TimeBarBase), new FrameworkPropertyMetadata(TimeSpan.Zero, OnMaxZoomRangePropertyChanged, CoerceMaxZoomRange));

        /// <summary>
        /// Identifies the <see cref="ScrollMode"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty = DependencyProperty.Register(
            "ScrollMode", typeof(ScrollMode), typeof(TimeBarBase), new PropertyMetadata(ScrollMode.ScrollAndZoom));

        /// <summary>
        /// Identifies the <see cref="SpecialSlotsGenerator"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SpecialSlotsGeneratorProperty = DependencyProperty.Register(
            "SpecialSlotsGenerator", typeof(ITimeRangeGenerator), typeof(TimeBarBase), new PropertyMetadata(OnSpecialSlotsGeneratorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SliderStyle"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SliderStyleProperty = DependencyProperty.Register(
            "SliderStyle", typeof(Style), typeof(TimeBarBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="PeriodHeaderStyle"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PeriodHeaderStyleProperty = DependencyProperty.Register(
            "PeriodHeaderStyle", typeof(Style), typeof(TimeBarBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="GroupPeriodHeaderStyle"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty GroupPeriodHeaderStyleProperty = DependencyProperty.Register(
            "GroupPeriodHeaderStyle", typeof(Style), typeof(TimeBarBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Intervals"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty IntervalsProperty;

        /// <summary>
        /// Identifies the <see cref="IntervalGroups"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty IntervalGroupsProperty;

        /// <summary>
        /// Identifies the <see cref="IntervalItems"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty IntervalItemsProperty;

        /// <summary>
        /// Identifies the <see cref="CurrentGroupInterval"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CurrentGroupIntervalProperty;

        /// <summary>
        /// Identifies the <see cref="CurrentItemInterval"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CurrentItemIntervalProperty;

        /// <summary>
        /// Identifies the <see cref="SpecialSlots"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SpecialSlotsProperty;

        /// <summary>
        /// Upper bound, in pixels, for the width the whole period may take when zoomed in;
        /// CoerceActualMinZoomRange derives the shortest allowed visible span from it and the
        /// control's ActualWidth.
        /// </summary>
        internal static readonly int VirtualWidthLimit = 30000;
        /// <summary>
        /// The read-only properties below are registered through private keys, so only this class
        /// can assign them; the public ...Property fields are taken from these keys in the static
        /// constructor.
        /// </summary>
        private static readonly DependencyPropertyKey IntervalsPropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("Intervals", typeof(IntervalCollection), typeof(TimeBarBase), new PropertyMetadata());
        private static readonly DependencyPropertyKey IntervalGroupsPropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("IntervalGroups", typeof(IEnumerable<PeriodSpan>), typeof(TimeBarBase), new PropertyMetadata());
        private static readonly DependencyPropertyKey IntervalItemsPropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("IntervalItems", typeof(IEnumerable<PeriodSpan>), typeof(TimeBarBase), new PropertyMetadata());
        /// <summary>
        /// The group and item interval keys carry change callbacks, so each assignment in
        /// OnViewChanged that actually changes the value raises GroupIntervalChanged or
        /// ItemIntervalChanged.
        /// </summary>
        private static readonly DependencyPropertyKey CurrentGroupIntervalPropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("CurrentGroupInterval", typeof(IntervalBase), typeof(TimeBarBase), new PropertyMetadata(OnCurrentGroupIntervalPropertyChanged));
        private static readonly DependencyPropertyKey CurrentItemIntervalPropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("CurrentItemInterval", typeof(IntervalBase), typeof(TimeBarBase), new PropertyMetadata(OnCurrentItemIntervalPropertyChanged));
        private static readonly DependencyPropertyKey SpecialSlotsPropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("SpecialSlots", typeof(IEnumerable<IPeriodSpan>), typeof(TimeBarBase), new PropertyMetadata());

        /// <summary>
        /// Set when a slider selection change arrives while visible-range notifications are
        /// suspended; ResumeVisibleRangeNotifications checks and clears it.
        /// </summary>
        private bool isVisibleRangeDirty;
        /// <summary>
        /// True from SuspendVisibleRangeNotifications to ResumeVisibleRangeNotifications, which the
        /// slider's drag start and drag completion call.
        /// </summary>
        private bool visibleRangeNotificationsSuspended;

        /// <summary>
        /// Records that VisiblePeriod changed while the event could not be raised (before
        /// initialization or inside SetVisiblePeriod); EndVisiblePeriodInit and SetVisiblePeriod
        /// raise the deferred event once and clear the flag.
        /// </summary>
        private bool isVisiblePeriodChangedEventDirty;
        /// <summary>
        /// True only while SetVisiblePeriod runs, so that its several property writes produce at
        /// most one VisiblePeriodChanged event.
        /// </summary>
        private bool visiblePeriodChangedEventSuspended;

        /// <summary>
        /// Set while CoerceVisiblePeriodStart assigns VisiblePeriod, so
        /// OnVisiblePeriodPropertyChanged does not coerce VisiblePeriodStart again while that
        /// coercion is still running.
        /// </summary>
        private bool isCoercingVisiblePeriodStart;
        /// <summary>
        /// Same guard as the start flag, for the VisiblePeriodEnd coercion.
        /// </summary>
        private bool isCoercingVisiblePeriodEnd;
        /// <summary>
        /// Set while VisiblePeriod is being propagated to its endpoint properties; during that time
        /// the endpoint coercions return the VisiblePeriod endpoints as they are and
        /// OnSliderSelectionChanged ignores incoming selections.
        /// </summary>
        private bool isCoercingVisiblePeriod;

        /// <summary>
        /// Backing store for IntervalDescriptors, rebuilt from Intervals by
        /// SynchronizeIntervalDescriptors; the ViewManager is constructed over this same collection
        /// instance.
        /// </summary>
        private ObservableItemCollection<IntervalDescriptor> intervalDescriptors;
        /// <summary>
        /// Created once in the constructor; its ViewChanged event drives OnViewChanged, which
        /// publishes the current intervals and periods.
        /// </summary>
        private ViewManager viewManager = null;
        /// <summary>
        /// Assigned only through the Slider property so that the drag and selection handlers move
        /// with it.
        /// </summary>
        private RadSlider slider;
        /// <summary>
        /// Last range requested for VisiblePeriod before coercion, captured by CoerceVisiblePeriod.
        /// The endpoint coercions pair a newly set endpoint with the other endpoint of this
        /// request, so that endpoint keeps its requested value rather than its coerced one.
        /// </summary>
        private SelectionRange<DateTime> desiredVisiblePeriod;

        /// <summary>
        /// Initializes static members of the TimeBarBase class.
        /// </summary>
        static TimeBarBase() 
        {
            // The public read-only fields have no initializers and get their values here; the
            // private key fields are already set because static field initializers run before the
            // static constructor body.
            IntervalGroupsProperty = IntervalGroupsPropertyKey.DependencyProperty;
            IntervalItemsProperty = IntervalItemsPropertyKey.DependencyProperty;
            IntervalsProperty = IntervalsPropertyKey.DependencyProperty;
            CurrentGroupIntervalProperty = CurrentGroupIntervalPropertyKey.DependencyProperty;
            CurrentItemIntervalProperty = CurrentItemIntervalPropertyKey.DependencyProperty;
            SpecialSlotsProperty = SpecialSlotsPropertyKey.DependencyProperty;
            // Class command bindings are registered once per type here, so every instance responds
            // to the three expand commands.
            RegisterCommands();
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TimeBarBase),
                new FrameworkPropertyMetadata(typeof(TimeBarBase)));
        }
        
        /// <summary>
        /// Initializes a new instance of the TimeBarBase class.
        /// </summary>
        protected TimeBarBase()
        {
            TelerikLicense.Verify(this);

            // Start with empty collections so IntervalGroups, IntervalItems and SpecialSlots are
            // non-null from construction, before any view has been computed.
            this.IntervalGroups = new RadObservableCollection<PeriodSpan>();
            this.IntervalItems = new RadObservableCollection<PeriodSpan>();
			this.SpecialSlots = new RadObservableCollection<IPeriodSpan>();
            this.intervalDescriptors = new ObservableItemCollection<IntervalDescriptor>();
            // The ViewManager is handed the descriptor collection itself, so
            // SynchronizeIntervalDescriptors later changes what it sees without replacing it.
            this.viewManager = new ViewManager(this.IntervalDescriptors);
            this.viewManager.ViewChanged += this.OnViewChanged;
            // ActualMinZoomRange depends on ActualWidth, so resizes must re-coerce it.
            this.SizeChanged += this.OnSizeChanged;
            // Intervals has no public setter, so this single collection lives as long as the
            // control; IntervalsChanged is attached once here to follow additions and removals.
            var intervals = new IntervalCollection();
            intervals.CollectionChanged += this.IntervalsChanged;
            this.SetValue(IntervalsPropertyKey, intervals);
        }
        
        /// <summary>
        /// Occurs when the VisiblePeriodStart or the VisiblePeriodEnd change.
        /// </summary>
        [Description("Occurs when the VisiblePeriodStart or the VisiblePeriodEnd change.")]
        public event RadRoutedEventHandler VisiblePeriodChanged 
        { 
            // Handlers are kept in the element's routed-event handler store through AddHandler
            // rather than in a delegate field, which lets the event bubble; adding and removing
            // are wrapped in lock(this).
            add
            {
                lock (this)
                {
                    this.AddHandler(VisiblePeriodChangedEvent, value);
                }
            }

            remove
            {
                lock (this)
                {
                    this.RemoveHandler(VisiblePeriodChangedEvent, value);
                }
            }
        }

        /// <summary>
        /// Occurs when the CurrentGroupInterval changes.
        /// </summary>
        [Description("Occurs when the CurrentGroupInterval changes.")]
        public event EventHandler<DrillEventArgs> GroupIntervalChanged 
        { 
            // Raised from OnGroupIntervalChanged, which the CurrentGroupInterval change callback
            // calls with the old and new interval.
            add
            {
                lock (this)
                {
                    this.AddHandler(GroupIntervalChangedEvent, value);
                }
            }

            remove
            {
                lock (this)
                {
                    this.RemoveHandler(GroupIntervalChangedEvent, value);
                }
            }
        }
        /// <summary>
        /// Occurs when the CurrentItemInterval changes.
        /// </summary>
        [Description("Occurs when the CurrentItemInterval changes.")]
        public event EventHandler<DrillEventArgs> ItemIntervalChanged 
        { 
            // Raised from OnItemIntervalChanged, which the CurrentItemInterval change callback
            // calls with the old and new interval.
            add
            {
                lock (this)
                {
                    this.AddHandler(ItemIntervalChangedEvent, value);
                }
            }

            remove
            {
                lock (this)
                {
                    this.RemoveHandler(ItemIntervalChangedEvent, value);
                }
            }
        }
        /// <summary>
        /// Gets the actual visible period range.
        /// </summary>
        [Browsable(false), Description("Gets the actual visible period range.")]
        public SelectionRange<DateTime> ActualVisiblePeriodRange
        {
            get
            {
                return (SelectionRange<DateTime>)this.GetValue(ActualVisiblePeriodRangeProperty);
            }

            // Assigned only at the end of OnVisiblePeriodPropertyChanged, after both endpoint
            // properties are updated; its change callback refreshes SpecialSlots.
            private set
            {
                this.SetValue(ActualVisiblePeriodRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets the actual MinZoomRange.
        /// </summary>
        [Browsable(false), Description("Gets the actual MinZoomRange.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TimeSpan ActualMinZoomRange 
        {
            get 
            {
                return (TimeSpan)this.GetValue(ActualMinZoomRangeProperty);
            }

            // Written from OnMinZoomRangePropertyChanged; CoerceActualMinZoomRange may store the
            // width-based limit instead when the written value is zero or negative.
            private set 
            {
                this.SetValue(ActualMinZoomRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the end of the period that the control visualizes. The PeriodEnd value itself is excluded from the period.
        /// </summary>
        [TypeConverter(typeof(DateTimeTypeConverter))]
        [Category("Period")]
        [Description("Gets or sets the end of the period that the control visualizes. The PeriodEnd value itself is excluded from the period.")]
        public DateTime PeriodEnd 
        {
            get 
            {
                return (DateTime)this.GetValue(PeriodEndProperty);
            }

            // The stored value passes through CoercePeriodEnd, which OnPeriodStartPropertyChanged
            // re-runs whenever the start moves.
            set 
            {
                this.SetValue(PeriodEndProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the start of the period that the control visualizes.
        /// </summary>
        [TypeConverter(typeof(DateTimeTypeConverter))]
        [Category("Period")]
        [Description("Gets or sets the start of the period that the control visualizes.")]
        public DateTime PeriodStart 
        {
            get 
            {
                return (DateTime)this.GetValue(PeriodStartProperty);
            }

            // Has no coercion of its own; its change callback re-coerces PeriodEnd,
            // ActualMinZoomRange and VisiblePeriod in that order.
            set 
            {
                this.SetValue(PeriodStartProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visible period.
        /// </summary>
        [Category("Period")]
        [Description("Gets or sets the visible period.")]
        public SelectionRange<DateTime> VisiblePeriod 
        {
            get
            {
                return (SelectionRange<DateTime>)this.GetValue(VisiblePeriodProperty);
            }

            // A zero-length range is coerced to the whole period, or to MaxZoomRange measured from
            // PeriodStart; see CoerceVisiblePeriod.
            set
            {
                this.SetValue(VisiblePeriodProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the end of the visible period.
        /// </summary>
        [TypeConverter(typeof(DateTimeTypeConverter))]
        [Category("Period")]
        [Description("Gets or sets the end of the visible period.")]
        public DateTime VisiblePeriodEnd
        {
            get 
            {
                return (DateTime)this.GetValue(VisiblePeriodEndProperty);
            }

            // Setting only the end rebuilds VisiblePeriod from the last requested start and this
            // end inside CoerceVisiblePeriodEnd; the value stored is whatever end VisiblePeriod
            // was coerced to.
            set 
            {
                this.SetValue(VisiblePeriodEndProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the start of the visible period.
        /// </summary>
        [TypeConverter(typeof(DateTimeTypeConverter))]
        [Category("Period")]
        [Description("Gets or sets the start of the visible period.")]
        public DateTime VisiblePeriodStart
        {
            get 
            {
                return (DateTime)this.GetValue(VisiblePeriodStartProperty);
            }

            // Setting only the start rebuilds VisiblePeriod from this start and the last requested
            // end; the value stored is the coerced VisiblePeriod start.
            set 
            {
                this.SetValue(VisiblePeriodStartProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the TimeSpan value to add to or subtract from VisiblePeriodStart when the user clicks on the track of the slider.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Behavior")]
        [Browsable(false)]
        [Description("Gets or sets the TimeSpan value to add to or subtract from VisiblePeriodStart when the user clicks on the track of the slider.")]
        public TimeSpan LargeChange
        {
            get
            {
                return (TimeSpan)this.GetValue(LargeChangeProperty);
            }

            // Overwritten by OnViewChanged with the current group interval's MinimumPeriodLength
            // whenever a group descriptor is chosen.
            set
            {
                this.SetValue(LargeChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the TimeSpan value to add to or subtract from VisiblePeriodStart when the user clicks on the increase or decrease handles of the slider. The SmallChange also determines the zoom step.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Category("Behavior")]
        [Description("Gets or sets the TimeSpan value to add to or subtract from VisiblePeriodStart when the user clicks on the increase or decrease handles of the slider. The SmallChange also determines the zoom step.")]
        public TimeSpan SmallChange
        {
            get
            {
                return (TimeSpan)this.GetValue(SmallChangeProperty);
            }

            // Overwritten by OnViewChanged with the current item interval's MinimumPeriodLength;
            // wheel zooming and scrolling step by this value, and CalculateLeftRightStep throws
            // when it is zero or negative.
            set
            {
                this.SetValue(SmallChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum TimeSpan that the control can zoom in to.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the minimum TimeSpan that the control can zoom in to.")]
        public TimeSpan MinZoomRange
        {
            get
            {
                return (TimeSpan)this.GetValue(MinZoomRangeProperty);
            }

            // Copied into ActualMinZoomRange by its change callback; the zoom logic and coercions
            // read ActualMinZoomRange, not this value.
            set
            {
                this.SetValue(MinZoomRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum TimeSpan that the control can zoom out to.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the maximum TimeSpan that the control can zoom out to.")]
        public TimeSpan MaxZoomRange
        {
            get
            {
                return (TimeSpan)this.GetValue(MaxZoomRangeProperty);
            }

            // Zero or negative values are coerced to zero, which the rest of the class treats as
            // no upper limit; positive values below ActualMinZoomRange are raised to it.
            set
            {
                this.SetValue(MaxZoomRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines how manipulation input influences the horizontal scrolling and zooming behavior of the control.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets a value that determines how manipulation input influences the horizontal scrolling and zooming behavior of the control.")]
        public ScrollMode ScrollMode
        {
            get
            {
                return (ScrollMode)this.GetValue(ScrollModeProperty);
            }

            // ScrollAndZoom makes the wheel zoom, None disables wheel handling, and any other
            // value makes the wheel scroll; the expand commands are enabled only in ScrollAndZoom.
            set
            {
                this.SetValue(ScrollModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets an ITimeRangeGenerator instance that generates special IPeriodSpan slots for the current VisiblePeriod.
        /// </summary>
        [Category("Common Properties")]
        [Description("Gets or sets an ITimeRangeGenerator instance that generates special IPeriodSpan slots for the current VisiblePeriod.")]
        public ITimeRangeGenerator SpecialSlotsGenerator
        {
            get
            {
                return (ITimeRangeGenerator)this.GetValue(SpecialSlotsGeneratorProperty);
            }

            // Changing it regenerates SpecialSlots for the current ActualVisiblePeriodRange, or
            // replaces them with an empty collection when set to null.
            set
            {
                this.SetValue(SpecialSlotsGeneratorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Style of the RadSlider.
        /// </summary>
        [Description("Gets or sets the Style of the RadSlider.")]
        public Style SliderStyle
        {
            get
            {
                return (Style)this.GetValue(SliderStyleProperty);
            }

            set
            {
                this.SetValue(SliderStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the HeaderStyle for every period item.
        /// </summary>
        [Description("Gets or sets the HeaderStyle for every period item.")]
        public Style PeriodHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(PeriodHeaderStyleProperty);
            }

            set
            {
                this.SetValue(PeriodHeaderStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the HeaderStyle for every group period item.
        /// </summary>
        [Description("Gets or sets the HeaderStyle for every group period item.")]
        public Style GroupPeriodHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(GroupPeriodHeaderStyleProperty);
            }

            set
            {
                this.SetValue(GroupPeriodHeaderStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the intervals.
        /// </summary>
        [Category("Drill Behavior")]
        [Description("A collection of intervals used by the control.")]
        public IntervalCollection Intervals
        {
            get
            {
                return (IntervalCollection)this.GetValue(IntervalsProperty);
            }
        }

        /// <summary>
        /// Gets a collection of PeriodSpans used to generate the group period items.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Gets a collection of PeriodSpans used to generate the group period items.")]
        public IEnumerable<PeriodSpan> IntervalGroups
        {
            get
            {
                return (IEnumerable<PeriodSpan>)this.GetValue(IntervalGroupsProperty);
            }

            // Replaced with a new collection, never mutated here, by OnViewChanged,
            // IntervalsChanged and OnDurationChanged.
            private set
            {
                this.SetValue(IntervalGroupsPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a collection of PeriodSpans used to generate the period items.
        /// </summary>
        [Browsable(false)]
        [Description("Gets a collection of PeriodSpans used to generate the period items.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<PeriodSpan> IntervalItems
        {
            get
            {
                return (IEnumerable<PeriodSpan>)this.GetValue(IntervalItemsProperty);
            }

            // Replaced in the same places as IntervalGroups; with a current item descriptor it
            // holds that descriptor's Periods.
            private set
            {
                this.SetValue(IntervalItemsPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the current group interval.
        /// </summary>
        [Category("Drill Behavior")]
        [Description("Gets the current group interval.")]
        public IntervalBase CurrentGroupInterval
        {
            get
            {
                return (IntervalBase)this.GetValue(CurrentGroupIntervalProperty);
            }

            // Assigned only in OnViewChanged, possibly to null; a change raises
            // GroupIntervalChanged through the key's change callback.
            private set
            {
                this.SetValue(CurrentGroupIntervalPropertyKey, value);
            }
        }
        
        /// <summary>
        /// Gets the current item interval.
        /// </summary>
        [Category("Drill Behavior")]
        [Description("Gets the current item interval.")]
        public IntervalBase CurrentItemInterval
        {
            get
            {
                return (IntervalBase)this.GetValue(CurrentItemIntervalProperty);
            }

            // Assigned only in OnViewChanged; OnMouseWheel does nothing while this is null.
            private set
            {
                this.SetValue(CurrentItemIntervalPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a collection of IPeriodSpans used to generate the special slots.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Gets a collection of IPeriodSpans used to generate the special slots.")]
        public IEnumerable<IPeriodSpan> SpecialSlots
        {
            get
            {
                return (IEnumerable<IPeriodSpan>)this.GetValue(SpecialSlotsProperty);
            }

            // Holds whatever the generator's GetRanges returns for the visible range, or an empty
            // collection when the generator is removed.
            private set
            {
                this.SetValue(SpecialSlotsPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the interval descriptors this control uses to manage its intervals.
        /// </summary>
        internal ObservableItemCollection<IntervalDescriptor> IntervalDescriptors
        {
            get
            {
                return this.intervalDescriptors;
            }
        }

        /// <summary>
        /// The instance created in the constructor; it is never replaced.
        /// </summary>
        internal ViewManager ViewManager
        {
            get
            {
                return this.viewManager;
            }
        }

        internal RadSlider Slider
        {
            get
            {
                return this.slider;
            }

            // Handlers are detached from the previous slider before attaching to the new one, so
            // reapplying the template neither leaves the old slider calling back into this control
            // nor subscribes the same slider twice.
            set
            {
                if (this.slider != null)
                {
                    this.slider.DragStarted -= this.OnSliderDragStarted;
                    this.slider.SelectionChanged -= this.OnSliderSelectionChanged;
                    this.slider.DragCompleted -= this.OnSliderDragCompleted;
                }

                this.slider = value;

                if (this.slider != null)
                {
                    this.slider.DragStarted += this.OnSliderDragStarted;
                    this.slider.SelectionChanged += this.OnSliderSelectionChanged;
                    this.slider.DragCompleted += this.OnSliderDragCompleted;
                }
            }
        }

        /// <summary>
        /// True from the slider's DragStarted to its DragCompleted; OnMouseWheel does nothing while
        /// it is set.
        /// </summary>
        private bool IsDragging
        {
            get;
            set;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast leaves Slider null when the part is missing or is not a RadSlider; the
            // Slider setter moves the event handlers.
            this.Slider = this.GetTemplateChild(SliderPartName) as RadSlider;
        }

        /// <summary>
        /// When overridden in a derived class, signals the object that initialization is complete.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            // Runs after the base EndInit so the control's own steps see the finished
            // initialization state.
            this.EndControlInit();
        }

        /// <summary>
        /// Converts a point inside the control to a DateTime value relative to the timeline.
        /// </summary>
        [Description("Converts a point inside the control to a DateTime value relative to the timeline.")]
        public DateTime ConvertPointToDateTime(Point coordinates)
        {
            // Pixels become ticks by dividing by the view manager's PixelsPerTick, offset from
            // VisiblePeriodStart; if PixelsPerTick is 0.001, X = 100 maps to 100000 ticks (10 ms)
            // after the start. The cast to long drops any fractional tick.
            DateTime date = new DateTime(this.VisiblePeriodStart.Ticks + (long)(coordinates.X / this.viewManager.PixelsPerTick));
            return date;
        }

        /// <summary>
        /// Descriptors are built first, because IntervalsChanged ignores changes before
        /// initialization; ActualMinZoomRange is then recomputed with the final period and width,
        /// which re-coerces MaxZoomRange and VisiblePeriod if it changes; last, any
        /// VisiblePeriodChanged deferred during initialization is raised.
        /// </summary>
        internal virtual void EndControlInit()
        {
            this.SynchronizeIntervalDescriptors();
            this.CoerceValue(ActualMinZoomRangeProperty);
            this.EndVisiblePeriodInit();
        }

        /// <summary>
        /// The minimum zoom scales with the period length, so it is re-coerced before the visible
        /// window, whose coercion reads it; OnDurationChanged then rebuilds interval data. Virtual
        /// so derived controls can extend it.
        /// </summary>
        internal virtual void OnPeriodEndPropertyChanged()
        {
            this.CoerceValue(ActualMinZoomRangeProperty);
            this.CoerceValue(VisiblePeriodProperty);
            this.OnDurationChanged();
        }
        
        internal virtual void OnPeriodStartPropertyChanged()
        {
            // PeriodEnd is coerced first because CoercePeriodEnd reads PeriodStart; the minimum
            // zoom and the visible window follow, as for an end change.
            this.CoerceValue(PeriodEndProperty);
            this.CoerceValue(ActualMinZoomRangeProperty);
            this.CoerceValue(VisiblePeriodProperty);
            this.OnDurationChanged();
        }

        internal void EndVisiblePeriodInit()
        {
            // Raises VisiblePeriodChanged once if a change was recorded while the control was not
            // initialized or the event was suspended.
            if (this.isVisiblePeriodChangedEventDirty)
            {
                this.isVisiblePeriodChangedEventDirty = false;
                this.OnVisiblePeriodChanged();
            }
        }

        internal virtual void OnActualVisiblePeriodRangeChanged()
        {
            // Virtual hook from ActualVisiblePeriodRange's change callback; the base refreshes
            // SpecialSlots so they follow the visible window.
            this.UpdateSpecialSlots();
        }

        /// <summary>
        /// Rebuilds interval data for a new period: each descriptor gets the new bounds, the
        /// ViewManager's current descriptor choice is cleared, and the view is refreshed.
        /// </summary>
        internal void OnDurationChanged()
        {
            // Does nothing before initialization, where EndControlInit covers this state, or while
            // the period has zero length, for example while both bounds still hold their
            // DateTime.MinValue defaults.
            if (!this.IsInitialized || this.PeriodStart == this.PeriodEnd)
            {
                return;
            }

            var viewManager = this.ViewManager;
            if (viewManager != null)
            {
                // With no interval formats to measure, the published group and item collections
                // are replaced by empty ones before the descriptors are updated.
                if (viewManager.IntervalFormatsToMeasure.Count == 0)
                {
                    this.IntervalGroups = new RadObservableCollection<PeriodSpan>();
                    this.IntervalItems = new RadObservableCollection<PeriodSpan>();
                }

                foreach (var descriptor in this.IntervalDescriptors)
                {
                    descriptor.UpdatePeriodRange(this.PeriodStart, this.PeriodEnd);
                }

                // Cleared so the following refresh chooses the group and item descriptors again
                // for the new period.
                viewManager.ClearCurrentDescriptors();

                // When either bound sits at DateTime.MinValue or DateTime.MaxValue (MinValue is
                // the properties' default), the ViewManager is asked through RequestRefreshView
                // instead of refreshing immediately with RefreshView.
                if (this.PeriodEnd == DateTime.MinValue || 
                    this.PeriodEnd == DateTime.MaxValue ||
                    this.PeriodStart == DateTime.MinValue ||
                    this.PeriodStart == DateTime.MaxValue)
                {
                    viewManager.RequestRefreshView();
                    return;
                }
                    
                viewManager.RefreshView();
            }
        }

        /// <summary>
        /// Called on slider drag start; while suspended, OnSliderSelectionChanged only marks the
        /// range dirty instead of moving VisiblePeriod.
        /// </summary>
        internal void SuspendVisibleRangeNotifications()
        {
            this.visibleRangeNotificationsSuspended = true;
        }

        internal void ResumeVisibleRangeNotifications()
        {
            // The flag is cleared before anything is applied, so calls made from here are not
            // treated as suspended.
            this.visibleRangeNotificationsSuspended = false;

            // Only when a selection change was skipped during the suspension is
            // ActualVisiblePeriodRange re-applied through SetVisiblePeriod.
            if (this.isVisibleRangeDirty)
            {
                this.isVisibleRangeDirty = false;
                this.SetVisiblePeriod(this.ActualVisiblePeriodRange);
            }
        }

        internal void SynchronizeIntervalDescriptors()
        {
            // Notifications are suspended across the clear and the adds so the ViewManager, which
            // watches this collection, is not told about each step.
            this.IntervalDescriptors.SuspendNotifications();
            this.IntervalDescriptors.Clear();
            // Duplicates under IntervalEqualityComparer are dropped, so two equal intervals in
            // Intervals yield one descriptor; each new descriptor receives the current period
            // bounds.
            var intervals = this.Intervals.Distinct(new IntervalEqualityComparer());
            foreach (IntervalBase interval in intervals)
            {
                IntervalDescriptor descriptor = new IntervalDescriptor(interval);
                descriptor.UpdatePeriodRange(this.PeriodStart, this.PeriodEnd);
                this.IntervalDescriptors.Add(descriptor);
            }

            this.IntervalDescriptors.ResumeNotifications();
        }

        internal void SetVisiblePeriod(DateTime visiblePeriodStart, DateTime visiblePeriodEnd)
        {
            // Convenience overload; all the coercion and event handling is in the range overload.
            this.SetVisiblePeriod(new SelectionRange<DateTime>(visiblePeriodStart, visiblePeriodEnd));
        }

        /// <summary>
        /// Registers a CommandBinding 
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="executed">The event handler triggered when the command is executed.</param>
        /// <param name="canExecute">The event handler triggered to determine whether the command can execute.</param>
        protected static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            // Bindings are registered on the TimeBarBase type, so they apply to every instance,
            // derived controls included.
            CommandManager.RegisterClassCommandBinding(typeof(TimeBarBase), new CommandBinding(command, executed, canExecute));
        }

        /// <summary>
        /// Invoked when an unhandled System.Windows.UIElement.MouseWheel attached event
        /// reaches an element in its route that is derived from this class.
        /// </summary>
        /// <param name="e">Event data for the System.Windows.Input.MouseWheelEventArgs</param>
        /// <remarks>If you override this in a derived class, you are responsible for handling scenarios where a touch
        /// device generated the wheel event. (It will be fired when two fingers move toward or away from the screen.)</remarks>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // The base handler runs before any of the checks below.
            base.OnMouseWheel(e);

            // Wheel input is ignored while a slider drag is in progress; the drag's skipped range
            // is handled on drag completion.
            if (this.IsDragging)
            {
                return;
            }

            // A zero delta has no direction, a null CurrentItemInterval means OnViewChanged has
            // not published an item interval, and ScrollMode.None disables wheel handling.
            if (e.Delta == 0 || this.CurrentItemInterval == null || this.ScrollMode == ScrollMode.None)
            {
                return;
            }

            Point mousePosition = e.GetPosition(this);
            // The cursor's horizontal fraction of the control width decides how a zoom is split
            // between the two sides; X = 150 on a 600-pixel-wide control gives 0.25. Positions
            // outside the control are clamped to 0 or 1.
            double centerOffsetPercentage = mousePosition.X / this.ActualWidth;
            if (centerOffsetPercentage < 0)
            {
                centerOffsetPercentage = 0;
            }
            else if (centerOffsetPercentage > 1)
            {
                centerOffsetPercentage = 1;
            }

            // Wheel forward zooms in around the cursor in ScrollAndZoom mode and otherwise scrolls
            // toward earlier times; wheel backward zooms out or scrolls toward later times.
            if (e.Delta > 0)
            {
                if (this.ScrollMode == ScrollMode.ScrollAndZoom)
                {
                    this.ZoomIn(centerOffsetPercentage);
                }
                else
                {
                    this.ScrollLeft();
                }
            }
            else if (e.Delta < 0)
            {
                if (this.ScrollMode == ScrollMode.ScrollAndZoom)
                {
                    this.ZoomOut(centerOffsetPercentage);
                }
                else
                {
                    this.ScrollRight();
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(TimeBarBase));
        }

        /// <summary>
        /// Called when [visible period changed].
        /// </summary>
        protected virtual void OnVisiblePeriodChanged()
        {
            // Callers decide when to call this: OnVisiblePeriodPropertyChanged calls it directly
            // only after initialization and outside SetVisiblePeriod, and otherwise defers it
            // through isVisiblePeriodChangedEventDirty.
            this.RaiseEvent(new RadRoutedEventArgs(VisiblePeriodChangedEvent));
        }

        /// <summary>
        /// Called when [current group interval changed].
        /// </summary>
        /// <param name="oldInterval">The old interval.</param>
        /// <param name="newInterval">The new interval.</param>
        protected virtual void OnGroupIntervalChanged(IntervalBase oldInterval, IntervalBase newInterval)
        {
            // oldInterval and newInterval may be null, since OnViewChanged sets the current
            // interval to null when no descriptor is chosen.
            this.RaiseEvent(new DrillEventArgs(GroupIntervalChangedEvent, oldInterval, newInterval));
        }

        /// <summary>
        /// Called when [current item interval changed].
        /// </summary>
        /// <param name="oldInterval">The old interval.</param>
        /// <param name="newInterval">The new interval.</param>
        protected virtual void OnItemIntervalChanged(IntervalBase oldInterval, IntervalBase newInterval)
        {
            this.RaiseEvent(new DrillEventArgs(ItemIntervalChangedEvent, oldInterval, newInterval));
        }

        /// <summary>
        /// Handles the SelectionChanged event of the slider.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A RadRoutedEventArgs that contains the event data.</param>
        protected virtual void OnSliderSelectionChanged(object sender, RadRoutedEventArgs e)
        {
            // Ignored while this control is itself propagating VisiblePeriod, and before
            // initialization.
            if (this.isCoercingVisiblePeriod || !this.IsInitialized)
            {
                return;
            }

            // During a drag only the dirty flag is recorded; ResumeVisibleRangeNotifications acts
            // on it on drag completion.
            if (this.visibleRangeNotificationsSuspended)
            {
                this.isVisibleRangeDirty = true;
                return;
            }


            var slider = (sender as RadSlider);
            // The slider's range limits are set in ticks elsewhere in this class; its selection
            // endpoints are turned into dates and go through SetVisiblePeriod, so slider input is
            // coerced like any other request.
            SelectionRange<double> sliderSelectionRange = slider.Selection;

            DateTime visiblePeriodStart = sliderSelectionRange.Start.ToDateTime();
            DateTime visiblePeriodEnd = sliderSelectionRange.End.ToDateTime();

            this.SetVisiblePeriod(visiblePeriodStart, visiblePeriodEnd);
        }

        /// <summary>
        /// A positive request is kept. Otherwise the minimum is PeriodLength × ActualWidth /
        /// VirtualWidthLimit ticks, the shortest window at which the whole period would span
        /// VirtualWidthLimit pixels, and the larger of the request and this limit is returned.
        /// Example: a 50-day period on a 600-pixel control gives 50 × 600 / 30000 = 1 day.
        /// </summary>
        private static object CoerceActualMinZoomRange(DependencyObject sender, object desiredActualMinZoomRange)
        {
            var tbb = sender as TimeBarBase;
            var actualMinZoomRange = (TimeSpan)desiredActualMinZoomRange;

            if (actualMinZoomRange > TimeSpan.Zero)
            {
                return actualMinZoomRange;
            }

            DateTime periodStart = tbb.PeriodStart;
            DateTime periodEnd = tbb.PeriodEnd;
            double controlWidth = tbb.ActualWidth;

            long ticks = (periodEnd - periodStart).Ticks;
            // The tick count is multiplied as a double and Convert.ToInt64 rounds the result to
            // the nearest tick.
            long limitMinZoomRange = Convert.ToInt64(ticks * controlWidth / TimeBarBase.VirtualWidthLimit);
            if (actualMinZoomRange.Ticks < limitMinZoomRange)
            {
                return new TimeSpan(limitMinZoomRange);
            }

            return actualMinZoomRange;
        }

        /// <summary>
        /// Zero or negative means no maximum and is normalized to zero; a positive maximum below
        /// ActualMinZoomRange is raised to it, e.g. a 2-hour maximum with a 3-hour actual minimum
        /// stores 3 hours. OnActualMinZoomRangePropertyChanged re-runs this when the minimum
        /// changes.
        /// </summary>
        private static object CoerceMaxZoomRange(DependencyObject sender, object desiredMaxZoomRange)
        {
            var tbb = sender as TimeBarBase;
            var maxZoomRange = (TimeSpan)desiredMaxZoomRange;
            var actualMinZoomRange = tbb.ActualMinZoomRange;

            if (maxZoomRange <= TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            if (maxZoomRange < actualMinZoomRange)
            {
                return actualMinZoomRange;
            }

            return maxZoomRange;
        }

        /// <summary>
        /// Bounds the end against the current PeriodStart with CoerceRightBound;
        /// OnPeriodStartPropertyChanged re-runs this when the start moves.
        /// </summary>
        private static object CoercePeriodEnd(DependencyObject sender, object desiredPeriodEnd)
        {
            var tbb = sender as TimeBarBase;
            var periodStart = tbb.PeriodStart;
            var periodEnd = (DateTime)desiredPeriodEnd;

            return periodEnd.CoerceRightBound(periodStart);
        }

        private static object CoerceVisiblePeriod(DependencyObject sender, object desiredVisiblePeriod)
        {
            var tbb = sender as TimeBarBase;
            var periodStart = tbb.PeriodStart;
            var periodEnd = tbb.PeriodEnd;
            var actualMinZoomRange = tbb.ActualMinZoomRange;
            var maxZoomRange = tbb.MaxZoomRange;

            SelectionRange<DateTime> desiredRange = (SelectionRange<DateTime>)desiredVisiblePeriod;
            // The raw request is saved before any coercion so the endpoint coercions can combine a
            // new endpoint with the requested other one.
            tbb.desiredVisiblePeriod = desiredRange;

            // A zero-length request becomes a window from PeriodStart: the whole period, or
            // MaxZoomRange long when a maximum is set, cut at PeriodEnd. Example: a 30-day period
            // with a 7-day MaxZoomRange gives the first 7 days.
            if (desiredRange.End - desiredRange.Start == TimeSpan.Zero)
            {
                DateTime visiblePeriodEnd = periodEnd;
                if (maxZoomRange > TimeSpan.Zero)
                {
                    visiblePeriodEnd = periodStart.Add(maxZoomRange);
                    if (visiblePeriodEnd > periodEnd)
                    {
                        visiblePeriodEnd = periodEnd;
                    }
                }

                return new SelectionRange<DateTime>(periodStart, visiblePeriodEnd);
            }

            // Any other request is fitted by CoerceRightToBounds, which receives the period
            // bounds, ActualMinZoomRange and MaxZoomRange.
            SelectionRange<DateTime> actualVisiblePeriod =
                desiredRange.CoerceRightToBounds(periodStart, periodEnd, actualMinZoomRange, maxZoomRange);

            // An end still at DateTime.MinValue counts as unset and is replaced by PeriodEnd while
            // keeping the fitted start; the next check does the same for an unset start with
            // PeriodStart.
            if (desiredRange.End == DateTime.MinValue)
            {
                return new SelectionRange<DateTime>(actualVisiblePeriod.Start, periodEnd);
            }

            if (desiredRange.Start == DateTime.MinValue)
            {
                return new SelectionRange<DateTime>(periodStart, actualVisiblePeriod.End);
            }

            // If fitting still produced a zero-length window, the whole period is shown.
            if (actualVisiblePeriod.End - actualVisiblePeriod.Start == TimeSpan.Zero)
            {
                return new SelectionRange<DateTime>(periodStart, periodEnd);
            }

            return actualVisiblePeriod;
        }

        /// <summary>
        /// When VisiblePeriodEnd is set on its own (outside VisiblePeriod propagation) and differs
        /// from the last requested end, the request is routed through VisiblePeriod with the last
        /// requested start. The flag stops OnVisiblePeriodPropertyChanged from coercing this
        /// property again meanwhile. On every path the returned value is VisiblePeriod.End, so this
        /// property mirrors the coerced range.
        /// </summary>
        private static object CoerceVisiblePeriodEnd(DependencyObject sender, object desiredVisiblePeriodEnd)
        {
            TimeBarBase tbb = sender as TimeBarBase;
            DateTime visiblePeriodEnd = (DateTime)desiredVisiblePeriodEnd;
            if (!tbb.isCoercingVisiblePeriod && tbb.desiredVisiblePeriod.End != visiblePeriodEnd)
            {
                tbb.isCoercingVisiblePeriodEnd = true;
                tbb.VisiblePeriod = new SelectionRange<DateTime>(tbb.desiredVisiblePeriod.Start, visiblePeriodEnd);
                tbb.isCoercingVisiblePeriodEnd = false;
            }

            return tbb.VisiblePeriod.End;
        }

        /// <summary>
        /// Mirror of CoerceVisiblePeriodEnd for the start: a new start is paired with the last
        /// requested end, and the returned value is always VisiblePeriod.Start.
        /// </summary>
        private static object CoerceVisiblePeriodStart(DependencyObject sender, object desiredVisiblePeriodStart)
        {
            TimeBarBase tbb = sender as TimeBarBase;
            DateTime visiblePeriodStart = (DateTime)desiredVisiblePeriodStart;
            if (!tbb.isCoercingVisiblePeriod && tbb.desiredVisiblePeriod.Start != visiblePeriodStart)
            {
                tbb.isCoercingVisiblePeriodStart = true;
                tbb.VisiblePeriod = new SelectionRange<DateTime>(visiblePeriodStart, tbb.desiredVisiblePeriod.End);
                tbb.isCoercingVisiblePeriodStart = false;
            }

            return tbb.VisiblePeriod.Start;
        }

        /// <summary>
        /// Pushes the new minimum to the slider in ticks, then re-coerces MaxZoomRange, which must
        /// not fall below it, before VisiblePeriod, whose coercion reads both.
        /// </summary>
        private static void OnActualMinZoomRangePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tbb = sender as TimeBarBase;
            var slider = tbb.Slider;

            if (slider != null)
            {
                slider.MinimumRangeSpan = tbb.ActualMinZoomRange.Ticks;
            }

            tbb.CoerceValue(MaxZoomRangeProperty);
            tbb.CoerceValue(VisiblePeriodProperty);
        }

        /// <summary>
        /// ActualMinZoomRange receives the user value; its coercion substitutes the width-based
        /// limit when that value is zero or negative.
        /// </summary>
        private static void OnMinZoomRangePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tbb = sender as TimeBarBase;
            tbb.ActualMinZoomRange = tbb.MinZoomRange;
        }

        /// <summary>
        /// The slider receives the maximum in ticks, or PositiveInfinity when MaxZoomRange is zero
        /// and there is no limit; the visible window is then fitted again.
        /// </summary>
        private static void OnMaxZoomRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tbb = d as TimeBarBase;
            var slider = tbb.Slider;
            if (slider != null)
            {
                slider.MaximumRangeSpan = tbb.MaxZoomRange > TimeSpan.Zero ? tbb.MaxZoomRange.Ticks : double.PositiveInfinity;
            }

            tbb.CoerceValue(VisiblePeriodProperty);
        }

        /// <summary>
        /// This and the following static callbacks only cast the sender and forward to instance
        /// methods, several of them virtual.
        /// </summary>
        private static void OnActualVisiblePeriodRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tbb = sender as TimeBarBase;
            tbb.OnActualVisiblePeriodRangeChanged();
        }

        private static void OnPeriodEndPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;
            tbb.OnPeriodEndPropertyChanged();
        }

        private static void OnPeriodStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;
            tbb.OnPeriodStartPropertyChanged();
        }

        private static void OnVisiblePeriodPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;

            SelectionRange<DateTime> visiblePeriod = tbb.VisiblePeriod;
            SelectionRange<DateTime> oldVisiblePeriod = (SelectionRange<DateTime>)e.OldValue;
            // While this flag is set, the endpoint coercions return the new VisiblePeriod
            // endpoints and slider selection changes are ignored.
            tbb.isCoercingVisiblePeriod = true;

            // The endpoints are written in an order that keeps VisiblePeriodStart ≤
            // VisiblePeriodEnd after each write. Moving wholly forward, e.g. from (1, 2) to (5,
            // 6), the end goes first, through (1, 6); writing the start first would pass through
            // (5, 2). Otherwise the new start is not after the old end, so writing it first, e.g.
            // (5, 6) to (1, 2) through (1, 6), stays ordered.
            if (visiblePeriod.Start > oldVisiblePeriod.End)
            {
                // Skipped when this change came from that property's own coercion, which is still
                // running and returns VisiblePeriod.End itself.
                if (!tbb.isCoercingVisiblePeriodEnd)
                {
                    tbb.CoerceValue(VisiblePeriodEndProperty);
                }

                if (!tbb.isCoercingVisiblePeriodStart)
                {
                    tbb.CoerceValue(VisiblePeriodStartProperty);
                }
            }
            else
            {
                if (!tbb.isCoercingVisiblePeriodStart)
                {
                    tbb.CoerceValue(VisiblePeriodStartProperty);
                }

                if (!tbb.isCoercingVisiblePeriodEnd)
                {
                    tbb.CoerceValue(VisiblePeriodEndProperty);
                }
            }

            // Updated only after both endpoints, and its callback refreshes SpecialSlots for the
            // new window.
            tbb.ActualVisiblePeriodRange = visiblePeriod;
            tbb.isCoercingVisiblePeriod = false;

            // Before initialization or inside SetVisiblePeriod the event is deferred through the
            // dirty flag; EndVisiblePeriodInit or SetVisiblePeriod raises it later.
            if (!tbb.IsInitialized || tbb.visiblePeriodChangedEventSuspended)
            {
                tbb.isVisiblePeriodChangedEventDirty = true;
            }
            else
            {
                tbb.OnVisiblePeriodChanged();
            }
        }

        private static void OnVisiblePeriodEndPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnVisiblePeriodStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnCurrentGroupIntervalPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tbb = sender as TimeBarBase;

            IntervalBase oldInterval = e.OldValue as IntervalBase;
            IntervalBase newInterval = e.NewValue as IntervalBase;

            // Forwarded to the virtual OnGroupIntervalChanged, which raises the routed event.
            tbb.OnGroupIntervalChanged(oldInterval, newInterval);
        }

        private static void OnCurrentItemIntervalPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tbb = sender as TimeBarBase;

            IntervalBase oldInterval = e.OldValue as IntervalBase;
            IntervalBase newInterval = e.NewValue as IntervalBase;

            // Forwarded to the virtual OnItemIntervalChanged, which raises the routed event.
            tbb.OnItemIntervalChanged(oldInterval, newInterval);
        }

        private static void OnSpecialSlotsGeneratorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tbb = sender as TimeBarBase;
            tbb.OnSpecialSlotsGeneratorChanged();
        }

        #region Commands

        private static void RegisterCommands() 
        {
            // Each command gets an executed handler and a can-execute handler; all three
            // can-execute handlers apply the same ScrollAndZoom rule.
            RegisterCommand(RadTimeBarCommands.ExpandVisiblePeriod, OnExpandVisiblePeriodExecuted, OnQueryExpandVisiblePeriodCanExecute);
            RegisterCommand(RadTimeBarCommands.ExpandVisiblePeriodToStart, OnExpandVisiblePeriodToStartExecuted, OnQueryExpandVisiblePeriodToStartCanExecute);
            RegisterCommand(RadTimeBarCommands.ExpandVisiblePeriodToEnd, OnExpandVisiblePeriodToEndExecuted, OnQueryExpandVisiblePeriodToEndCanExecute);
        }

        private static void OnQueryExpandVisiblePeriodCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;

            // Enabled only for a TimeBarBase in ScrollAndZoom mode; any other sender disables the
            // command.
            e.CanExecute = tbb != null && tbb.ScrollMode == ScrollMode.ScrollAndZoom;
        }

        private static void OnQueryExpandVisiblePeriodToStartCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;

            e.CanExecute = tbb != null && tbb.ScrollMode == ScrollMode.ScrollAndZoom;
        }

        private static void OnQueryExpandVisiblePeriodToEndCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;
            
            e.CanExecute = tbb != null && tbb.ScrollMode == ScrollMode.ScrollAndZoom;
        }

        /// <summary>
        /// Without a MaxZoomRange the window becomes the whole period; with one, it keeps its start
        /// and grows to exactly MaxZoomRange, e.g. a 2-day window starting on day 3 with a 7-day
        /// maximum becomes days 3 to 10, before the usual coercion.
        /// </summary>
        private static void OnExpandVisiblePeriodExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;

            if (tbb != null)
            {
                DateTime visiblePeriodStart = tbb.PeriodStart;
                DateTime visiblePeriodEnd = tbb.PeriodEnd;

                if (tbb.MaxZoomRange > TimeSpan.Zero)
                {
                    visiblePeriodStart = tbb.VisiblePeriodStart;
                    visiblePeriodEnd = visiblePeriodStart + tbb.MaxZoomRange;
                }

                tbb.SetVisiblePeriod(visiblePeriodStart, visiblePeriodEnd);
            }
        }

        /// <summary>
        /// Keeps the end and moves the start to PeriodStart, or to the end minus MaxZoomRange when
        /// a maximum is set.
        /// </summary>
        private static void OnExpandVisiblePeriodToStartExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;

            if (tbb != null)
            {
                DateTime visiblePeriodStart = tbb.PeriodStart;

                if (tbb.MaxZoomRange > TimeSpan.Zero)
                {
                    visiblePeriodStart = tbb.VisiblePeriodEnd - tbb.MaxZoomRange;
                }

                tbb.SetVisiblePeriod(visiblePeriodStart, tbb.VisiblePeriodEnd);
            }
        }

        /// <summary>
        /// Keeps the start and moves the end to PeriodEnd, or to the start plus MaxZoomRange when a
        /// maximum is set.
        /// </summary>
        private static void OnExpandVisiblePeriodToEndExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TimeBarBase tbb = sender as TimeBarBase;

            if (tbb != null)
            {
                DateTime visiblePeriodEnd = tbb.PeriodEnd;

                if (tbb.MaxZoomRange > TimeSpan.Zero)
                {
                    visiblePeriodEnd = tbb.VisiblePeriodStart + tbb.MaxZoomRange;
                }

                tbb.SetVisiblePeriod(tbb.VisiblePeriodStart, visiblePeriodEnd);
            }
        }

        #endregion

        private static void CalculateLeftRightStep(TimeSpan step, double centerOffsetPercentage, out TimeSpan leftStep, out TimeSpan rightStep)
        {
            // A zero or negative step throws ArgumentException, so SmallChange must be positive
            // for any wheel zoom.
            if (step <= TimeSpan.Zero)
            {
                throw new ArgumentException("step should be largen than Zero");
            }

            // The total change is twice the step, split in proportion to the cursor fraction.
            // Example: a 1-hour step at fraction 0.25 gives 2 hours in total, 30 minutes on the
            // left and 90 on the right. Because the left share equals that fraction of the total,
            // the time under the cursor keeps the same fraction of the window after the zoom.
            long fullStep = step.Ticks * 2;
            long leftStepTicks = Convert.ToInt64(fullStep * centerOffsetPercentage);
            long rightStepTicks = fullStep - leftStepTicks;

            leftStep = TimeSpan.FromTicks(leftStepTicks);
            rightStep = TimeSpan.FromTicks(rightStepTicks);
        }

        /// <summary>
        /// Writes VisiblePeriod first, which coerces the request, then writes the endpoints under
        /// isCoercingVisiblePeriod so their coercions return the coerced VisiblePeriod endpoints
        /// rather than the raw ones. With the event suspended, OnVisiblePeriodPropertyChanged only
        /// marks it dirty, and a single VisiblePeriodChanged is raised at the end.
        /// </summary>
        private void SetVisiblePeriod(SelectionRange<DateTime> visiblePeriod)
        {
            this.visiblePeriodChangedEventSuspended = true;
            this.VisiblePeriod = visiblePeriod;
            this.isCoercingVisiblePeriod = true;
            this.VisiblePeriodStart = visiblePeriod.Start;
            this.VisiblePeriodEnd = visiblePeriod.End;
            this.isCoercingVisiblePeriod = false;
            this.visiblePeriodChangedEventSuspended = false;

            if (this.isVisiblePeriodChangedEventDirty)
            {
                this.isVisiblePeriodChangedEventDirty = false;
                this.OnVisiblePeriodChanged();
            }
        }

        private void IntervalsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes before initialization are ignored because EndControlInit builds the
            // descriptors then.
            if (!this.IsInitialized)
            {
                return;
            }

            // After initialization the published group and item collections are reset to empty and
            // the descriptors are rebuilt from the current Intervals.
            this.IntervalGroups = new RadObservableCollection<PeriodSpan>();
            this.IntervalItems = new RadObservableCollection<PeriodSpan>();
            this.SynchronizeIntervalDescriptors();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A change in ActualMinZoomRange here cascades through its callback to MaxZoomRange
            // and VisiblePeriod.
            this.CoerceValue(ActualMinZoomRangeProperty);
        }

        private void OnSliderDragStarted(object sender, RadDragStartedEventArgs e)
        {
            this.IsDragging = true;
            // From here until drag completion, slider selections only mark the range dirty and
            // wheel input is ignored.
            this.SuspendVisibleRangeNotifications();
        }

        private void OnSliderDragCompleted(object sender, RadDragCompletedEventArgs e)
        {
            this.IsDragging = false;
            // Clearing IsDragging re-enables wheel input; resuming applies a range if selection
            // changes were skipped.
            this.ResumeVisibleRangeNotifications();
        }

        private void OnViewChanged(object sender, EventArgs e)
        {
            // The item descriptor sets IntervalItems, CurrentItemInterval and SmallChange, the
            // wheel zoom and scroll step, from its interval's MinimumPeriodLength.
            if (this.ViewManager.CurrentItemDescriptor != null)
            {
                this.IntervalItems = this.ViewManager.CurrentItemDescriptor.Periods;
                this.CurrentItemInterval = this.ViewManager.CurrentItemDescriptor.Interval;
                this.SmallChange = this.ViewManager.CurrentItemDescriptor.Interval.MinimumPeriodLength;
            }
            else if (this.IntervalDescriptors.Count == 0)
            {
                this.CurrentItemInterval = null;
                this.IntervalItems = new RadObservableCollection<PeriodSpan>();
            }

            // A missing group descriptor clears group data and returns early; otherwise the group
            // values and LargeChange come from it, as for the item descriptor.
            if (this.ViewManager.CurrentGroupDescriptor == null)
            {
                this.CurrentGroupInterval = null;
                this.IntervalGroups = new RadObservableCollection<PeriodSpan>();
                return;
            }

            this.IntervalGroups = this.ViewManager.CurrentGroupDescriptor.Periods;
            this.CurrentGroupInterval = this.ViewManager.CurrentGroupDescriptor.Interval;
            this.LargeChange = this.ViewManager.CurrentGroupDescriptor.Interval.MinimumPeriodLength;
        }

        /// <summary>
        /// Narrows ActualVisiblePeriodRange by 2 × SmallChange split around the cursor fraction,
        /// never below ActualMinZoomRange.
        /// </summary>
        private void ZoomIn(double centerOffsetPercentage)
        {
            DateTime visiblePeriodEnd = this.ActualVisiblePeriodRange.End;
            DateTime visiblePeriodStart = this.ActualVisiblePeriodRange.Start;

            TimeSpan minZoom = this.ActualMinZoomRange;
            // Already exactly at the minimum, so there is nothing to narrow.
            if (visiblePeriodEnd - visiblePeriodStart == minZoom)
            {
                return;
            }

            TimeSpan stepLeft;
            TimeSpan stepRight;
            TimeBarBase.CalculateLeftRightStep(this.SmallChange, centerOffsetPercentage, out stepLeft, out stepRight);

            DateTime newVisiblePeriodStart = visiblePeriodStart.Add(stepLeft);
            DateTime newVisiblePeriodEnd = visiblePeriodEnd.Subtract(stepRight);

            // If the full step overshoots the minimum, the step is cut to half the remaining slack
            // so the window lands on the minimum. Example: a 10-hour window, 9-hour minimum and
            // 1-hour SmallChange: the full step gives 8 hours, the reduced step is 30 minutes and
            // the window becomes 9 hours.
            if (newVisiblePeriodEnd - newVisiblePeriodStart < minZoom)
            {
                // Integer halving rounds down, so an odd slack leaves the window one tick above
                // the minimum; a window already shorter than the minimum gives a non-positive step
                // and no zoom.
                TimeSpan reducedStep = TimeSpan.FromTicks((visiblePeriodEnd - visiblePeriodStart - minZoom).Ticks / 2);
                if (reducedStep <= TimeSpan.Zero)
                {
                    return;
                }

                TimeBarBase.CalculateLeftRightStep(reducedStep, centerOffsetPercentage, out stepLeft, out stepRight);
                newVisiblePeriodStart = visiblePeriodStart.Add(stepLeft);
                newVisiblePeriodEnd = visiblePeriodEnd.Subtract(stepRight);
                if (newVisiblePeriodEnd - newVisiblePeriodStart < minZoom)
                {
                    return;
                }
            }

            // The result still goes through VisiblePeriod coercion inside SetVisiblePeriod.
            this.SetVisiblePeriod(newVisiblePeriodStart, newVisiblePeriodEnd);
        }

        /// <summary>
        /// Widens ActualVisiblePeriodRange by 2 × SmallChange split around the cursor fraction,
        /// never beyond a positive MaxZoomRange.
        /// </summary>
        private void ZoomOut(double centerOffsetPercentage)
        {
            DateTime visiblePeriodEnd = this.ActualVisiblePeriodRange.End;
            DateTime visiblePeriodStart = this.ActualVisiblePeriodRange.Start;

            TimeSpan maxZoom = this.MaxZoomRange;
            // With MaxZoomRange zero there is no upper limit, so this check and the capping below
            // are skipped.
            if (maxZoom > TimeSpan.Zero && visiblePeriodEnd - visiblePeriodStart == maxZoom)
            {
                return;
            }

            TimeSpan stepLeft;
            TimeSpan stepRight;
            TimeBarBase.CalculateLeftRightStep(this.SmallChange, centerOffsetPercentage, out stepLeft, out stepRight);

            DateTime newVisiblePeriodStart = visiblePeriodStart.Subtract(stepLeft);
            DateTime newVisiblePeriodEnd = visiblePeriodEnd.Add(stepRight);

            // Same capping as in ZoomIn: the step shrinks to half the room left below
            // MaxZoomRange. Example: a 5-hour window, 6-hour maximum and 1-hour step: the full
            // step gives 7 hours, so the reduced step is 30 minutes and the window becomes 6
            // hours.
            if (maxZoom > TimeSpan.Zero && newVisiblePeriodEnd - newVisiblePeriodStart > maxZoom)
            {
                TimeSpan reducedStep = TimeSpan.FromTicks((maxZoom - (visiblePeriodEnd - visiblePeriodStart)).Ticks / 2);
                if (reducedStep <= TimeSpan.Zero)
                {
                    return;
                }

                TimeBarBase.CalculateLeftRightStep(reducedStep, centerOffsetPercentage, out stepLeft, out stepRight);
                newVisiblePeriodStart = visiblePeriodStart.Subtract(stepLeft);
                newVisiblePeriodEnd = visiblePeriodEnd.Add(stepRight);
                if (newVisiblePeriodEnd - newVisiblePeriodStart > maxZoom)
                {
                    return;
                }
            }

            // Period bounds are not checked here; the widened window goes through VisiblePeriod
            // coercion, which receives PeriodStart and PeriodEnd.
            this.SetVisiblePeriod(newVisiblePeriodStart, newVisiblePeriodEnd);
        }

        /// <summary>
        /// Moves the window earlier by SmallChange while keeping its length; the end is rebuilt
        /// from whatever start CoerceToBounds returns, so the length is kept even when the start is
        /// bounded. Example: 10:00 to 14:00 with a 1-hour step becomes 9:00 to 13:00.
        /// </summary>
        private void ScrollLeft()
        {
            TimeSpan step = this.SmallChange;
            TimeSpan period = this.VisiblePeriodEnd - this.VisiblePeriodStart;
            DateTime newStart = this.VisiblePeriodStart.Subtract(step).CoerceToBounds(this.PeriodStart, this.PeriodEnd);
            DateTime newEnd = newStart.Add(period);
            this.SetVisiblePeriod(newStart, newEnd);
        }

        /// <summary>
        /// Mirror of ScrollLeft: the end moves later by SmallChange through CoerceToBounds and the
        /// start is rebuilt from it, keeping the window's length.
        /// </summary>
        private void ScrollRight()
        {
            TimeSpan step = this.SmallChange;
            TimeSpan period = this.VisiblePeriodEnd - this.VisiblePeriodStart;
            DateTime newEnd = this.VisiblePeriodEnd.Add(step).CoerceToBounds(this.PeriodStart, this.PeriodEnd);
            DateTime newStart = newEnd.Subtract(period);
            this.SetVisiblePeriod(newStart, newEnd);
        }

        /// <summary>
        /// Called when the SpecialSlotGenerator property changes.
        /// </summary>
        private void OnSpecialSlotsGeneratorChanged()
        {
            // A null generator leaves an empty collection instead of null or the old slots.
            if (this.SpecialSlotsGenerator == null)
            {
                this.SpecialSlots = new RadObservableCollection<PeriodSpan>();
                return;
            }

            this.UpdateSpecialSlots();
        }

        #region Special slots

        /// <summary>
        /// Runs whenever ActualVisiblePeriodRange changes and when a non-null generator is set;
        /// with no generator the existing SpecialSlots are left as they are.
        /// </summary>
        private void UpdateSpecialSlots()
        {
            if (this.SpecialSlotsGenerator != null)
            {
                this.SpecialSlots = this.SpecialSlotsGenerator.GetRanges(this.ActualVisiblePeriodRange);
            }
        }

        #endregion
    }
}
