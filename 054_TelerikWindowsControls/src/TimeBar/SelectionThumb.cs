/*
 * Implements a date-range selector with draggable left, center and right thumbs over a time
 * period, keeping a coerced Selection in sync with separate SelectionStart and SelectionEnd
 * properties. Each drag handle snapshots the current dates when dragging starts. It converts pixel
 * deltas into time offsets through the owner RadTimeBar's PixelsPerTick and moves StartDate and
 * EndDate while the drag is in progress. Only on drag completion does it hand the final range to
 * RadTimeBar.SetSelection. When snapping is enabled, a sorted list of interval boundaries drives a
 * preview control and the final snap. Dragging past the parent panel's edge starts a timer that
 * shifts VisiblePeriodRange and the dragged handle together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a SelectionThumb control. It is used on the Timeline which is a part of the RadTimeBar control.
    /// </summary>
    [TemplatePart(Name = "PART_RightHandle", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_LeftHandle", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_CenterHandle", Type = typeof(Thumb))]
    public class SelectionThumb : PeriodSpanControlAdapter, IRangeSelector<DateTime>
    {
        #region Fields

        /// <summary>
        /// These names are passed to GetTemplateChild in OnApplyTemplate. They must match the
        /// TemplatePart attributes and the control template, otherwise the corresponding handle
        /// stays null and its drag events are never hooked.
        /// </summary>
        private const string LeftHandlePartName = "PART_LeftHandle";
        private const string CenterHandlePartName = "PART_CenterHandle";
        private const string RightHandlePartName = "PART_RightHandle";

        /// <summary>
        /// The auto-scroll timer interval is about 33.3 ms (1000 / 30), so the view scrolls roughly
        /// 30 times per second while the pointer is held outside the container.
        /// </summary>
        private const double ScrollDelay = 1000.0 / 30;
        /// <summary>
        /// This is the pixel distance applied on each auto-scroll tick, converted to time by
        /// CalculateDuration. At 30 ticks per second it gives roughly 300 pixels of travel per
        /// second, negated for leftward scrolling.
        /// </summary>
        private const double ScrollStep = 10;

        private Thumb leftHandle;
        private Thumb centerHandle;
        private Thumb rightHandle;

        /// <summary>
        /// Stores the pointer's inside/outside state from the previous MouseMove. OnMouseMove
        /// compares it with the current state, so it reacts only on crossings and not on every
        /// move.
        /// </summary>
        private bool isMouseOutsideContainer;
        /// <summary>
        /// Set from the return value of the last DragDelta move attempt. It is true only when that
        /// step actually changed the coerced dates, and auto-scroll is started only in that case.
        /// </summary>
        private bool shouldScroll;
        /// <summary>
        /// A single timer is shared by both scroll directions. StartTimer hooks ScrollLeft or
        /// ScrollRight to its Tick event, and StopTimer unhooks both.
        /// </summary>
        private DispatcherTimer scrollTimer;

        /// <summary>
        /// Sorted, de-duplicated start and end dates of IntervalGroups and IntervalItems, used by
        /// SnapToInterval's binary search. It stays null until CreateSnapGuideLines first runs, and
        /// SnapToInterval treats null as having nothing to snap to.
        /// </summary>
        private List<DateTime> snapGuideLines;

        /// <summary>
        /// Represents the left datetime that is not coerced by the SelectionPreview control.
        /// </summary>
        private DateTime actualStartDate;

        /// <summary>
        /// Represents the right datetime that is not coerced by the SelectionPreview control.
        /// </summary>
        private DateTime actualEndDate;

        /// <summary>
        /// A cached RadTimeBar ancestor, filled lazily by the TimeBar property.
        /// </summary>
        private RadTimeBar owner;

        /// <summary>
        /// Re-entrancy flags for the coercion protocol. The first two are set while a
        /// SelectionStart or SelectionEnd coercion is writing Selection. isCoercingSelection is set
        /// while OnSelectionPropertyChanged re-coerces the start and end, so those coercions only
        /// mirror Selection instead of writing it again.
        /// </summary>
        private bool isCoercingSelectionStart;
        private bool isCoercingSelectionEnd;
        private bool isCoercingSelection;
        /// <summary>
        /// Holds the last value requested for Selection before coercion, recorded by
        /// CoerceSelection. SelectionStart and SelectionEnd coercions compare against it to detect
        /// a genuinely new start or end.
        /// </summary>
        private SelectionRange<DateTime> desiredSelection;

        #endregion

        #region Dependency Properties

        //// SelectionChanged-Event is Defined as a RoutedEvent
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged",
            RoutingStrategy.Bubble,
            typeof(RadRoutedEventHandler),
            typeof(SelectionThumb));

        //// ScrollStarted-Event is Defined as a RoutedEvent
        public static readonly RoutedEvent ScrollStartedEvent = EventManager.RegisterRoutedEvent(
            "ScrollStarted",
            RoutingStrategy.Bubble,
            typeof(RadRoutedEventHandler),
            typeof(SelectionThumb));

        //// ScrollCompleted-Event is Defined as a RoutedEvent
        public static readonly RoutedEvent ScrollCompletedEvent = EventManager.RegisterRoutedEvent(
            "ScrollCompleted",
            RoutingStrategy.Bubble,
            typeof(RadRoutedEventHandler),
            typeof(SelectionThumb));

        /// <summary>
        /// IntervalGroups, IntervalItems and IsSnapToIntervalEnabled share
        /// OnLevelItemsPropertyChanged. Changing any of them rebuilds the snap guide lines whenever
        /// snapping is on, including the moment snapping is switched on.
        /// </summary>
        public static readonly DependencyProperty IntervalGroupsProperty = DependencyProperty.Register(
            "IntervalGroups",
            typeof(IEnumerable<PeriodSpan>),
            typeof(SelectionThumb),
            new PropertyMetadata(OnLevelItemsPropertyChanged));

        public static readonly DependencyProperty IntervalItemsProperty = DependencyProperty.Register(
            "IntervalItems",
            typeof(IEnumerable<PeriodSpan>),
            typeof(SelectionThumb),
            new PropertyMetadata(OnLevelItemsPropertyChanged));

        public static readonly DependencyProperty IsSnapToIntervalEnabledProperty = DependencyProperty.Register(
            "IsSnapToIntervalEnabled",
            typeof(bool),
            typeof(SelectionThumb),
            new PropertyMetadata(false, OnLevelItemsPropertyChanged));

        /// <summary>
        /// Changing PeriodStart re-coerces PeriodEnd and then Selection, so the selection is always
        /// bounded by the current period.
        /// </summary>
        public static readonly DependencyProperty PeriodStartProperty = DependencyPropertyExtensions.Register(
            "PeriodStart",
            typeof(DateTime),
            typeof(SelectionThumb),
            new FrameworkPropertyMetadata(DateTime.MinValue, OnPeriodStartPropertyChanged));

        /// <summary>
        /// CoercePeriodEnd bounds this value against PeriodStart through CoerceRightBound. A change
        /// re-coerces Selection.
        /// </summary>
        public static readonly DependencyProperty PeriodEndProperty = DependencyPropertyExtensions.Register(
            "PeriodEnd",
            typeof(DateTime),
            typeof(SelectionThumb),
            new FrameworkPropertyMetadata(DateTime.MinValue, OnPeriodEndPropertyChanged, CoercePeriodEnd));

        /// <summary>
        /// This is the authoritative selected range. CoerceSelection clamps it to the period and to
        /// the min/max range. Its change callback pushes the result into SelectionStart,
        /// SelectionEnd, the displayed dates and the SelectionChanged event.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty = DependencyPropertyExtensions.Register(
            "Selection",
            typeof(SelectionRange<DateTime>),
            typeof(SelectionThumb),
            new FrameworkPropertyMetadata(default(SelectionRange<DateTime>), OnSelectionPropertyChanged, CoerceSelection));

        /// <summary>
        /// SelectionStart and SelectionEnd never hold an independent value. Their coercion
        /// callbacks write a requested change into Selection and then return the matching end of
        /// the coerced Selection. Their change callbacks are empty.
        /// </summary>
        public static readonly DependencyProperty SelectionEndProperty = DependencyPropertyExtensions.Register(
            "SelectionEnd",
            typeof(DateTime),
            typeof(SelectionThumb),
            new FrameworkPropertyMetadata(DateTime.MinValue, OnSelectionEndPropertyChanged, CoerceSelectionEnd));

        public static readonly DependencyProperty SelectionStartProperty = DependencyPropertyExtensions.Register(
            "SelectionStart",
            typeof(DateTime),
            typeof(SelectionThumb),
            new FrameworkPropertyMetadata(DateTime.MinValue, OnSelectionStartPropertyChanged, CoerceSelectionStart));

        public static readonly DependencyProperty SelectionPreviewControlProperty = DependencyProperty.Register(
            "SelectionPreviewControl",
            typeof(SelectionThumbPreview),
            typeof(SelectionThumb),
            new PropertyMetadata());

        /// <summary>
        /// Both range limits default to TimeSpan.Zero. Changing either limit re-coerces Selection
        /// through CoerceSelection.
        /// </summary>
        public static readonly DependencyProperty MinSelectionRangeProperty = DependencyPropertyExtensions.Register(
            "MinSelectionRange",
            typeof(TimeSpan),
            typeof(SelectionThumb),
            new FrameworkPropertyMetadata(TimeSpan.Zero, OnMinSelectionRangePropertyChanged));

        public static readonly DependencyProperty MaxSelectionRangeProperty = DependencyPropertyExtensions.Register(
            "MaxSelectionRange",
            typeof(TimeSpan),
            typeof(SelectionThumb),
            new FrameworkPropertyMetadata(TimeSpan.Zero, OnMaxSelectionRangePropertyChanged));

        /// <summary>
        /// This is the range that auto-scroll shifts in TryMoveVisibleRange. It has no change
        /// callback here.
        /// </summary>
        public static readonly DependencyProperty VisiblePeriodRangeProperty = DependencyPropertyExtensions.Register(
            "VisiblePeriodRange",
            typeof(SelectionRange<DateTime>),
            typeof(SelectionThumb),
            new PropertyMetadata());

        /// <summary>
        /// Format item 0 receives StartDate and item 1 receives EndDate minus one tick (see
        /// UpdateTitle). The default prints both as short dates.
        /// </summary>
        public static readonly DependencyProperty TitleFormatStringProperty = DependencyProperty.Register(
            "TitleFormatString",
            typeof(string),
            typeof(SelectionThumb),
            new PropertyMetadata("{0:d} - {1:d}", OnTitleFormatStringPropertyChanged));

        /// <summary>
        /// Title is read-only to callers. Only UpdateTitle writes it, through this key.
        /// </summary>
        private static readonly DependencyPropertyKey TitlePropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "Title",
            typeof(string),
            typeof(SelectionThumb),
            new PropertyMetadata());

        public static readonly DependencyProperty TitleProperty = TitlePropertyKey.DependencyProperty;

        #endregion

        #region .ctor

        /// <summary>
        /// Initializes static members of the <see cref="SelectionThumb"/> class.
        /// </summary>
        static SelectionThumb()
        {
            // Makes the framework look up the default theme style keyed by the SelectionThumb
            // type, which supplies the template containing the three handle parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionThumb), new FrameworkPropertyMetadata(typeof(SelectionThumb)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionThumb"/> class.
        /// </summary>
        public SelectionThumb()
        {
            // The timer is created idle. It only starts from OnMouseLeaveLeft or OnMouseLeaveRight
            // during a qualifying drag.
            this.scrollTimer = new DispatcherTimer();
            this.scrollTimer.Interval = TimeSpan.FromMilliseconds(ScrollDelay);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the Selection changes.
        /// </summary>
        [Description("Occurs when the Selection changes.")]
        public event RadRoutedEventHandler SelectionChanged
        {
            add { lock (this) { this.AddHandler(SelectionChangedEvent, value); } }
            remove { lock (this) { this.RemoveHandler(SelectionChangedEvent, value); } }
        }

        /// <summary>
        /// Occurs when the SelectionThumb starts moving.
        /// </summary>
        [Description("Occurs when the SelectionThumb starts moving.")]
        public event RadRoutedEventHandler ScrollStarted
        {
            add { lock (this) { this.AddHandler(ScrollStartedEvent, value); } }
            remove { lock (this) { this.RemoveHandler(ScrollStartedEvent, value); } }
        }

        /// <summary>
        /// Occurs when the SelectionThumb stops moving.
        /// </summary>
        [Description("Occurs when the SelectionThumb stops moving.")]
        public event RadRoutedEventHandler ScrollCompleted
        {
            add { lock (this) { this.AddHandler(ScrollCompletedEvent, value); } }
            remove { lock (this) { this.RemoveHandler(ScrollCompletedEvent, value); } }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a collection of PeriodSpans used to generate the group period items.
        /// </summary>
        [Description("Gets or sets a collection of PeriodSpans used to generate the group period items.")]
        public IEnumerable<PeriodSpan> IntervalGroups
        {
            get { return (IEnumerable<PeriodSpan>)this.GetValue(IntervalGroupsProperty); }
            set { this.SetValue(IntervalGroupsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a collection of PeriodSpans used to generate the period items.
        /// </summary>
        [Description("Gets or sets a collection of PeriodSpans used to generate the period items.")]
        public IEnumerable<PeriodSpan> IntervalItems
        {
            get { return (IEnumerable<PeriodSpan>)this.GetValue(IntervalItemsProperty); }
            set { this.SetValue(IntervalItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether snapping to intervals is enabled.
        /// </summary>
        [Description("Gets or sets a value that indicates whether snapping to intervals is enabled.")]
        public bool IsSnapToIntervalEnabled
        {
            get { return (bool)this.GetValue(IsSnapToIntervalEnabledProperty); }
            set { this.SetValue(IsSnapToIntervalEnabledProperty, value); }
        }

        /// <summary>
        /// The start of the period that the control visualizes.
        /// </summary>
        [Description("The start of the period that the control visualizes.")]
        public DateTime PeriodStart
        {
            get { return (DateTime)GetValue(PeriodStartProperty); }
            set { SetValue(PeriodStartProperty, value); }
        }

        /// <summary>
        /// The end of the period that the control visualizes.
        /// </summary>
        [Description("The end of the period that the control visualizes.")]
        public DateTime PeriodEnd
        {
            get { return (DateTime)this.GetValue(PeriodEndProperty); }
            set { this.SetValue(PeriodEndProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected period.
        /// </summary>
        [Description("Gets or sets the selected period.")]
        public SelectionRange<DateTime> Selection
        {
            get
            {
                return (SelectionRange<DateTime>)this.GetValue(SelectionProperty);
            }
            set
            {
                this.SetValue(SelectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the end of the selected period.
        /// </summary>
        [Description("Gets or sets the end of the selected period.")]
        public DateTime SelectionEnd
        {
            get { return (DateTime)this.GetValue(SelectionEndProperty); }
            set { this.SetValue(SelectionEndProperty, value); }
        }

        /// <summary>
        /// Gets or sets the start of the selected period.
        /// </summary>
        [Description("Gets or sets the start of the selected period.")]
        public DateTime SelectionStart
        {
            get { return (DateTime)this.GetValue(SelectionStartProperty); }
            set { this.SetValue(SelectionStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum possible Selection
        /// </summary>
        [Description("Gets or sets the minimum possible Selection")]
        public TimeSpan MinSelectionRange
        {
            get { return (TimeSpan)this.GetValue(MinSelectionRangeProperty); }
            set { this.SetValue(MinSelectionRangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum possible Selection
        /// </summary>
        [Description("Gets or sets the maximum possible Selection")]
        public TimeSpan MaxSelectionRange
        {
            get { return (TimeSpan)this.GetValue(MaxSelectionRangeProperty); }
            set { this.SetValue(MaxSelectionRangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SelectionThumbPreview control.
        /// </summary>
        [Description("Gets or sets the SelectionThumbPreview control.")]
        public SelectionThumbPreview SelectionPreviewControl
        {
            get { return (SelectionThumbPreview)this.GetValue(SelectionPreviewControlProperty); }
            set { this.SetValue(SelectionPreviewControlProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visible period range.
        /// </summary>
        [Description("Gets or sets the visible period range.")]
        public SelectionRange<DateTime> VisiblePeriodRange
        {
            get { return (SelectionRange<DateTime>)this.GetValue(VisiblePeriodRangeProperty); }
            set { this.SetValue(VisiblePeriodRangeProperty, value); }
        }

        /// <summary>
        /// Gets the title of the selection.
        /// </summary>
        [Description("Gets the title of the selection.")]
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            private set { this.SetValue(TitlePropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the format string for the selection title.
        /// </summary>
        [Description("Gets or sets the format string for the selection title.")]
        public string TitleFormatString
        {
            get { return (string)this.GetValue(TitleFormatStringProperty); }
            set { this.SetValue(TitleFormatStringProperty, value); }
        }

        #endregion

        #region Non-public properties

        /// <summary>
        /// True while any of the three handles is being dragged. It reads all three handle
        /// properties, so the template parts must be present before it is called.
        /// </summary>
        internal bool IsDragging
        {
            get { return this.LeftHandle.IsDragging || this.CenterHandle.IsDragging || this.RightHandle.IsDragging; }
        }

        /// <summary>
        /// Each handle setter unhooks the drag events from the previous thumb before hooking the
        /// new one. Reapplying the template therefore never leaves stale thumbs wired to this
        /// control or subscribes twice.
        /// </summary>
        private Thumb LeftHandle
        {
            get
            {
                return this.leftHandle;
            }
            set
            {
                if (this.leftHandle != null)
                {
                    this.leftHandle.DragStarted -= this.OnLeftHandleDragStarted;
                    this.leftHandle.DragDelta -= this.OnLeftHandleDragDelta;
                    this.leftHandle.DragCompleted -= this.OnLeftHandleDragCompleted;
                }

                this.leftHandle = value;

                if (this.leftHandle != null)
                {
                    this.leftHandle.DragStarted += this.OnLeftHandleDragStarted;
                    this.leftHandle.DragDelta += this.OnLeftHandleDragDelta;
                    this.leftHandle.DragCompleted += this.OnLeftHandleDragCompleted;
                }
            }
        }

        private Thumb CenterHandle
        {
            get
            {
                return this.centerHandle;
            }
            set
            {
                if (this.centerHandle != null)
                {
                    this.centerHandle.DragStarted -= this.OnCenterHandleDragStarted;
                    this.centerHandle.DragDelta -= this.OnCenterHandleDragDelta;
                    this.centerHandle.DragCompleted -= this.OnCenterHandleDragCompleted;
                }

                this.centerHandle = value;

                if (this.centerHandle != null)
                {
                    this.centerHandle.DragStarted += this.OnCenterHandleDragStarted;
                    this.centerHandle.DragDelta += this.OnCenterHandleDragDelta;
                    this.centerHandle.DragCompleted += this.OnCenterHandleDragCompleted;
                }
            }
        }

        private Thumb RightHandle
        {
            get
            {
                return this.rightHandle;
            }
            set
            {
                if (this.rightHandle != null)
                {
                    this.rightHandle.DragStarted -= this.OnRightHandleDragStarted;
                    this.rightHandle.DragDelta -= this.OnRightHandleDragDelta;
                    this.rightHandle.DragCompleted -= this.OnRightHandleDragCompleted;
                }

                this.rightHandle = value;

                if (this.rightHandle != null)
                {
                    this.rightHandle.DragStarted += this.OnRightHandleDragStarted;
                    this.rightHandle.DragDelta += this.OnRightHandleDragDelta;
                    this.rightHandle.DragCompleted += this.OnRightHandleDragCompleted;
                }
            }
        }

        private Panel Container
        {
            get;
            set;
        }

        /// <summary>
        /// Resolves the nearest RadTimeBar ancestor on first use and caches it. While no ancestor
        /// is found the field stays null, and every call searches again.
        /// </summary>
        private RadTimeBar TimeBar
        {
            get
            {
                if (this.owner == null)
                {
                    this.owner = this.GetParent<RadTimeBar>();
                }

                return this.owner;
            }
        }

        /// <summary>
        /// Returns 0 when there is no owning RadTimeBar. CalculateDuration maps that to a zero
        /// offset, so drags move nothing until the control is inside a time bar.
        /// </summary>
        private double PixelsPerTick
        {
            get
            {
                if (this.TimeBar == null)
                {
                    return 0;
                }

                return this.TimeBar.ViewManager.PixelsPerTick;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The parent Panel serves two purposes. Pointer positions are measured against it to
            // detect leaving its bounds, and InvalidatePanel re-measures it so the new dates are
            // laid out.
            this.Container = this.GetParent<Panel>();

            // The template parts are assigned through the handle properties so their setters swap
            // the drag event subscriptions. A part that is missing or is not a Thumb yields null.
            this.LeftHandle = this.GetTemplateChild(LeftHandlePartName) as Thumb;
            this.CenterHandle = this.GetTemplateChild(CenterHandlePartName) as Thumb;
            this.RightHandle = this.GetTemplateChild(RightHandlePartName) as Thumb;
        }

        /// <summary>
        /// Refreshes Title from StartDate and EndDate after the base class handles the change.
        /// </summary>
        protected override void OnIntervalChanged()
        {
            base.OnIntervalChanged();
            this.UpdateTitle();
        }

        /// <summary>
        /// When the pointer moves over the control, the owning time bar is told the current
        /// Selection is the hovered period. OnMouseLeave clears it again with null.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.TimeBar != null)
            {
                this.TimeBar.ChangeHoveredPeriod(this.Selection);
            }
        }

        /// <summary>
        /// Clears the hovered period on the owning time bar when the pointer leaves the control.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (this.TimeBar != null)
            {
                this.TimeBar.ChangeHoveredPeriod(null);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(SelectionThumb));
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Called when the LeftHandle starts dragging left or right.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragStarted event.</param>
        protected void OnLeftHandleDragStarted(object sender, DragStartedEventArgs e)
        {
            // Each drag starts from the currently displayed dates. It also hooks the private
            // pointer handler that watches for the pointer leaving the container, which is what
            // triggers auto-scroll.
            this.actualEndDate = this.EndDate;
            this.actualStartDate = this.StartDate;
            this.AttachMouseMoveHandler();
        }

        /// <summary>
        /// Called when the CenterHandle starts moving.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragStarted event.</param>
        protected void OnCenterHandleDragStarted(object sender, DragStartedEventArgs e)
        {
            this.actualEndDate = this.EndDate;
            this.actualStartDate = this.StartDate;
            this.AttachMouseMoveHandler();
        }

        /// <summary>
        /// Called when the RightHandle starts dragging left or right.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragStarted event.</param>
        protected void OnRightHandleDragStarted(object sender, DragStartedEventArgs e)
        {
            this.actualEndDate = this.EndDate;
            this.actualStartDate = this.StartDate;
            this.AttachMouseMoveHandler();
        }

        /// <summary>
        /// Called when the LeftHandle moves.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragDelta event.</param>
        protected virtual void OnLeftHandleDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Only the left edge moves in this handler. Its result records whether this step
            // changed anything, which gates auto-scroll when the pointer then leaves the
            // container.
            this.shouldScroll = this.TryMoveLeftHandle(e.HorizontalChange);
        }

        /// <summary>
        /// Called when the CenterHandle moves.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragDelta event.</param>
        protected virtual void OnCenterHandleDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.shouldScroll = this.TryMoveCenterHandle(e.HorizontalChange);
        }

        /// <summary>
        /// Called when the RightHandle moves.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragDelta event.</param>
        protected virtual void OnRightHandleDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.shouldScroll = this.TryMoveRightHandle(e.HorizontalChange);
        }

        /// <summary>
        /// Called when the LeftHandle has finished dragging.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragCompleted event.</param>
        protected void OnLeftHandleDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The auto-scroll timer and the container-leave tracking are shut down before the drop
            // is evaluated, so a pending tick cannot move the dates after release.
            this.StopTimer();
            this.DetachMouseMoveHandler();

            // If the drag was cancelled or the start ended where Selection already starts, the
            // displayed start and its uncoerced copy snap back to Selection.Start. No selection is
            // committed and no event is raised.
            if (e.Canceled || this.StartDate == this.Selection.Start)
            {
                this.HideSelectionPreview();
                this.actualStartDate = this.Selection.Start;
                this.StartDate = this.actualStartDate;
                this.InvalidatePanel();
                return;
            }

            if (this.IsSnapToIntervalEnabled)
            {
                this.HideSelectionPreview();

                // When snapping, the dragged start is moved to the nearest guide line and the
                // range is clamped again with the end fixed. The display then matches the
                // committed value, since the snap may cross a min/max limit.
                SelectionRange<DateTime> range = new SelectionRange<DateTime>(this.SnapToInterval(this.StartDate), this.Selection.End);
                range = range.CoerceLeftToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

                this.actualStartDate = range.Start;
                this.StartDate = this.actualStartDate;

                this.InvalidatePanel();
            }

            // The committed range uses the current Selection.End, because a left-handle drag never
            // moves the end.
            this.SetSelection(this.StartDate, this.Selection.End);
        }

        /// <summary>
        /// Called when the CenterHandle has finished dragging.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragCompleted event.</param>
        protected void OnCenterHandleDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.StopTimer();
            this.DetachMouseMoveHandler();

            // A center drag counts as a no-op only when both dates are back at Selection. In that
            // case both are restored from Selection without committing.
            if (e.Canceled || (this.StartDate == this.Selection.Start && this.EndDate == this.Selection.End))
            {
                this.HideSelectionPreview();
                this.actualStartDate = this.Selection.Start;
                this.StartDate = this.actualStartDate;
                this.actualEndDate = this.Selection.End;
                this.EndDate = this.actualEndDate;
                this.InvalidatePanel();
                return;
            }

            if (this.IsSnapToIntervalEnabled)
            {
                this.HideSelectionPreview();

                // Both ends are snapped independently and then clamped with CoerceRightToBounds.
                // The snapped range may differ in length from the dragged one if the two ends land
                // on guide lines of different spacing.
                SelectionRange<DateTime> range = new SelectionRange<DateTime>(this.SnapToInterval(this.StartDate), this.SnapToInterval(this.EndDate));
                range = range.CoerceRightToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

                this.actualStartDate = range.Start;
                this.StartDate = this.actualStartDate;

                this.actualEndDate = range.End;
                this.EndDate = this.actualEndDate;

                this.InvalidatePanel();
            }

            this.SetSelection(this.StartDate, this.EndDate);

            // After a center drop the pointer is still over the moved selection, so the hovered
            // period is refreshed to the new Selection.
            if (this.TimeBar != null)
            {
                this.TimeBar.ChangeHoveredPeriod(this.Selection);
            }
        }

        /// <summary>
        /// Called when the RightHandle has finished dragging.
        /// </summary>
        /// <param name="sender">Origin of the event that calls this method.</param>
        /// <param name="e">Event arguments for the DragCompleted event.</param>
        protected void OnRightHandleDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.StopTimer();
            this.DetachMouseMoveHandler();

            // This mirrors the left-handle drop for the end date. A cancelled or unchanged drag
            // restores EndDate from Selection.End and commits nothing.
            if (e.Canceled || this.EndDate == this.Selection.End)
            {
                this.HideSelectionPreview();
                this.actualEndDate = this.Selection.End;
                this.EndDate = this.actualEndDate;
                this.InvalidatePanel();
                return;
            }

            if (this.IsSnapToIntervalEnabled)
            {
                this.HideSelectionPreview();

                // The start is taken from Selection.Start and only the end is snapped, then
                // clamped with CoerceRightToBounds.
                SelectionRange<DateTime> range = new SelectionRange<DateTime>(this.Selection.Start, this.SnapToInterval(this.EndDate));
                range = range.CoerceRightToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

                this.actualEndDate = range.End;
                this.EndDate = this.actualEndDate;

                this.InvalidatePanel();
            }

            this.SetSelection(this.Selection.Start, this.EndDate);
        }

        /// <summary>
        /// Raises the SelectionChanged event.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            this.RaiseEvent(new RadRoutedEventArgs(SelectionChangedEvent));
        }

        /// <summary>
        /// Raises the ScrollStarted event.
        /// </summary>
        protected virtual void OnScrollStarted()
        {
            this.RaiseEvent(new RadRoutedEventArgs(ScrollStartedEvent));
        }

        /// <summary>
        /// Called when the scrolling has finished.
        /// </summary>
        protected virtual void OnScrollCompleted()
        {
            this.RaiseEvent(new RadRoutedEventArgs(ScrollCompletedEvent));
        }
        #endregion

        #region Coerce

        /// <summary>
        /// Clamps the requested PeriodEnd against the current PeriodStart using the
        /// CoerceRightBound extension.
        /// </summary>
        private static object CoercePeriodEnd(DependencyObject sender, object desiredPeriodEnd)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            DateTime periodStart = selectionThumb.PeriodStart;
            DateTime periodEnd = (DateTime)desiredPeriodEnd;

            return periodEnd.CoerceRightBound(periodStart);
        }

        /// <summary>
        /// Clamps a requested Selection to PeriodStart–PeriodEnd and to
        /// MinSelectionRange/MaxSelectionRange.
        /// </summary>
        private static object CoerceSelection(DependencyObject sender, object desiredSelection)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            DateTime periodStart = selectionThumb.PeriodStart;
            DateTime periodEnd = selectionThumb.PeriodEnd;
            TimeSpan min = selectionThumb.MinSelectionRange;
            TimeSpan max = selectionThumb.MaxSelectionRange;

            SelectionRange<DateTime> dateRange = (SelectionRange<DateTime>)desiredSelection;
            // The uncoerced request is recorded before clamping. This lets the SelectionStart and
            // SelectionEnd coercions tell whether a value they receive is new.
            selectionThumb.desiredSelection = dateRange;

            // If the request came from a SelectionEnd coercion, the range is adjusted with
            // CoerceLeftToBounds. Every other request, including direct Selection sets, uses
            // CoerceRightToBounds.
            if (selectionThumb.isCoercingSelectionEnd)
            {
                return dateRange.CoerceLeftToBounds(periodStart, periodEnd, min, max);
            }
            else
            {
                return dateRange.CoerceRightToBounds(periodStart, periodEnd, min, max);
            }
        }

        private static object CoerceSelectionEnd(DependencyObject sender, object desiredSelectionEnd)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            DateTime selectionEnd = (DateTime)desiredSelectionEnd;

            // A differing end outside OnSelectionPropertyChanged is treated as a user request.
            // Selection is rebuilt from the last requested start and this end. While the flag is
            // set, OnSelectionPropertyChanged skips re-coercing SelectionEnd, because this call is
            // still on the stack.
            if (!selectionThumb.isCoercingSelection && selectionThumb.desiredSelection.End != selectionEnd)
            {
                selectionThumb.isCoercingSelectionEnd = true;
                selectionThumb.Selection = new SelectionRange<DateTime>(selectionThumb.desiredSelection.Start, selectionEnd);
                selectionThumb.isCoercingSelectionEnd = false;
            }

            // Returns the end of the coerced Selection in every case, so SelectionEnd always
            // mirrors Selection.End even when the requested value was clamped.
            return selectionThumb.Selection.End;
        }

        private static object CoerceSelectionStart(DependencyObject sender, object desiredSelectionStart)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            DateTime selectionStart = (DateTime)desiredSelectionStart;

            // This is the same protocol for the start. The requested start is paired with the last
            // requested end, and the flag stops OnSelectionPropertyChanged from re-entering
            // SelectionStart coercion.
            if (!selectionThumb.isCoercingSelection && selectionThumb.desiredSelection.Start != selectionStart)
            {
                selectionThumb.isCoercingSelectionStart = true;
                selectionThumb.Selection = new SelectionRange<DateTime>(selectionStart, selectionThumb.desiredSelection.End);
                selectionThumb.isCoercingSelectionStart = false;
            }

            return selectionThumb.Selection.Start;
        }

        #endregion

        #region Handle property changes

        /// <summary>
        /// Guide lines are rebuilt only while snapping is on. If snapping is off, an earlier list
        /// stays as it was until snapping is switched on again, which rebuilds it.
        /// </summary>
        private static void OnLevelItemsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;

            if (selectionThumb.IsSnapToIntervalEnabled)
            {
                selectionThumb.CreateSnapGuideLines();
            }
        }

        private static void OnPeriodEndPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            selectionThumb.CoerceValue(SelectionProperty);
        }

        /// <summary>
        /// PeriodEnd is re-coerced before Selection so that the selection coercion reads an end
        /// already clamped against the new start.
        /// </summary>
        private static void OnPeriodStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;

            selectionThumb.CoerceValue(PeriodEndProperty);
            selectionThumb.CoerceValue(SelectionProperty);
        }

        private static void OnSelectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;

            // The flag makes the two coercions below return Selection's start and end without
            // writing Selection again.
            selectionThumb.isCoercingSelection = true;

            // Skipped when this change was triggered by a SelectionStart coercion. That coercion
            // will itself return Selection.Start once Selection has been set.
            if (!selectionThumb.isCoercingSelectionStart)
            {
                selectionThumb.CoerceValue(SelectionStartProperty);
            }

            if (!selectionThumb.isCoercingSelectionEnd)
            {
                selectionThumb.CoerceValue(SelectionEndProperty);
            }

            selectionThumb.isCoercingSelection = false;

            // Both the uncoerced drag baselines and the displayed dates are reset to the new
            // Selection, so a drag that starts later works from the committed range.
            SelectionRange<DateTime> newRange = selectionThumb.Selection;
            selectionThumb.actualEndDate = newRange.End;
            selectionThumb.EndDate = newRange.End;
            selectionThumb.actualStartDate = newRange.Start;
            selectionThumb.StartDate = newRange.Start;

            selectionThumb.InvalidatePanel();
            // SelectionChanged is raised after every Selection change, including changes that come
            // only from re-coercion after a period or range-limit change.
            selectionThumb.OnSelectionChanged();
        }

        private static void OnSelectionEndPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnSelectionStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// A new minimum range can invalidate the current selection, so Selection is re-coerced.
        /// OnMaxSelectionRangePropertyChanged does the same for the maximum.
        /// </summary>
        private static void OnMinSelectionRangePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            selectionThumb.CoerceValue(SelectionProperty);
        }

        private static void OnMaxSelectionRangePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            selectionThumb.CoerceValue(SelectionProperty);
        }

        private static void OnTitleFormatStringPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectionThumb selectionThumb = sender as SelectionThumb;
            selectionThumb.UpdateTitle();
        }

        #endregion

        /// <summary>
        /// Converts a pixel distance into a TimeSpan by dividing it by PixelsPerTick. A zero width
        /// or zero scale returns TimeSpan.Zero, which also avoids a division that would produce
        /// infinity. Negative widths give negative durations.
        /// </summary>
        private TimeSpan CalculateDuration(double width)
        {
            if (width == 0 || this.PixelsPerTick == 0)
            {
                return TimeSpan.Zero;
            }

            // For example, at PixelsPerTick = 1e-9 (one pixel per 1e9 ticks, i.e. 100 seconds), a
            // 10-pixel change gives 1e10 ticks, i.e. 1000 seconds. Convert.ToInt64 rounds the
            // quotient to the nearest tick.
            long ticks = Convert.ToInt64(width / this.PixelsPerTick);
            TimeSpan offsetDuration = new TimeSpan(ticks);

            return offsetDuration;
        }

        /// <summary>
        /// The method group binds to the private two-argument OnMouseMove, not to the protected
        /// override. It only runs while a drag is active and tracks the pointer against the
        /// container.
        /// </summary>
        private void AttachMouseMoveHandler()
        {
            this.MouseMove += this.OnMouseMove;
        }

        private void DetachMouseMoveHandler()
        {
            this.MouseMove -= this.OnMouseMove;
        }

        /// <summary>
        /// Shifts the uncoerced start by the pixel change and clamps the range with the end fixed.
        /// It returns true only if the clamped start moved. That result feeds shouldScroll and is
        /// ignored during auto-scroll.
        /// </summary>
        private bool TryMoveLeftHandle(double horizontalChange)
        {
            TimeSpan offsetDuration = this.CalculateDuration(horizontalChange);

            // The offset is added to actualStartDate, not StartDate. Repeated small deltas then
            // build on the unclamped position rather than on a value a limit has already cut back.
            DateTime desiredStartDate = this.actualStartDate.AddToExtrema(offsetDuration);
            SelectionRange<DateTime> newSelection = new SelectionRange<DateTime>(desiredStartDate, this.EndDate);
            newSelection = newSelection.CoerceLeftToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

            // With snapping on, the preview shows where the start would snap, separately from the
            // smooth handle position. The committed value is only snapped on drag completion.
            if (this.IsSnapToIntervalEnabled)
            {
                SelectionRange<DateTime> snapEventRange = newSelection;
                snapEventRange.Start = this.SnapToInterval(snapEventRange.Start);
                snapEventRange = snapEventRange.CoerceLeftToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

                this.ShowSelectionPreview(snapEventRange.Start, this.EndDate);
            }

            // Nothing is stored when the clamped start is unchanged, for example when it is pinned
            // by a min/max limit. The uncoerced baseline does not advance on such steps.
            if (this.StartDate == newSelection.Start)
            {
                return false;
            }

            this.actualStartDate = desiredStartDate;
            this.StartDate = newSelection.Start;
            this.InvalidatePanel();

            return true;
        }

        /// <summary>
        /// Moves the whole range by the pixel change while keeping the uncoerced span. It clamps
        /// with a method that preserves the range length and returns true only if either displayed
        /// date moved.
        /// </summary>
        private bool TryMoveCenterHandle(double horizontalChange)
        {
            TimeSpan offsetDuration = this.CalculateDuration(horizontalChange);
            // For example, with an uncoerced range of Jan 1 to Jan 8 and an offset of +2 days, the
            // span of 7 days gives a desired range of Jan 3 to Jan 10 before clamping.
            TimeSpan selectionSpan = this.actualEndDate - this.actualStartDate;

            DateTime desiredStartDate = this.actualStartDate.AddToExtrema(offsetDuration);
            DateTime desiredEndDate = desiredStartDate.AddToExtrema(selectionSpan);
            SelectionRange<DateTime> newSelection = new SelectionRange<DateTime>(desiredStartDate, desiredEndDate);
            newSelection = newSelection.CoerceRightToBoundsPreservingRange(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

            if (this.IsSnapToIntervalEnabled)
            {
                SelectionRange<DateTime> snapEventRange = newSelection;
                snapEventRange.Start = this.SnapToInterval(snapEventRange.Start);
                snapEventRange.End = this.SnapToInterval(snapEventRange.End);
                snapEventRange = snapEventRange.CoerceRightToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

                this.ShowSelectionPreview(snapEventRange.Start, snapEventRange.End);
            }

            if (this.StartDate == newSelection.Start && this.EndDate == newSelection.End)
            {
                return false;
            }

            this.actualStartDate = desiredStartDate;
            this.actualEndDate = desiredEndDate;
            this.StartDate = newSelection.Start;
            this.EndDate = newSelection.End;
            this.InvalidatePanel();

            return true;
        }

        /// <summary>
        /// The right-edge counterpart of TryMoveLeftHandle. It shifts actualEndDate by the pixel
        /// change, clamps with the start fixed, previews the snapped end and returns true only if
        /// the displayed end moved.
        /// </summary>
        private bool TryMoveRightHandle(double horizontalChange)
        {
            TimeSpan offsetDuration = this.CalculateDuration(horizontalChange);

            DateTime desiredEndDate = this.actualEndDate.AddToExtrema(offsetDuration);
            SelectionRange<DateTime> newSelection = new SelectionRange<DateTime>(this.StartDate, desiredEndDate);
            newSelection = newSelection.CoerceRightToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

            if (this.IsSnapToIntervalEnabled)
            {
                SelectionRange<DateTime> snapEventRange = newSelection;
                snapEventRange.End = this.SnapToInterval(snapEventRange.End);
                snapEventRange = snapEventRange.CoerceRightToBounds(this.PeriodStart, this.PeriodEnd, this.MinSelectionRange, this.MaxSelectionRange);

                this.ShowSelectionPreview(this.StartDate, snapEventRange.End);
            }

            if (this.EndDate == newSelection.End)
            {
                return false;
            }

            this.actualEndDate = desiredEndDate;
            this.EndDate = newSelection.End;
            this.InvalidatePanel();

            return true;
        }

        /// <summary>
        /// Shifts VisiblePeriodRange by the pixel change and keeps its length, clamped to
        /// PeriodStart–PeriodEnd. It returns false when clamping leaves the range where it was,
        /// which is how Scroll detects reaching the period's edge.
        /// </summary>
        private bool TryMoveVisibleRange(double horizontalChange)
        {
            TimeSpan offsetDuration = this.CalculateDuration(horizontalChange);
            TimeSpan visibleRangeSpan = this.VisiblePeriodRange.End - this.VisiblePeriodRange.Start;
            DateTime desiredStartDate = this.VisiblePeriodRange.Start.AddToExtrema(offsetDuration);
            DateTime desiredEndDate = desiredStartDate.AddToExtrema(visibleRangeSpan);

            SelectionRange<DateTime> newSelection = new SelectionRange<DateTime>(desiredStartDate, desiredEndDate);
            // For example, with a visible range of Mar 1 to Mar 31 and PeriodEnd Apr 10, a +20-day
            // offset would give Mar 21 to Apr 20. The length-preserving clamp keeps the 30-day
            // length inside the period.
            SelectionRange<DateTime> range = newSelection.CoerceToBoundsPreservingRange(this.PeriodStart, this.PeriodEnd);

            if (this.VisiblePeriodRange.Start == range.Start && this.VisiblePeriodRange.End == range.End)
            {
                return false;
            }

            // Scroll started and completed are raised around the single assignment, so each timer
            // tick that moves the view produces one pair of events.
            this.OnScrollStarted();
            this.VisiblePeriodRange = range;
            this.OnScrollCompleted();

            return true;
        }

        /// <summary>
        /// Watches the pointer relative to the container while a drag is active. A position left of
        /// 0 or right of ActualWidth counts as outside.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.Container == null)
            {
                return;
            }

            Point position = e.GetPosition(this.Container);
            bool isOutsideContainer = position.X < 0 || position.X > this.Container.ActualWidth;

            // Only transitions are acted on. Crossing out starts directional auto-scroll, crossing
            // back in stops it, and moves that stay on the same side do nothing.
            if (!this.isMouseOutsideContainer && isOutsideContainer)
            {
                if (position.X < 0)
                {
                    this.OnMouseLeaveLeft();
                }
                else
                {
                    this.OnMouseLeaveRight();
                }
            }
            else if (this.isMouseOutsideContainer && !isOutsideContainer)
            {
                this.OnMouseEnter();
            }

            this.isMouseOutsideContainer = isOutsideContainer;
        }

        /// <summary>
        /// Auto-scroll starts only if the last drag step actually moved the handle, a handle is
        /// still being dragged, and the owning time bar allows scrolling. OnMouseLeaveRight applies
        /// the same test for the other direction.
        /// </summary>
        private void OnMouseLeaveLeft()
        {
            if (this.shouldScroll && this.IsDragging && this.TimeBar.ScrollMode != ScrollMode.None)
            {
                this.StartTimer(this.ScrollLeft);
            }
        }

        private void OnMouseLeaveRight()
        {
            if (this.shouldScroll && this.IsDragging && this.TimeBar.ScrollMode != ScrollMode.None)
            {
                this.StartTimer(this.ScrollRight);
            } 
        }

        private void OnMouseEnter()
        {
            this.StopTimer();
        }

        /// <summary>
        /// Stopping first removes both tick handlers. Reversing direction while the timer is
        /// running therefore leaves only the new direction hooked.
        /// </summary>
        private void StartTimer(EventHandler action)
        {
            if (this.scrollTimer.IsEnabled)
            {
                this.StopTimer();
            }

            this.scrollTimer.Tick += action;
            this.scrollTimer.Start();
        }

        /// <summary>
        /// Stops the timer and removes both directional handlers. Removing a handler that is not
        /// attached has no effect, so this is safe to call when only one direction, or none, is
        /// hooked.
        /// </summary>
        private void StopTimer()
        {
            this.scrollTimer.Stop();

            this.scrollTimer.Tick -= this.ScrollLeft;
            this.scrollTimer.Tick -= this.ScrollRight;
        }

        /// <summary>
        /// One auto-scroll tick. When the visible range can no longer move, the timer is stopped
        /// and the handle is left as it is.
        /// </summary>
        private void Scroll(double horizontalChange)
        {
            if (!this.TryMoveVisibleRange(horizontalChange))
            {
                this.scrollTimer.Stop();
                return;
            }

            // The dragged handle is moved by the same pixel distance as the view, so it advances
            // together with the scrolled range while the pointer stays outside.
            if (this.LeftHandle.IsDragging)
            {
                this.TryMoveLeftHandle(horizontalChange);
            }
            else if (this.CenterHandle.IsDragging)
            {
                this.TryMoveCenterHandle(horizontalChange);
            }
            else if (this.RightHandle.IsDragging)
            {
                this.TryMoveRightHandle(horizontalChange);
            }
        }

        /// <summary>
        /// Runs on each timer tick while the pointer is left of the container, scrolling by -10
        /// pixels. ScrollRight uses +10.
        /// </summary>
        private void ScrollLeft(object sender, EventArgs e)
        {
            this.Scroll(-1 * ScrollStep);
        }

        private void ScrollRight(object sender, EventArgs e)
        {
            this.Scroll(ScrollStep);
        }

        /// <summary>
        /// Collects the start and end of every group and item into one list. The list is
        /// de-duplicated and sorted because SnapToInterval relies on List.BinarySearch, which
        /// requires ascending order.
        /// </summary>
        private void CreateSnapGuideLines()
        {
            IEnumerable<DateTime> lines = new List<DateTime>();

            if (this.IntervalGroups != null)
            {
                lines = lines.Concat(this.IntervalGroups.Select(item => item.StartDate));
                lines = lines.Concat(this.IntervalGroups.Select(item => item.EndDate));
            }
            
            if (this.IntervalItems != null)
            {
                lines = lines.Concat(this.IntervalItems.Select(item => item.StartDate));
                lines = lines.Concat(this.IntervalItems.Select(item => item.EndDate));
            }

            // Shared boundaries, such as one item's end equal to the next item's start, collapse
            // into a single guide line.
            this.snapGuideLines = lines.Distinct().ToList();
            this.snapGuideLines.Sort();
        }

        /// <summary>
        /// The dates changed by drags and selection updates only take effect in layout once the
        /// parent panel re-measures. Without a container, nothing is invalidated.
        /// </summary>
        private void InvalidatePanel()
        {
            if (this.Container != null)
            {
                this.Container.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Makes the preview visible and moves it to the given dates. Without a preview control,
        /// snapping still happens on drop, but nothing is shown while dragging.
        /// </summary>
        private void ShowSelectionPreview(DateTime startDate, DateTime endDate)
        {
            if (this.SelectionPreviewControl != null)
            {
                this.SelectionPreviewControl.Visibility = Visibility.Visible;
                this.SelectionPreviewControl.StartDate = startDate;
                this.SelectionPreviewControl.EndDate = endDate;
            }
        }

        /// <summary>
        /// Returns the guide line nearest to the date, or the date itself when it is already on a
        /// line, when there are no lines, or when it falls before the first line or after the last
        /// one.
        /// </summary>
        private DateTime SnapToInterval(DateTime date)
        {
            if (this.snapGuideLines == null || this.snapGuideLines.Count == 0)
            {
                return date;
            }

            int index = this.snapGuideLines.BinarySearch(date);

            if (index >= 0)
            {
                return date;
            }

            //// when the binary search does not find the desired date
            //// it returns a negative value which is bitwise complement
            //// to the index of the first element that is greater than desired date.
            int next = ~index;
            
            // A date outside the span of the guide lines has no neighbour on one side, so it is
            // left unsnapped rather than pulled to the outermost line.
            if (next == 0 || next == this.snapGuideLines.Count)
            {
                return date;
            }

            DateTime higherDate = this.snapGuideLines[next];
            DateTime lowerDate = this.snapGuideLines[next - 1];

            // A tie goes to the later line. For example, with lines Jan 1 and Feb 1, Jan 20 is 19
            // days after the lower line and 12 days before the higher one, so it snaps to Feb 1.
            if (date - lowerDate < higherDate - date)
            {
                return lowerDate;
            }

            return higherDate;
        }

        /// <summary>
        /// Collapses the preview, if there is one.
        /// </summary>
        private void HideSelectionPreview()
        {
            if (this.SelectionPreviewControl != null)
            {
                this.SelectionPreviewControl.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds Title from the displayed dates, not from Selection, so it reflects the current
        /// display whenever this runs.
        /// </summary>
        private void UpdateTitle()
        {
            DateTime startDate = this.StartDate;
            DateTime endDate = this.EndDate;
            
            if (endDate > startDate)
            {
                // One tick is removed so that an end lying exactly on a boundary shows the last
                // instant inside the range. For example, Jan 1 00:00 to Jan 2 00:00 displays as
                // Jan 1 - Jan 1 with the default short-date format.
                endDate = new DateTime(endDate.Ticks - 1);
            }
            this.Title = string.Format(this.TitleFormatString, startDate, endDate);
        }

        /// <summary>
        /// The drag handlers do not set Selection directly. The final range goes to the owning
        /// RadTimeBar, and a Selection change that comes back runs through the normal coercion
        /// path.
        /// </summary>
        private void SetSelection(DateTime selectionStart, DateTime selectionEnd)
        {
            this.TimeBar.SetSelection(selectionStart, selectionEnd);
        }
    }
}
