/*
 * Implements a time bar control that holds its selected range three ways at once: Selection, plus
 * separate SelectionStart and SelectionEnd. Coercion callbacks, guarded by private flags, keep the
 * three consistent. A change to either edge becomes a new Selection that CoerceSelection clamps
 * against PeriodStart, PeriodEnd, MinSelectionRange and MaxSelectionRange; the Selection change
 * callback then re-coerces the edges so they mirror the result. Changes to the period or to the
 * range limits re-coerce the values that depend on them, and changes to the selection or the
 * visible period refresh the two read-only indicator visibilities. Content implementing
 * ISupportsDateTimeVirtualization receives the period and visible range while
 * EnableSparklineVirtualization is true, and four static commands snap selection edges to group
 * interval boundaries or scroll the visible period to center the selection.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// RadTimeBar is a specialized Control for managing various items in the time-space domain. RadTimeBar is designed to work hand-in-glove with RadTimeLine
    /// which is a Control for visualizing various items in the time domain. RadTimeBar's purpose is dual - on one hand it is designed to aid the user in accessing large 
    /// quantities of data faster using hierarchical time grouping as well as browse-and-reduce mechanism, and on the other - it allows the user to allocate work 
    /// on a large time-based scale the likes of which might be a week, month, quarter, season, year or more. In addition, RadTimeBar can visualize intervals of 
    /// activities that take place over a given time span as well as certain statistical values for a wide variety of scenarios. Bar charts are created with the 
    /// RadRangeSparkline Control.
    /// </summary>
    [TemplatePart(Name = "PART_GroupContainer", Type = typeof(GroupContainer))]
    [TemplatePart(Name = "PART_ItemContainer", Type = typeof(ItemContainer))]
    [TemplatePart(Name = RadTimeBar.SelectionThumbPartName, Type = typeof(SelectionThumb))]
    [StyleTypedProperty(Property = "SelectionThumbStyle", StyleTargetType = typeof(SelectionThumb))]
    [StyleTypedProperty(Property = "SelectionVisibilityIndicatorStyle", StyleTargetType = typeof(SelectionVisibilityIndicator))]
    [TelerikToolboxCategory("Visualization")]
    public class RadTimeBar : TimeBarBase, IRangeSelector<DateTime>
    {
        /// <summary>
        /// A string that identifies the SelectionThumb template part.
        /// </summary>
        private const string SelectionThumbPartName = "PART_SelectionThumb";

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RadTimeBar"/> class.
        /// </summary>
        public RadTimeBar()
        {
        }

        /// <summary>
        /// Initializes static members of the <see cref="RadTimeBar"/> class.
        /// </summary>
        static RadTimeBar()
        {
            // Points the framework's default style lookup at RadTimeBar; OnInitialized also sets
            // the same key through StyleManager.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTimeBar), new FrameworkPropertyMetadata(typeof(RadTimeBar)));
            // The read-only key fields are created by their field initializers, which run before
            // this static constructor body, so their DependencyProperty identifiers can be copied
            // into the public fields here.
            LeftSelectionIndicatorVisibilityProperty = LeftSelectionIndicatorVisibilityPropertyKey.DependencyProperty;
            RightSelectionIndicatorVisibilityProperty = RightSelectionIndicatorVisibilityPropertyKey.DependencyProperty;
            // Registers the Executed and CanExecute handlers for the four selection and centering
            // commands once, at type initialization.
            RegisterCommands();
        }

        #endregion Constructors

        #region public DependencyProperty HoveredPeriod =>

        /// <summary>
        /// Gets the hovered period.
        /// </summary>
        [Description("Gets the hovered period in the RadTimeBar.")]
        public SelectionRange<DateTime>? HoveredPeriod
        {
            get
            {
                return (SelectionRange<DateTime>?)GetValue(HoveredPeriodProperty);
            }

            // Kept private so the value changes only through ChangeHoveredPeriod, which pairs each
            // actual change with a HoveredPeriodChanged event.
            private set
            {
                this.SetValue(RadTimeBar.HoveredPeriodProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="HoveredPeriod"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredPeriodProperty =
            DependencyProperty.Register("HoveredPeriod", typeof(SelectionRange<DateTime>?), typeof(RadTimeBar), new PropertyMetadata(null));

        #endregion

        #region public DependencyProperty ActualSelectionStart =>

        /// <summary>
        /// Gets the actual SelectionStart. The default value is DateTime.MinValue.
        /// </summary>
        [Description("Gets the actual SelectionStart. The default value is DateTime.MinValue.")]
        [Browsable(false)]
        public DateTime ActualSelectionStart
        {
            get
            {
                return (DateTime)this.GetValue(RadTimeBar.ActualSelectionStartProperty);
            }

            // Assigned only in OnSelectionPropertyChanged from the coerced Selection; its change
            // callback refreshes the left and right indicator visibilities.
            private set
            {
                this.SetValue(RadTimeBar.ActualSelectionStartProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="ActualSelectionStart"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualSelectionStartProperty =
            DependencyProperty.Register("ActualSelectionStart", typeof(DateTime), typeof(RadTimeBar), new PropertyMetadata(OnActualSelectionPropertyChanged));

        #endregion

        #region public DependencyProperty ActualSelectionEnd =>

        /// <summary>
        /// Gets the actual SelectionEnd. The default value is DateTime.MinValue.
        /// </summary>
        [Description("Gets the actual SelectionEnd. The default value is DateTime.MinValue.")]
        [Browsable(false)]
        public DateTime ActualSelectionEnd
        {
            get
            {
                return (DateTime)this.GetValue(RadTimeBar.ActualSelectionEndProperty);
            }

            // Assigned next to ActualSelectionStart and shares its change callback, so the
            // indicators are refreshed after each edge is updated.
            private set
            {
                this.SetValue(RadTimeBar.ActualSelectionEndProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="ActualSelectionEnd"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualSelectionEndProperty =
            DependencyProperty.Register("ActualSelectionEnd", typeof(DateTime), typeof(RadTimeBar), new PropertyMetadata(OnActualSelectionPropertyChanged));

        #endregion

        #region public DependencyProperty Selection =>

        /// <summary>
        /// Gets or sets the selected period in the RadTimeBar.
        /// </summary>
        [Description("Gets or sets the selected period in the RadTimeBar.")]
        [Category("Period")]
        public SelectionRange<DateTime> Selection
        {
            get
            {
                return (SelectionRange<DateTime>)this.GetValue(RadTimeBar.SelectionProperty);
            }

            // Values pass through CoerceSelection, which records the raw request in
            // desiredSelection before clamping; internal code uses SetSelection instead, which
            // defers SelectionChanged until both edges are synchronized.
            set
            {
                this.SetValue(RadTimeBar.SelectionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="Selection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty =
            DependencyPropertyExtensions.Register("Selection", typeof(SelectionRange<DateTime>), typeof(RadTimeBar), new FrameworkPropertyMetadata(default(SelectionRange<DateTime>), OnSelectionPropertyChanged, CoerceSelection));

        #endregion

        #region public DependencyProperty SelectionEnd =>

        /// <summary>
        /// Gets or sets the end of the selected period.
        /// </summary>
        [Description("Gets or sets the end of the selected period.")]
        [Category("Period")]
        [TypeConverter(typeof(DateTimeTypeConverter))]
        public DateTime SelectionEnd
        {
            get
            {
                return (DateTime)this.GetValue(RadTimeBar.SelectionEndProperty);
            }

            // An assigned end does not simply stick: CoerceSelectionEnd rebuilds Selection from
            // desiredSelection.Start and this end and then returns Selection.End, so reading the
            // property back can give a clamped value.
            set
            {
                this.SetValue(RadTimeBar.SelectionEndProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectionEnd"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionEndProperty =
            DependencyPropertyExtensions.Register("SelectionEnd", typeof(DateTime), typeof(RadTimeBar), new FrameworkPropertyMetadata(DateTime.MinValue, OnSelectionEndPropertyChanged, CoerceSelectionEnd));

        #endregion

        #region public DependencyProperty SelectionStart =>

        /// <summary>
        /// Gets or sets the start of the selected period.
        /// </summary>
        [Description("Gets or sets the start of the selected period.")]
        [Category("Period")]
        [TypeConverter(typeof(DateTimeTypeConverter))]
        public DateTime SelectionStart
        {
            get
            {
                return (DateTime)this.GetValue(RadTimeBar.SelectionStartProperty);
            }

            // As with SelectionEnd, the coercion turns this into a new Selection paired with
            // desiredSelection.End, and the stored value is whatever start Selection ends up with.
            set
            {
                this.SetValue(RadTimeBar.SelectionStartProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectionStart"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty =
            DependencyPropertyExtensions.Register("SelectionStart", typeof(DateTime), typeof(RadTimeBar), new FrameworkPropertyMetadata(DateTime.MinValue, OnSelectionStartPropertyChanged, CoerceSelectionStart));

        #endregion

        #region public DependencyProperty MinSelectionRange =>

        /// <summary>
        /// Gets or sets the minimum possible Selection of the RadTimeBar.
        /// </summary>
        [Description("Gets or sets the minimum possible Selection of the RadTimeBar.")]
        [Category("Behavior")]
        public TimeSpan MinSelectionRange
        {
            get
            {
                return (TimeSpan)this.GetValue(RadTimeBar.MinSelectionRangeProperty);
            }

            // CoerceMinSelectionRange clamps the request to the period and caps it at a positive
            // MaxSelectionRange; the change callback then re-coerces MaxSelectionRange and
            // Selection.
            set
            {
                this.SetValue(RadTimeBar.MinSelectionRangeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MinSelectionRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinSelectionRangeProperty =
            DependencyPropertyExtensions.Register("MinSelectionRange", typeof(TimeSpan), typeof(RadTimeBar), new FrameworkPropertyMetadata(TimeSpan.Zero, OnMinSelectionPropertyChanged, CoerceMinSelectionRange));

        #endregion

        #region public DependencyProperty MaxSelectionRange =>

        /// <summary>
        /// Gets or sets the maximum possible Selection of the RadTimeBar.
        /// </summary>
        [Description("Gets or sets the maximum possible Selection of the RadTimeBar.")]
        [Category("Behavior")]
        public TimeSpan MaxSelectionRange
        {
            get
            {
                return (TimeSpan)this.GetValue(RadTimeBar.MaxSelectionRangeProperty);
            }

            // A zero value skips the comparison with MinSelectionRange in both coercion methods,
            // so it never pulls the minimum down; a positive value below the minimum is raised to
            // it.
            set
            {
                this.SetValue(RadTimeBar.MaxSelectionRangeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MaxSelectionRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxSelectionRangeProperty =
            DependencyPropertyExtensions.Register("MaxSelectionRange", typeof(TimeSpan), typeof(RadTimeBar), new FrameworkPropertyMetadata(TimeSpan.Zero, OnMaxSelectionPropertyChanged, CoerceMaxSelectionRange));

        #endregion

        #region public DependencyProperty SelectionTitleFormatString =>

        /// <summary>
        /// Gets or sets the format string for the selection title.
        /// </summary>
        [Description("Gets or sets the format string for the selection title.")]
        [Category("Appearance")]
        public string SelectionTitleFormatString
        {
            get
            {
                return (string)this.GetValue(RadTimeBar.SelectionTitleFormatStringProperty);
            }

            // Defaults to a composite format with two placeholders, each rendered with the short
            // date pattern.
            set
            {
                this.SetValue(RadTimeBar.SelectionTitleFormatStringProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectionTitleFormatString"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionTitleFormatStringProperty =
            DependencyProperty.Register("SelectionTitleFormatString", typeof(string), typeof(RadTimeBar), new PropertyMetadata("{0:d} - {1:d}"));

        #endregion

        #region public DependencyProperty LeftSelectionIndicatorVisibility =>

        /// <summary>
        /// Gets the Visibility of the left SelectionVisibilityIndicator.
        /// </summary>
        [Description("Gets the Visibility of the left SelectionVisibilityIndicator.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Visibility LeftSelectionIndicatorVisibility
        {
            get
            {
                return (Visibility)this.GetValue(LeftSelectionIndicatorVisibilityProperty);
            }

            private set
            {
                // Written through the private key because the property is registered read-only;
                // UpdateSelectionIndicatorsVisibility is the only caller.
                this.SetValue(LeftSelectionIndicatorVisibilityPropertyKey, value);
            }
        }

        /// <summary>
        /// Registered read-only so outside code can read but not set the value; the public
        /// identifier is filled from this key in the static constructor.
        /// </summary>
        private static readonly DependencyPropertyKey LeftSelectionIndicatorVisibilityPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("LeftSelectionIndicatorVisibility", typeof(Visibility), typeof(RadTimeBar), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the <see cref="LeftSelectionIndicatorVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftSelectionIndicatorVisibilityProperty;

        #endregion

        #region public DependencyProperty SelectionThumbStyle =>

        /// <summary>
        /// Gets or sets the Style of the SelectionThumb.
        /// </summary>
        [Description("Gets or sets the Style of the SelectionThumb.")]
        public Style SelectionThumbStyle
        {
            get
            {
                return (Style)this.GetValue(RadTimeBar.SelectionThumbStyleProperty);
            }

            set
            {
                this.SetValue(RadTimeBar.SelectionThumbStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectionThumbStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionThumbStyleProperty = DependencyProperty.Register("SelectionThumbStyle", typeof(Style), typeof(RadTimeBar), new PropertyMetadata(null));

        #endregion

        #region public DependencyProperty SelectionVisibilityIndicatorStyle =>

        /// <summary>
        /// Gets or sets the Style of both SelectionVisibilityIndicators.
        /// </summary>
        [Description("Gets or sets the Style of both SelectionVisibilityIndicators.")]
        public Style SelectionVisibilityIndicatorStyle
        {
            get
            {
                return (Style)this.GetValue(RadTimeBar.SelectionVisibilityIndicatorStyleProperty);
            }

            set
            {
                this.SetValue(RadTimeBar.SelectionVisibilityIndicatorStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectionVisibilityIndicatorStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionVisibilityIndicatorStyleProperty = DependencyProperty.Register("SelectionVisibilityIndicatorStyle", typeof(Style), typeof(RadTimeBar), new PropertyMetadata(null));

        #endregion

        #region public DependencyProperty RightSelectionIndicatorVisibility =>

        /// <summary>
        /// Gets the Visibility of the right SelectionVisibilityIndicator.
        /// </summary>
        [Description("Gets the Visibility of the right SelectionVisibilityIndicator.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Visibility RightSelectionIndicatorVisibility
        {
            get
            {
                return (Visibility)this.GetValue(RightSelectionIndicatorVisibilityProperty);
            }

            private set
            {
                // Same read-only pattern as the left indicator, set together with it in
                // UpdateSelectionIndicatorsVisibility.
                this.SetValue(RightSelectionIndicatorVisibilityPropertyKey, value);
            }
        }

        private static readonly DependencyPropertyKey RightSelectionIndicatorVisibilityPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("RightSelectionIndicatorVisibility", typeof(Visibility), typeof(RadTimeBar), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the <see cref="RightSelectionIndicatorVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightSelectionIndicatorVisibilityProperty;

        #endregion

        #region public DependencyProperty IsSnapToIntervalEnabled =>

        /// <summary>
        /// Gets or sets a value that indicates whether snapping to intervals is enabled.
        /// </summary>
        [Description("Gets or sets a value that indicates whether snapping to intervals is enabled.")]
        [Category("Behavior")]
        public bool IsSnapToIntervalEnabled
        {
            get
            {
                return (bool)GetValue(IsSnapToIntervalEnabledProperty);
            }
            set
            {
                SetValue(IsSnapToIntervalEnabledProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="IsSnapToIntervalEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSnapToIntervalEnabledProperty =
            DependencyProperty.Register("IsSnapToIntervalEnabled", typeof(bool), typeof(RadTimeBar), new PropertyMetadata(false));

        #endregion

        #region public DependencyProperty EnableSparklineVirtualization =>

        /// <summary>
        /// Gets or sets a value that indicates whether data virtualization is enabled for the child sparkline.
        /// </summary>
        [Description("Gets or sets a value that indicates whether data virtualization is enabled for the child sparkline.")]
        [Category("Behavior")]
        public bool EnableSparklineVirtualization
        {
            get
            {
                return (bool)GetValue(EnableSparklineVirtualizationProperty);
            }
            set
            {
                SetValue(EnableSparklineVirtualizationProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="EnableSparklineVirtualization"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableSparklineVirtualizationProperty =
            DependencyPropertyExtensions.Register("EnableSparklineVirtualization", typeof(bool), typeof(RadTimeBar), new PropertyMetadata(true, OnEnableSparklineVirtualizationChanged));

        #endregion

        #region Internal properties

        /// <summary>
        /// Gets or sets the virtualized child element.
        /// </summary>
        /// <value>The virtualized child element.</value>
        internal ISupportsDateTimeVirtualization VirtualizedChild
        {
            get
            {
                return this.virtualizedChild;
            }
            set
            {
                // Assigning a child immediately hands it PeriodStart, PeriodEnd and
                // ActualVisiblePeriodRange when virtualization is on; with virtualization off this
                // setter leaves the child's values untouched.
                this.virtualizedChild = value;
                ISupportsDateTimeVirtualization virtualizedChildTemp = this.virtualizedChild;
                if (virtualizedChildTemp != null && this.EnableSparklineVirtualization)
                {
                    virtualizedChildTemp.PeriodStart = this.PeriodStart;
                    virtualizedChildTemp.PeriodEnd = this.PeriodEnd;
                    virtualizedChildTemp.VisiblePeriod = this.ActualVisiblePeriodRange;
                }
            }
        }

        #endregion Internal properties

        /// <summary>
        /// Set from OnApplyTemplate. The setter moves the scroll-start and scroll-complete
        /// subscriptions from the old thumb to the new one, so reapplying the template neither
        /// leaves handlers on a discarded thumb nor subscribes twice.
        /// </summary>
        internal SelectionThumb SelectionThumb
        {
            get
            {
                return this.selectionThumb;
            }
            set
            {
                if (this.selectionThumb != null)
                {
                    this.selectionThumb.ScrollStarted -= this.OnSelectionThumbScrollStarted;
                    this.selectionThumb.ScrollCompleted -= this.OnSelectionThumbScrollCompleted;
                }

                this.selectionThumb = value;

                if (this.selectionThumb != null)
                {
                    this.selectionThumb.ScrollStarted += this.OnSelectionThumbScrollStarted;
                    this.selectionThumb.ScrollCompleted += this.OnSelectionThumbScrollCompleted;
                }
            }
        }

        /// <summary>
        /// Resolved lazily by searching the visual tree. While no TimeBarContentPanel can be found,
        /// the field stays null and the search repeats on the next read, so callers must handle a
        /// null result.
        /// </summary>
        private TimeBarContentPanel ContentPanel
        {
            get
            {
                if (this.contentPanel == null)
                {
                    this.SetContentPanel();
                }

                return this.contentPanel;
            }
            set
            {
                this.contentPanel = value;
            }
        }

        /// <summary>
        /// When called in the derived class, it gets a typed reference of the script template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template without PART_SelectionThumb leaves SelectionThumb null, which the as-cast
            // and the setter's null checks allow.
            this.SelectionThumb = this.GetTemplateChild(SelectionThumbPartName) as SelectionThumb;
        }

        /// <summary>
        /// Runs the deferred setup steps in order: interval descriptors are synchronized before
        /// ActualMinZoomRange is re-coerced, then any SelectionChanged held back during
        /// initialization is raised, and finally the visible period initialization completes.
        /// </summary>
        internal override void EndControlInit()
        {
            this.SynchronizeIntervalDescriptors();

            this.CoerceValue(RadTimeBar.ActualMinZoomRangeProperty);

            this.EndSelectionInit();
            this.EndVisiblePeriodInit();
        }

        internal void ChangeHoveredPeriod(SelectionRange<DateTime>? hoveredPeriod)
        {
            // Raises HoveredPeriodChanged only when the value differs. The lifted nullable
            // comparison treats two nulls as equal and a null against a range as different.
            if (this.HoveredPeriod != hoveredPeriod)
            {
                this.HoveredPeriod = hoveredPeriod;
                this.OnHoveredPeriodChanged(hoveredPeriod);
            }
        }

        /// <summary>
        /// Besides the base work, keeps the off-screen selection indicators in step with the new
        /// visible range and forwards that range to the virtualized child when virtualization is
        /// enabled.
        /// </summary>
        internal override void OnActualVisiblePeriodRangeChanged()
        {
            base.OnActualVisiblePeriodRangeChanged();

            this.UpdateSelectionIndicatorsVisibility();

            ISupportsDateTimeVirtualization virtualizedChildTemp = this.VirtualizedChild;
            if (virtualizedChildTemp != null && this.EnableSparklineVirtualization)
            {
                virtualizedChildTemp.VisiblePeriod = this.ActualVisiblePeriodRange;
            }
        }

        /// <summary>
        /// Re-coerces every value that depends on the period. MinSelectionRange and
        /// MaxSelectionRange come before Selection because CoerceSelection reads both limits. The
        /// new period values are then forwarded to the virtualized child.
        /// </summary>
        internal override void OnPeriodEndPropertyChanged()
        {
            this.CoerceValue(RadTimeBar.ActualMinZoomRangeProperty);
            this.CoerceValue(RadTimeBar.VisiblePeriodProperty);
            this.CoerceValue(MinSelectionRangeProperty);
            this.CoerceValue(MaxSelectionRangeProperty);
            this.CoerceValue(SelectionProperty);

            this.OnDurationChanged();

            ISupportsDateTimeVirtualization virtualizedChildTemp = this.VirtualizedChild;
            if (virtualizedChildTemp != null && this.EnableSparklineVirtualization)
            {
                virtualizedChildTemp.PeriodStart = this.PeriodStart;
                virtualizedChildTemp.PeriodEnd = this.PeriodEnd;
            }
        }

        internal override void OnPeriodStartPropertyChanged()
        {
            // Like the end handler, but PeriodEnd is re-coerced first so the following coercions
            // see a period end already re-evaluated against the new start.
            this.CoerceValue(RadTimeBar.PeriodEndProperty);
            this.CoerceValue(RadTimeBar.ActualMinZoomRangeProperty);
            this.CoerceValue(RadTimeBar.VisiblePeriodProperty);
            this.CoerceValue(MinSelectionRangeProperty);
            this.CoerceValue(MaxSelectionRangeProperty);
            this.CoerceValue(SelectionProperty);

            this.OnDurationChanged();

            ISupportsDateTimeVirtualization virtualizedChildTemp = this.VirtualizedChild;
            if (virtualizedChildTemp != null && this.EnableSparklineVirtualization)
            {
                virtualizedChildTemp.PeriodStart = this.PeriodStart;
                virtualizedChildTemp.PeriodEnd = this.PeriodEnd;
            }
        }

        /// <summary>
        /// Sets Selection and both edges as one operation and raises at most one SelectionChanged.
        /// With selectionChangedEventSuspended set, the Selection callback only marks the event
        /// dirty. If Selection comes out unchanged, no callback runs, and this call raises nothing
        /// unless an event was already pending.
        /// </summary>
        internal void SetSelection(SelectionRange<DateTime> selection)
        {
            this.selectionChangedEventSuspended = true;

            this.Selection = selection;

            // Set only after Selection is assigned, because the Selection change callback resets
            // this flag to false when it finishes; while it is true, the two edge coercions return
            // Selection's values without building a new Selection from desiredSelection.
            this.isCoercingSelection = true;

            this.SelectionStart = selection.Start;
            this.SelectionEnd = selection.End;

            this.isCoercingSelection = false;

            this.selectionChangedEventSuspended = false;

            // Raised here, after both edges and all flags are settled, so handlers see consistent
            // SelectionStart, SelectionEnd and Selection values.
            if (this.isSelectionChangedEventDirty)
            {
                this.isSelectionChangedEventDirty = false;
                this.OnSelectionChanged();
            }
        }

        /// <summary>
        /// Convenience overload; the pair is not validated here, and clamping happens in
        /// CoerceSelection.
        /// </summary>
        internal void SetSelection(DateTime selectionStart, DateTime selectionEnd)
        {
            this.SetSelection(new SelectionRange<DateTime>(selectionStart, selectionEnd));
        }

        #region Event handlers

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Adds the StyleManager default style key once the element has initialized, matching
            // the key set in the static constructor.
            StyleManager.SetDefaultStyleKey(this, typeof(RadTimeBar));
        }

        /// <summary>
        /// Returns class-specific System.Windows.Automation.Peers.AutomationPeer
        /// subclass to carry out System.Windows.Automation peer
        /// infrastructure.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of System.Windows.Automation.Peers.AutomationPeer.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies the UI Automation peer used by accessibility clients.
            return new RadTimeBarAutomationPeer(this);
        }

        /// <summary>
        /// Virtual hook reached whenever a SelectionChanged is actually raised, whether
        /// immediately, from SetSelection, or deferred from initialization; an override that skips
        /// the base call suppresses the routed event.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            this.RaiseEvent(new RadRoutedEventArgs(SelectionChangedEvent));
        }

        /// <summary>
        /// Called by ChangeHoveredPeriod after the property has been updated, so handlers reading
        /// HoveredPeriod see the new value.
        /// </summary>
        protected virtual void OnHoveredPeriodChanged(SelectionRange<DateTime>? hoveredPeriod)
        {
            this.RaiseEvent(new HoveredPeriodEventArgs(HoveredPeriodChangedEvent, hoveredPeriod));
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // Cleared first so a previous virtualizable content is dropped when the new content
            // does not implement ISupportsDateTimeVirtualization. Assigning a supporting child
            // pushes the period values through the VirtualizedChild setter.
            this.VirtualizedChild = null;

            ISupportsDateTimeVirtualization isDateTimeVirtualizationSupported = newContent as ISupportsDateTimeVirtualization;
            if (isDateTimeVirtualizationSupported != null)
            {
                this.VirtualizedChild = isDateTimeVirtualizationSupported;
            }

            // Reading ContentPanel may trigger the visual-tree search. When a panel exists, the
            // child gets it as Owner and the panel remeasures for the new content; otherwise
            // SetContentPanel assigns the Owner once the panel is first resolved.
            var contentPanleTemp = this.ContentPanel;
            if (contentPanleTemp != null)
            {
                if (this.VirtualizedChild != null)
                {
                    this.VirtualizedChild.Owner = contentPanleTemp;
                }

                contentPanleTemp.InvalidateMeasure();
            }
        }

        #endregion

        #region Coerce properties

        /// <summary>
        /// Stores the unclamped request in desiredSelection so later edge edits combine with what
        /// was asked for rather than with the clamped result, then clamps against the period and
        /// both range limits. CoerceLeftToBounds is used when the change came from SelectionEnd;
        /// CoerceRightToBounds is used for direct Selection assignments and SelectionStart edits.
        /// </summary>
        private static object CoerceSelection(DependencyObject sender, object desiredSelection)
        {
            var timeBar = sender as RadTimeBar;

            var periodStart = timeBar.PeriodStart;
            var periodEnd = timeBar.PeriodEnd;
            var minSelectionRange = timeBar.MinSelectionRange;
            var maxSelectionRange = timeBar.MaxSelectionRange;

            var desiredSelectionRange = (SelectionRange<DateTime>)desiredSelection;
            timeBar.desiredSelection = desiredSelectionRange;

            return timeBar.isCoercingSelectionEnd ?
                desiredSelectionRange.CoerceLeftToBounds(periodStart, periodEnd, minSelectionRange, maxSelectionRange) :
                desiredSelectionRange.CoerceRightToBounds(periodStart, periodEnd, minSelectionRange, maxSelectionRange);
        }

        /// <summary>
        /// Turns a SelectionEnd edit into a Selection change built from the desired start and the
        /// new end, with isCoercingSelectionEnd marking the origin. The edit is skipped while edges
        /// are being synced, or when the candidate equals the desired end. Either way the result is
        /// Selection.End, so SelectionEnd mirrors Selection. Example: a request of 1st–10th clamped
        /// to 1st–8th, then an end of 12th, rebuilds 1st–12th before clamping.
        /// </summary>
        private static object CoerceSelectionEnd(DependencyObject sender, object desiredSelectionEnd)
        {
            var timeBar = sender as RadTimeBar;

            var endCandidate = (DateTime)desiredSelectionEnd;

            if (!timeBar.isCoercingSelection && timeBar.desiredSelection.End != endCandidate)
            {
                timeBar.isCoercingSelectionEnd = true;

                timeBar.Selection = new SelectionRange<DateTime>(timeBar.desiredSelection.Start, endCandidate);

                timeBar.isCoercingSelectionEnd = false;
            }

            return timeBar.Selection.End;
        }

        /// <summary>
        /// Mirror of CoerceSelectionEnd for the left edge. The new start is paired with
        /// desiredSelection.End, isCoercingSelectionStart stops the Selection callback from
        /// re-coercing this property while it is mid-coercion, and the result is always
        /// Selection.Start.
        /// </summary>
        private static object CoerceSelectionStart(DependencyObject sender, object desiredSelectionStart)
        {
            var timeBar = sender as RadTimeBar;

            var startCandidate = (DateTime)desiredSelectionStart;

            if (!timeBar.isCoercingSelection && timeBar.desiredSelection.Start != startCandidate)
            {
                timeBar.isCoercingSelectionStart = true;

                timeBar.Selection = new SelectionRange<DateTime>(startCandidate, timeBar.desiredSelection.End);

                timeBar.isCoercingSelectionStart = false;
            }

            return timeBar.Selection.Start;
        }

        /// <summary>
        /// Clamps the minimum with CoerceToBounds against the period, then lowers it to
        /// MaxSelectionRange when a positive maximum is smaller. Example: with a 5-day maximum, a
        /// requested 7-day minimum becomes 5 days; with a zero maximum the 7 days stay, subject
        /// only to the period clamp.
        /// </summary>
        private static object CoerceMinSelectionRange(DependencyObject sender, object desiredMinSelectionRange)
        {
            var timeBar = sender as RadTimeBar;
            var periodStart = timeBar.PeriodStart;
            var periodEnd = timeBar.PeriodEnd;
            var maxSelectionRange = timeBar.MaxSelectionRange;

            var minSelectionRangeCandidate = (TimeSpan)desiredMinSelectionRange;

            minSelectionRangeCandidate = minSelectionRangeCandidate.CoerceToBounds(periodStart, periodEnd);

            if (TimeSpan.Zero < maxSelectionRange && maxSelectionRange < minSelectionRangeCandidate)
            {
                minSelectionRangeCandidate = maxSelectionRange;
            }

            return minSelectionRangeCandidate;
        }

        /// <summary>
        /// Clamped to the period first, then raised to MinSelectionRange when positive yet smaller
        /// than the minimum; zero passes that check unchanged. Example: a 3-day minimum and a
        /// requested 2-day maximum gives 3 days, while a requested zero stays zero.
        /// </summary>
        private static object CoerceMaxSelectionRange(DependencyObject sender, object desiredMaxSelectionRange)
        {
            var timeBar = sender as RadTimeBar;

            var periodStart = timeBar.PeriodStart;
            var periodEnd = timeBar.PeriodEnd;
            var minSelectionRange = timeBar.MinSelectionRange;

            var maxSelectionRangeCandidate = (TimeSpan)desiredMaxSelectionRange;

            maxSelectionRangeCandidate = maxSelectionRangeCandidate.CoerceToBounds(periodStart, periodEnd);

            if (TimeSpan.Zero < maxSelectionRangeCandidate && maxSelectionRangeCandidate < minSelectionRange)
            {
                maxSelectionRangeCandidate = minSelectionRange;
            }

            return maxSelectionRangeCandidate;
        }
        #endregion

        #region Property changed

        /// <summary>
        /// Copies the new Selection into the edge properties and into ActualSelectionStart and
        /// ActualSelectionEnd. An edge whose own coercion started this change is skipped, because
        /// it is still mid-coercion and will return Selection's value itself.
        /// </summary>
        static void OnSelectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeBar;
            var selectionNew = (SelectionRange<DateTime>)timeBar.Selection;
            var selectionOld = (SelectionRange<DateTime>)e.OldValue;

            // While set, the edge coercions just return Selection's values instead of building
            // another Selection from desiredSelection.
            timeBar.isCoercingSelection = true;

            // When the range moves entirely past the old end, SelectionEnd is updated before
            // SelectionStart, otherwise after it, so the edges never pass through a
            // start-after-end state. Example: old 1st–5th and new 7th–9th would briefly read
            // 7th–5th if the start went first. The two conditions exclude each other, so
            // SelectionEnd is coerced once.
            if (selectionNew.Start > selectionOld.End && !timeBar.isCoercingSelectionEnd)
            {
                timeBar.CoerceValue(SelectionEndProperty);
            }

            if (!timeBar.isCoercingSelectionStart)
            {
                timeBar.CoerceValue(SelectionStartProperty);
            }

            if (selectionNew.Start <= selectionOld.End && !timeBar.isCoercingSelectionEnd)
            {
                timeBar.CoerceValue(SelectionEndProperty);
            }

            // Each assignment runs OnActualSelectionPropertyChanged, so the indicator visibilities
            // are current before SelectionChanged is raised.
            timeBar.ActualSelectionStart = selectionNew.Start;
            timeBar.ActualSelectionEnd = selectionNew.End;

            timeBar.isCoercingSelection = false;

            // Before initialization, or inside SetSelection, the event is only flagged;
            // EndSelectionInit or SetSelection raises it later, once for any number of changes.
            if (!timeBar.IsInitialized || timeBar.selectionChangedEventSuspended)
            {
                timeBar.isSelectionChangedEventDirty = true;
                return;
            }

            timeBar.OnSelectionChanged();
        }

        /// <summary>
        /// Shared by ActualSelectionStart and ActualSelectionEnd; either edge moving can change
        /// which indicator is shown.
        /// </summary>
        private static void OnActualSelectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeBar;
            timeBar.UpdateSelectionIndicatorsVisibility();
        }

        /// <summary>
        /// Edge changes need no work here; synchronization happens in the coercion callbacks and in
        /// the Selection change callback.
        /// </summary>
        private static void OnSelectionEndPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnSelectionStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// A new minimum re-coerces the maximum, whose coercion reads the minimum, and then
        /// Selection, whose coercion reads both limits.
        /// </summary>
        static void OnMinSelectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeLine = sender as RadTimeBar;

            timeLine.CoerceValue(MaxSelectionRangeProperty);
            timeLine.CoerceValue(SelectionProperty);
        }

        /// <summary>
        /// Symmetric to the minimum handler: re-coerces the minimum first, then Selection.
        /// </summary>
        static void OnMaxSelectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeLine = sender as RadTimeBar;

            timeLine.CoerceValue(MinSelectionRangeProperty);
            timeLine.CoerceValue(SelectionProperty);
        }

        /// <summary>
        /// Forwards to the instance method that either pushes the period values to the virtualized
        /// child or clears them.
        /// </summary>
        static void OnEnableSparklineVirtualizationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as RadTimeBar;
            timeBar.OnEnableSparklineVirtualizationChanged();
        }

        #endregion

        #region Command related stuff

        /// <summary>
        /// Each command gets a static Executed handler and a CanExecute query; both cast the sender
        /// to RadTimeBar and do nothing for other senders.
        /// </summary>
        private static void RegisterCommands()
        {
            TimeBarBase.RegisterCommand(RadTimeBarCommands.SelectGroupInterval, OnSelectGroupIntervalExecuted, OnQuerySelectGroupIntervalCanExecute);
            TimeBarBase.RegisterCommand(RadTimeBarCommands.SelectGroupIntervalStart, OnSelectGroupIntervalStartExecuted, OnQuerySelectGroupIntervalStartCanExecute);
            TimeBarBase.RegisterCommand(RadTimeBarCommands.SelectGroupIntervalEnd, OnSelectGroupIntervalEndExecuted, OnQuerySelectGroupIntervalEndCanExecute);
            TimeBarBase.RegisterCommand(RadTimeBarCommands.CenterSelection, OnCenterSelectionExecuted, OnQueryCenterSelectionCanExecute);
        }

        /// <summary>
        /// The group interval commands dereference CurrentGroupInterval without a null check, so
        /// they are enabled only when it is set.
        /// </summary>
        private static void OnQuerySelectGroupIntervalCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadTimeBar target = sender as RadTimeBar;
            e.CanExecute = target != null && target.CurrentGroupInterval != null;
        }

        private static void OnQuerySelectGroupIntervalStartCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadTimeBar target = sender as RadTimeBar;
            e.CanExecute = target != null && target.CurrentGroupInterval != null;
        }

        private static void OnQuerySelectGroupIntervalEndCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadTimeBar target = sender as RadTimeBar;
            e.CanExecute = target != null && target.CurrentGroupInterval != null;
        }

        /// <summary>
        /// Centering works by changing the visible period, so it is disabled when ScrollMode is
        /// None.
        /// </summary>
        private static void OnQueryCenterSelectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadTimeBar target = sender as RadTimeBar;
            e.CanExecute = target != null && target.ScrollMode != ScrollMode.None;
        }

        /// <summary>
        /// Expands the selection outward to whole group intervals, and leaves a selection covering
        /// the whole period as is. The end is rounded up through the interval holding the last
        /// selected tick; using end minus one tick keeps an end already on a boundary from being
        /// pushed into the next interval. The start is rounded down to its interval start.
        /// </summary>
        private static void OnSelectGroupIntervalExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RadTimeBar timeBar = sender as RadTimeBar;
            if (timeBar != null)
            {
                DateTime periodStart = timeBar.PeriodStart;
                DateTime periodEnd = timeBar.PeriodEnd;
                DateTime selectionStart = timeBar.SelectionStart;
                DateTime selectionEnd = timeBar.SelectionEnd;

                if (selectionStart == periodStart && selectionEnd == periodEnd)
                {
                    return;
                }

                // Assuming ExtractIntervalStart gives the first day of the month and
                // IncrementByCurrentInterval adds one month, a selection of Jan 10–Feb 5 gives
                // rightIntervalStart Feb 1, rightBoundCandidate Mar 1 and leftBoundCandidate Jan
                // 1.
                DateTime rightIntervalStart = timeBar.CurrentGroupInterval.ExtractIntervalStart(new DateTime(selectionEnd.Ticks - 1));
                DateTime rightBoundCandidate = timeBar.CurrentGroupInterval.IncrementByCurrentInterval(rightIntervalStart);
                DateTime leftBoundCandidate = timeBar.CurrentGroupInterval.ExtractIntervalStart(selectionStart);

                // the user has actually selected an interval (sic) of the current descriptor
                // because the left selection bound corresponds to the inteval start while the 
                // right selection bound - to the inteval end (or the period end)
                if ((leftBoundCandidate == selectionStart || periodStart == selectionStart)
                    && (rightBoundCandidate == selectionEnd || periodEnd == selectionEnd))
                {
                    // Already aligned, so grow by one interval on each side: the start moves to
                    // the interval holding the tick just before it, and the end to the end of the
                    // interval beginning at it. In the monthly example, Jan 1–Mar 1 becomes Dec
                    // 1–Apr 1. An edge at a period bound is moved the same way and left to
                    // CoerceSelection.
                    leftBoundCandidate = timeBar.CurrentGroupInterval.ExtractIntervalStart(new DateTime(selectionStart.Ticks - 1));
                    rightIntervalStart = timeBar.CurrentGroupInterval.ExtractIntervalStart(selectionEnd);
                    rightBoundCandidate = timeBar.CurrentGroupInterval.IncrementByCurrentInterval(rightIntervalStart);
                }

                // Applies both edges through SetSelection so a single SelectionChanged is raised.
                timeBar.SetSelection(leftBoundCandidate, rightBoundCandidate);
            }
        }

        /// <summary>
        /// Moves only the start and keeps the end. The start is rounded down to its interval start,
        /// or moved back one whole interval when it is already aligned. With monthly intervals, Jan
        /// 10 becomes Jan 1, and Jan 1 becomes Dec 1.
        /// </summary>
        private static void OnSelectGroupIntervalStartExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RadTimeBar timeBar = sender as RadTimeBar;
            if (timeBar != null)
            {
                DateTime selectionStart = timeBar.SelectionStart;
                DateTime selectionEnd = timeBar.SelectionEnd;

                if (selectionStart == timeBar.PeriodStart && selectionEnd == timeBar.PeriodEnd)
                {
                    return;
                }

                var minSelectionStart = timeBar.CurrentGroupInterval.ExtractIntervalStart(selectionStart);

                // the user has actually selected an interval (sic) of the current descriptor
                // because the left selection bound corresponds to the inteval start
                if (minSelectionStart == selectionStart)
                {
                    minSelectionStart = timeBar.CurrentGroupInterval.ExtractIntervalStart(new DateTime(selectionStart.Ticks - 1));
                }

                timeBar.SetSelection(minSelectionStart, timeBar.Selection.End);
            }
        }

        /// <summary>
        /// Moves only the end outward. It is rounded up to the end of the interval holding its last
        /// tick, or moved forward one more interval when it is already on a boundary. With monthly
        /// intervals, Feb 5 becomes Mar 1: Feb 1 plus one month. Mar 1 becomes Apr 1.
        /// </summary>
        private static void OnSelectGroupIntervalEndExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RadTimeBar timeBar = sender as RadTimeBar;
            if (timeBar != null)
            {
                DateTime selectionStart = timeBar.SelectionStart;
                DateTime selectionEnd = timeBar.SelectionEnd;

                if (selectionStart == timeBar.PeriodStart && selectionEnd == timeBar.PeriodEnd)
                {
                    return;
                }

                var maxIntBound = timeBar.CurrentGroupInterval.ExtractIntervalStart(new DateTime(selectionEnd.Ticks - 1));
                var maxSelectionEnd = timeBar.CurrentGroupInterval.IncrementByCurrentInterval(maxIntBound);

                // the user has actually selected an interval (sic) of the current descriptor
                // because the right selection bound corresponds to the inteval end
                if (maxSelectionEnd == selectionEnd)
                {
                    maxIntBound = timeBar.CurrentGroupInterval.ExtractIntervalStart(selectionEnd);
                    maxSelectionEnd = timeBar.CurrentGroupInterval.IncrementByCurrentInterval(maxIntBound);
                }

                timeBar.SetSelection(timeBar.Selection.Start, maxSelectionEnd);
            }
        }

        /// <summary>
        /// Moves the visible period so the selection sits in its middle. The visible duration is
        /// kept, unless the selection does not fit and ScrollAndZoom allows zooming to it.
        /// </summary>
        static void OnCenterSelectionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RadTimeBar timeBar = sender as RadTimeBar;
            if (timeBar != null)
            {
                DateTime selectionStart = timeBar.SelectionStart;
                DateTime selectionEnd = timeBar.SelectionEnd;
                DateTime visibleStart = timeBar.VisiblePeriodStart;
                DateTime visibleEnd = timeBar.VisiblePeriodEnd;

                long visibleDurationTicks = visibleEnd.Ticks - visibleStart.Ticks;
                long selectionDurationTicks = selectionEnd.Ticks - selectionStart.Ticks;

                DateTime start;
                DateTime end;

                // Selection longer than the view: in ScrollAndZoom mode the view becomes exactly
                // the selection; otherwise the view keeps its length and aligns with one selection
                // edge. Example: a 5-day view and a selection of 1st–11th gives 1st–6th when the
                // view starts after the 1st, else 6th–11th.
                if (visibleDurationTicks < selectionDurationTicks)
                {
                    if (timeBar.ScrollMode == ScrollMode.ScrollAndZoom)
                    {
                        start = selectionStart;
                        end = selectionEnd;
                    }
                    // align the visible left side with the selection start
                    else if (visibleStart > selectionStart)
                    {
                        start = selectionStart;
                        end = start.AddTicks(visibleDurationTicks);
                    }
                    // align the visible right side with the selection end
                    else
                    {
                        end = selectionEnd;
                        start = end.AddTicks(-visibleDurationTicks);
                    }
                }
                else
                {
                    // The shift is the selection midpoint minus the view midpoint, with integer
                    // tick halving. Example: view Jan 1–Jan 11 (midpoint Jan 6) and selection Jan
                    // 20–Jan 22 (midpoint Jan 21) give a 15-day offset, so Jan 16–Jan 26 before
                    // the period checks.
                    long offsetTicks = selectionStart.Ticks + selectionDurationTicks / 2 - (visibleStart.Ticks + visibleDurationTicks / 2);
                    start = visibleStart.AddToExtrema(offsetTicks);
                    // Keeps the shifted view inside the period. The start is clamped to
                    // PeriodStart, and if the end then passes PeriodEnd the view slides back to
                    // end there with its length kept. With PeriodEnd Jan 24, the example becomes
                    // Jan 14–Jan 24.
                    if (start < timeBar.PeriodStart)
                    {
                        start = timeBar.PeriodStart;
                    }

                    end = start.AddToExtrema(visibleDurationTicks);
                    if (end > timeBar.PeriodEnd)
                    {
                        end = timeBar.PeriodEnd;
                        start = new DateTime(end.Ticks - visibleDurationTicks);
                    }
                }

                // Start and end are applied together through SetVisiblePeriod.
                timeBar.SetVisiblePeriod(start, end);
            }
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Suspends visible range notifications while the selection thumb is dragged; the
        /// completion handler below resumes them.
        /// </summary>
        void OnSelectionThumbScrollStarted(object sender, RadRoutedEventArgs e)
        {
            this.SuspendVisibleRangeNotifications();
        }

        void OnSelectionThumbScrollCompleted(object sender, RadRoutedEventArgs e)
        {
            this.ResumeVisibleRangeNotifications();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Shows the left indicator when the selection begins before the visible range, and the
        /// right one when it ends after it; both show when the selection is wider than the view.
        /// Example: visible 5th–10th and selection 1st–7th shows the left indicator only.
        /// </summary>
        private void UpdateSelectionIndicatorsVisibility()
        {
            var visibleRange = this.ActualVisiblePeriodRange;

            var leftIndicatorVisibility = Visibility.Collapsed;
            if (this.ActualSelectionStart < visibleRange.Start)
            {
                leftIndicatorVisibility = Visibility.Visible;
            }

            var rightIndicatorVisibility = Visibility.Collapsed;
            if (this.ActualSelectionEnd > visibleRange.End)
            {
                rightIndicatorVisibility = Visibility.Visible;
            }

            this.LeftSelectionIndicatorVisibility = leftIndicatorVisibility;
            this.RightSelectionIndicatorVisibility = rightIndicatorVisibility;
        }

        /// <summary>
        /// Raises a SelectionChanged that was flagged before IsInitialized became true;
        /// EndControlInit calls it.
        /// </summary>
        private void EndSelectionInit()
        {
            if (this.isSelectionChangedEventDirty)
            {
                this.isSelectionChangedEventDirty = false;
                this.OnSelectionChanged();
            }
        }

        /// <summary>
        /// Does nothing without a virtualized child. Enabling pushes PeriodStart, PeriodEnd and the
        /// visible range to the child; disabling sets all three to null. Either way the content
        /// panel, if found, remeasures.
        /// </summary>
        private void OnEnableSparklineVirtualizationChanged()
        {
            ISupportsDateTimeVirtualization virtualizedChildTemp = this.VirtualizedChild;
            if (virtualizedChildTemp != null)
            {
                if (this.EnableSparklineVirtualization)
                {
                    virtualizedChildTemp.PeriodStart = this.PeriodStart;
                    virtualizedChildTemp.PeriodEnd = this.PeriodEnd;
                    virtualizedChildTemp.VisiblePeriod = this.ActualVisiblePeriodRange;
                }
                else
                {
                    virtualizedChildTemp.PeriodStart = null;
                    virtualizedChildTemp.PeriodEnd = null;
                    virtualizedChildTemp.VisiblePeriod = null;
                }

                var contentPaneltemp = this.ContentPanel;
                if (contentPaneltemp != null)
                {
                    contentPaneltemp.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Searches the descendants for the first TimeBarContentPanel; a found panel is cached and
        /// handed to the virtualized child as Owner. Finding none leaves the cache null for the
        /// next lookup.
        /// </summary>
        private void SetContentPanel()
        {
            TimeBarContentPanel contentPanel = this.GetFirstDescendantOfType<TimeBarContentPanel>();

            if (contentPanel != null)
            {
                this.ContentPanel = contentPanel;

                if (this.VirtualizedChild != null)
                {
                    this.VirtualizedChild.Owner = contentPanel;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Identifies the <see cref="SelectionChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTimeBar));

        /// <summary>
        /// Identifies the <see cref="HoveredPeriodChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent HoveredPeriodChangedEvent =
            EventManager.RegisterRoutedEvent("HoveredPeriodChanged", RoutingStrategy.Bubble, typeof(EventHandler<HoveredPeriodEventArgs>), typeof(RadTimeBar));

        /// <summary>
        /// Occurs when the Selection changes.
        /// </summary>
        [Description("Occurs when the Selection changes.")]
        public event RadRoutedEventHandler SelectionChanged
        {
            add
            {
                // Handlers are stored through the routed event system; the lock on the instance
                // serializes add and remove calls.
                lock (this)
                {
                    this.AddHandler(RadTimeBar.SelectionChangedEvent, value);
                }
            }
            remove
            {
                lock (this)
                {
                    this.RemoveHandler(RadTimeBar.SelectionChangedEvent, value);
                }
            }
        }

        /// <summary>
        /// Occurs when the HoveredPeriod changes.
        /// </summary>
        [Description("Occurs when the HoveredPeriod changes.")]
        public event EventHandler<HoveredPeriodEventArgs> HoveredPeriodChanged
        {
            add
            {
                lock (this)
                {
                    this.AddHandler(RadTimeBar.HoveredPeriodChangedEvent, value);
                }
            }
            remove
            {
                lock (this)
                {
                    this.RemoveHandler(RadTimeBar.HoveredPeriodChangedEvent, value);
                }
            }
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Set when a SelectionChanged was due but deferred; cleared by whichever of SetSelection
        /// or EndSelectionInit raises it.
        /// </summary>
        bool isSelectionChangedEventDirty;
        /// <summary>
        /// True only inside SetSelection; makes the Selection change callback defer the event
        /// instead of raising it.
        /// </summary>
        bool selectionChangedEventSuspended;

        /// <summary>
        /// True while CoerceSelectionStart is assigning Selection, so the Selection callback skips
        /// re-coercing SelectionStart.
        /// </summary>
        bool isCoercingSelectionStart;
        /// <summary>
        /// True while CoerceSelectionEnd is assigning Selection; selects CoerceLeftToBounds in
        /// CoerceSelection and stops the Selection callback from re-coercing SelectionEnd.
        /// </summary>
        bool isCoercingSelectionEnd;
        /// <summary>
        /// True while Selection's values are copied into the edges, by the Selection callback or
        /// SetSelection; makes the edge coercions return Selection's values instead of building a
        /// new Selection.
        /// </summary>
        bool isCoercingSelection;

        SelectionThumb selectionThumb;
        ISupportsDateTimeVirtualization virtualizedChild;

        TimeBarContentPanel contentPanel;
        /// <summary>
        /// Last Selection request before clamping, recorded by CoerceSelection; the edge coercions
        /// pair a new edge with the other edge taken from here.
        /// </summary>
        SelectionRange<DateTime> desiredSelection;

        #endregion
    }
}
