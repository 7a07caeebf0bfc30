/*
 * Turns an ItemsSource into a cached, range-scaled set of sparkline points that derived controls
 * draw, and keeps that set current as data, paths and settings change. A new source is wrapped in
 * a data-point view built by the derived class, which also receives the X and Y paths. Changes to
 * the view, the paths or the empty-point setting reset the point cache and then run in order:
 * stamp the empty-point behaviour, renumber, recompute ranges, recompute the zero line. When the X
 * values are dates and the date-time virtualization period and visible period are both set and
 * non-degenerate, the X range is pinned to the period's ticks. In that mode a zoom factor and
 * origin are derived from the visible window, and only the points in that window are exposed.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.TimeBar;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// An abstract class containing the common logic for the <see cref="RadLineSparkline"/>, <see cref="RadColumnSparkline"/> and <see cref="RadWinLossSparkline"/>
    /// </summary>
    public abstract class RadSparklineBase : Control, ISupportsDateTimeVirtualization
    {
        /// <summary>
        /// Identifies the <see cref="YValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YValuePathProperty = DependencyProperty.Register("YValuePath", typeof(string), typeof(RadSparklineBase), new PropertyMetadata(YValuePathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="XValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XValuePathProperty = DependencyProperty.Register("XValuePath", typeof(string), typeof(RadSparklineBase), new PropertyMetadata(XValuePathPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AutoRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoRangeProperty = DependencyProperty.Register("AutoRange", typeof(bool), typeof(RadSparklineBase), new PropertyMetadata(true, OnAutoRangeChanged));

        /// <summary>
        /// Identifies the <see cref="AxisVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisVisibilityProperty = DependencyProperty.Register("AxisVisibility", typeof(Visibility), typeof(RadSparklineBase), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the <see cref="AxisStroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisStrokeProperty = DependencyProperty.Register("AxisStroke", typeof(Brush), typeof(RadSparklineBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadSparklineBase), new PropertyMetadata(ItemsSourcePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MaxYValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxYValueProperty = DependencyProperty.Register("MaxYValue", typeof(double), typeof(RadSparklineBase), new PropertyMetadata(double.NaN, OnMinMaxChanged));

        /// <summary>
        /// Identifies the <see cref="MinYValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinYValueProperty = DependencyProperty.Register("MinYValue", typeof(double), typeof(RadSparklineBase), new PropertyMetadata(double.NaN, OnMinMaxChanged));

        /// <summary>
        /// Identifies the <see cref="MinXValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinXValueProperty = DependencyProperty.Register("MinXValue", typeof(double), typeof(RadSparklineBase), new PropertyMetadata(double.NaN, OnMinMaxChanged));

        /// <summary>
        /// Identifies the <see cref="MaxXValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxXValueProperty = DependencyProperty.Register("MaxXValue", typeof(double), typeof(RadSparklineBase), new PropertyMetadata(double.NaN, OnMinMaxChanged));

        /// <summary>
        /// Identifies the <see cref="EmptyPointBehavior"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EmptyPointBehaviorProperty = DependencyProperty.Register("EmptyPointBehavior", typeof(EmptyPointBehavior), typeof(RadSparklineBase), new PropertyMetadata(OnEmptyPointBehaviorChanged));

        /// <summary>
        /// Identifies the <see cref="ShowAxis"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowAxisProperty = DependencyProperty.Register("ShowAxis", typeof(bool), typeof(RadSparklineBase), new PropertyMetadata(OnShowAxisChanged));

        /// <summary>
        /// Identifies the <see cref="ZeroYPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZeroYPositionProperty = DependencyProperty.Register("ZeroYPosition", typeof(double), typeof(RadSparklineBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="AxisOriginValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisOriginValueProperty = DependencyProperty.Register("AxisOriginValue", typeof(double), typeof(RadSparklineBase), new PropertyMetadata(0.0, OnAxisOriginValueChanged));

        /// <summary>
        /// Identifies the <see cref="AxisWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisWidthProperty = DependencyProperty.Register("AxisWidth", typeof(double), typeof(RadSparklineBase), new PropertyMetadata());

        /// <summary>
        /// X and Y scaling ranges, rebuilt by UpdateRange and copied onto every data point so that
        /// each point scales itself against the same bounds.
        /// </summary>
        private DataRange xRange;
        private DataRange yRange;
        /// <summary>
        /// Scaled X position of the visible window's start; zero when virtualization is off.
        /// </summary>
        private double visibleXRangeOrigin;
        /// <summary>
        /// The data-point view over the current ItemsSource. It is replaced, and the old one
        /// disposed and unsubscribed, whenever ItemsSource changes, and it is null when there is no
        /// source.
        /// </summary>
        private IDataPointsCollectionView<SparkDataPoint> projectedView;
        /// <summary>
        /// Flag that lets VisualDataPoints rebuild its filtered list lazily. Every handler that
        /// changes data, paths or empty-point behaviour clears it before doing anything that reads
        /// the points.
        /// </summary>
        private bool visualDataPointsCached;
        private IEnumerable<VisualDataPoint> visualDataPoints;
        /// <summary>
        /// Period bounds and visible window, set through ISupportsDateTimeVirtualization; together
        /// with isDateTime they decide IsVirtualizationEnabled.
        /// </summary>
        private DateTime? periodStart;
        private DateTime? periodEnd;
        private SelectionRange<DateTime>? visiblePeriod;
        private bool isDateTime;

        /// <summary>
        /// Defines how many times the current X range 
        /// is greater than the visible X range.
        /// </summary>
        private double zoomFactor = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadSparklineBase"/> class.
        /// </summary>
        protected RadSparklineBase()
        {
            // A size change alters ActualHeight, so the zero-line position has to be recomputed.
            this.SizeChanged += this.OnSizeChanged;
            TelerikLicense.Verify(this);
        }

        /// <summary>
        /// Gets or sets the AutoRange
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the AutoRange")]
        public bool AutoRange
        {
            get
            {
                return (bool)this.GetValue(RadSparklineBase.AutoRangeProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.AutoRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the AxisOriginValue
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the AxisOriginValue")]
        public double AxisOriginValue
        {
            get
            {
                return (double)this.GetValue(RadSparklineBase.AxisOriginValueProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.AxisOriginValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the AxisWidth
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the AxisWidth")]
        public double AxisWidth
        {
            get
            {
                return (double)this.GetValue(RadSparklineBase.AxisWidthProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.AxisWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the axis stroke
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the axis stroke")]
        public Brush AxisStroke
        {
            get
            {
                return (Brush)this.GetValue(RadSparklineBase.AxisStrokeProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.AxisStrokeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the EmptyPointBehavior
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the EmptyPointBehavior")]
        public EmptyPointBehavior EmptyPointBehavior
        {
            get
            {
                return (EmptyPointBehavior)this.GetValue(RadSparklineBase.EmptyPointBehaviorProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.EmptyPointBehaviorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets items source property
        /// </summary>
        [System.ComponentModel.Description("Gets or sets items source property")]
        public IEnumerable ItemsSource
        {
            get
            {
                return this.GetValue(RadSparklineBase.ItemsSourceProperty) as IEnumerable;
            }
            set
            {
                this.SetValue(RadSparklineBase.ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the MaxYValue
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the MaxYValue")]
        public double MaxYValue
        {
            get
            {
                return (double)this.GetValue(RadSparklineBase.MaxYValueProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.MaxYValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the MinYValue
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the MinYValue")]
        public double MinYValue
        {
            get
            {
                return (double)this.GetValue(RadSparklineBase.MinYValueProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.MinYValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the MinXValue
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the MinXValue")]
        public double MinXValue
        {
            get
            {
                return (double)this.GetValue(RadSparklineBase.MinXValueProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.MinXValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the MaxXValue
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the MaxXValue")]
        public double MaxXValue
        {
            get
            {
                return (double)this.GetValue(RadSparklineBase.MaxXValueProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.MaxXValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show axis
        /// </summary>
        [System.ComponentModel.Description("Gets or sets a value indicating whether to show axis")]
        public bool ShowAxis
        {
            get
            {
                return (bool)this.GetValue(RadSparklineBase.ShowAxisProperty);
            }
            set
            {
                this.SetValue(RadSparklineBase.ShowAxisProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the X value path
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the X value path")]
        public string XValuePath
        {
            get
            {
                return this.GetValue(RadSparklineBase.XValuePathProperty) as string;
            }
            set
            {
                this.SetValue(RadSparklineBase.XValuePathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Y value path
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the Y value path")]
        public string YValuePath
        {
            get
            {
                return this.GetValue(RadSparklineBase.YValuePathProperty) as string;
            }
            set
            {
                this.SetValue(RadSparklineBase.YValuePathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the zero y position.
        /// </summary>
        /// <value>
        /// The zero y position.
        /// </value>
        public double ZeroYPosition
        {
            get
            {
                return (double)this.GetValue(RadSparklineBase.ZeroYPositionProperty);
            }
            internal set
            {
                this.SetValue(RadSparklineBase.ZeroYPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets the visibility
        /// </summary>
        public Visibility AxisVisibility
        {
            get
            {
                return (Visibility)this.GetValue(RadSparklineBase.AxisVisibilityProperty);
            }

            private set
            {
                this.SetValue(RadSparklineBase.AxisVisibilityProperty, value);
            }
        }

        FrameworkElement ISupportsDateTimeVirtualization.Owner { get; set; }

        /// <summary>
        /// The setter records whether virtualization was on before assigning, so that PeriodChanged
        /// can tell whether this change switched it on or off.
        /// </summary>
        DateTime? ISupportsDateTimeVirtualization.PeriodStart
        {
            get
            {
                return this.periodStart;
            }
            set
            {
                // Assigning the same value does nothing, which avoids recomputing ranges.
                if (this.periodStart != value)
                {
                    bool wasEnabled = this.IsVirtualizationEnabled;
                    this.periodStart = value;
                    bool isVirtualizationToggled = wasEnabled != this.IsVirtualizationEnabled;
                    this.PeriodChanged(isVirtualizationToggled);
                }
            }
        }

        DateTime? ISupportsDateTimeVirtualization.PeriodEnd
        {
            get
            {
                return this.periodEnd;
            }
            set
            {
                if (this.periodEnd != value)
                {
                    bool wasEnabled = this.IsVirtualizationEnabled;
                    this.periodEnd = value;
                    bool isVirtualizationToggled = wasEnabled != this.IsVirtualizationEnabled;
                    this.PeriodChanged(isVirtualizationToggled);
                }
            }
        }

        /// <summary>
        /// The setter only acts when virtualization is on after the change, or was just switched by
        /// it. On a switch, UpdateRange runs before OnVisibleDataChanged so the zoom is computed
        /// against the X range of the new mode, either period ticks or data extent.
        /// </summary>
        SelectionRange<DateTime>? ISupportsDateTimeVirtualization.VisiblePeriod
        {
            get
            {
                return this.visiblePeriod;
            }
            set
            {
                if (this.visiblePeriod != value)
                {
                    bool wasEnabled = this.IsVirtualizationEnabled;
                    this.visiblePeriod = value;
                    if (this.IsVirtualizationEnabled || wasEnabled != this.IsVirtualizationEnabled)
                    {
                        if (wasEnabled != this.IsVirtualizationEnabled)
                        {
                            this.IsVirtualizationEnabledChanged();
                            this.UpdateRange();
                        }

                        this.OnVisibleDataChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Reports only whether the X values are dates; the period checks live in the internal
        /// IsVirtualizationEnabled.
        /// </summary>
        bool ISupportsDateTimeVirtualization.IsVirtualizationEnabled
        {
            get { return this.IsDateTime; }
        }

        internal DateTime? PeriodStart
        {
            get { return ((ISupportsDateTimeVirtualization)this).PeriodStart; }
        }

        internal DateTime? PeriodEnd
        {
            get { return ((ISupportsDateTimeVirtualization)this).PeriodEnd; }
        }

        internal SelectionRange<DateTime>? VisiblePeriod
        {
            get { return ((ISupportsDateTimeVirtualization)this).VisiblePeriod; }
        }

        internal IDataPointsCollectionView<SparkDataPoint> DataPointsView
        {
            get
            {
                return this.projectedView;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [using indexed mode].
        /// </summary>
        internal bool UsingIndexedMode
        {
            // Indexed mode is used when no X path is set: points are positioned by their order
            // (XIndex assigned in UpdateIndeces) instead of by a bound X value.
            get
            {
                return string.IsNullOrEmpty(this.XValuePath);
            }
        }

        /// <summary>
        /// Gets the X range.
        /// </summary>
        /// <value>
        /// The X range.
        /// </value>
        internal DataRange XRange
        {
            get
            {
                return this.xRange;
            }
        }

        /// <summary>
        /// Gets the Y range.
        /// </summary>
        /// <value>
        /// The Y range.
        /// </value>
        internal DataRange YRange
        {
            get
            {
                return this.yRange;
            }
        }

        /// <summary>
        /// Ratio of the full X span to the visible X span, computed in OnVisibleDataChanged; it is
        /// 1 when virtualization is off.
        /// </summary>
        internal double ZoomFactor
        {
            get
            {
                return this.zoomFactor;
            }
            set
            {
                this.zoomFactor = value;
            }
        }

        internal double VisibleXRangeOrigin
        {
            get
            {
                return this.visibleXRangeOrigin;
            }
            set
            {
                this.visibleXRangeOrigin = value;
            }
        }

        internal IEnumerable<VisualDataPoint> VisibleVisualDataPoints
        {
            get
            {
                // Without virtualization every cached point is visible; with it, the list is cut
                // to the visible window.
                IEnumerable<VisualDataPoint> allDataPoints = this.VisualDataPoints;
                if (allDataPoints == null || !this.IsVirtualizationEnabled)
                {
                    return allDataPoints;
                }

                return this.GetVisibleVisualDataPoints();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the virtualization is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if its enabled; otherwise, <c>false</c>.
        /// </value>
        internal bool IsVirtualizationEnabled
        {
            get
            {
                // Virtualization needs all of the following: date X values, both period bounds set
                // and different, and a visible period whose start differs from its end. A
                // zero-length window or period counts as off.
                if (((ISupportsDateTimeVirtualization)this).IsVirtualizationEnabled)
                {
                    DateTime? start = this.PeriodStart;
                    DateTime? end = this.PeriodEnd;
                    SelectionRange<DateTime>? visiblePeriod = this.VisiblePeriod;
                    if (start != null && end != null && start != end && visiblePeriod != null)
                    {
                        return visiblePeriod.Value.Start != visiblePeriod.Value.End;
                    }

                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the actual VisualDataPoints used for the rendering.
        /// </summary>
        protected IEnumerable<VisualDataPoint> VisualDataPoints
        {
            get
            {
                // Rebuilt only after a cache reset. The result keeps only points that have an X
                // value, and under DropPoint it also drops empty points. ToList fixes the result
                // so that later enumerations see the same items in the same order.
                if (!this.visualDataPointsCached)
                {
                    IEnumerable<VisualDataPoint> dataPoints = null;
                    if (this.DataPointsView != null)
                    {
                        dataPoints = this.projectedView.Cast<VisualDataPoint>().Where(dataPoint => dataPoint.XValue.HasValue);
                        if (this.EmptyPointBehavior == EmptyPointBehavior.DropPoint)
                        {
                            dataPoints = dataPoints.Where(dataPoint => !dataPoint.IsEmpty);
                        }

                        // Materializing here means the filters run once per reset rather than on
                        // every read.
                        dataPoints = dataPoints.ToList();
                    }

                    // Stays null when there is no view, and callers test for that null.
                    this.visualDataPoints = dataPoints;
                    this.visualDataPointsCached = true;
                }

                return this.visualDataPoints;
            }
        }

        private bool IsDateTime
        {
            get
            {
                return this.isDateTime;
            }
            // Same toggle check as the period setters. In addition, when virtualization switches,
            // the owner's measure is invalidated because the layout of the visible data changes.
            set
            {
                if (this.isDateTime != value)
                {
                    bool wasEnabled = this.IsVirtualizationEnabled;
                    this.isDateTime = value;
                    bool isVirtualizationToggled = wasEnabled != this.IsVirtualizationEnabled;
                    if (this.IsVirtualizationEnabled || isVirtualizationToggled)
                    {
                        if (isVirtualizationToggled)
                        {
                            this.IsVirtualizationEnabledChanged();
                            this.UpdateRange();
                        }

                        this.OnVisibleDataChanged();
                        if (isVirtualizationToggled)
                        {
                            FrameworkElement owner = ((ISupportsDateTimeVirtualization)this).Owner;
                            if (owner != null)
                            {
                                owner.InvalidateMeasure();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Lets derived classes apply the current zoom and origin to their template parts as
            // soon as those parts exist.
            this.UpdateItemsPanelsZoomSettings();
        }

        /// <summary>
        /// Generates the data points view for the given source.
        /// </summary>
        /// <param name="newSource">The new source.</param>
        /// <returns>The data points view.</returns>
        internal abstract IDataPointsCollectionView<SparkDataPoint> GenerateDataPointsView(IEnumerable newSource);

        /// <summary>
        /// Updates the items panels zoom settings.
        /// </summary>
        internal virtual void UpdateItemsPanelsZoomSettings()
        {
        }

        /// <summary>
        /// Tries the get visible range.
        /// </summary>
        /// <param name="startIndex">Start index of the new render items.</param>
        /// <param name="endIndex">End index of the new render items.</param>
        /// <param name="dataPoints">The data points passed to the method.</param>
        /// <returns>
        /// False if there are no visible datapoints; Otherwise true.
        /// </returns>
        internal bool TryGetVisibleRange(out int startIndex, out int endIndex, IEnumerable dataPoints)
        {
            // Both indices start at -1 so that callers receive a defined value when the method
            // returns false.
            startIndex = -1;
            endIndex = -1;
            // Array.BinarySearch below expects the array sorted by X and uses the elements' own
            // comparison against a tick count.
            VisualDataPoint[] allDataPoints = dataPoints.Cast<VisualDataPoint>().ToArray();
            if (allDataPoints == null || this.VisiblePeriod == null)
            {
                return false;
            }

            DateTime start = this.VisiblePeriod.Value.Start;
            DateTime end = this.VisiblePeriod.Value.End;
            long startTicks = start.Ticks;
            long endTicks = end.Ticks;

            // A negative result is the complement of the insertion point. Stepping back one index
            // includes the last point before the window. Example: X ticks 10, 20, 30, 40 and start
            // 25 give ~2, so the start index is 1, the point at 20.
            startIndex = Array.BinarySearch(allDataPoints, startTicks);
            if (startIndex < 0)
            {
                startIndex = Math.Max(0, ~startIndex - 1);
                // Only an empty array reaches this: ~0 - 1 is clamped to 0, which is not less than
                // the length of 0, so there is nothing visible.
                if (startIndex >= allDataPoints.Length)
                {
                    return false;
                }
            }
            else
            {
                // An exact hit may land on any of several points with equal X. The loop walks back
                // and moves the start to the earliest point with that X, so none of the duplicates
                // is cut off.
                for (int i = startIndex - 1; i >= 0; i--)
                {
                    double? startDataPointXValue = allDataPoints[startIndex].XValue;
                    double? dataPointXValue = allDataPoints[i].XValue;
                    if (startDataPointXValue.GetValueOrDefault() == dataPointXValue.GetValueOrDefault() &&
                        startDataPointXValue.HasValue == dataPointXValue.HasValue)
                    {
                        startIndex = i;
                    }
                }
            }

            // For a miss, the insertion point itself is the first point after the window end, so
            // that point is included. Example: end 35 over 10, 20, 30, 40 gives ~3, so the end
            // index is 3; end 50 gives 4, which is clamped to the last index, 3.
            endIndex = Array.BinarySearch(allDataPoints, endTicks);
            if (endIndex < 0)
            {
                endIndex = ~endIndex;
                if (endIndex >= allDataPoints.Length)
                {
                    endIndex = allDataPoints.Length - 1;
                }
            }
            else
            {
                // Mirror of the start loop: it moves the end index to the last point that shares
                // the matched X value.
                for (int i = endIndex + 1, count = allDataPoints.Length; i < count; i++)
                {
                    double? endDataPointXValue = allDataPoints[endIndex].XValue;
                    double? dataPointXValue = allDataPoints[i].XValue;
                    if (endDataPointXValue.GetValueOrDefault() == dataPointXValue.GetValueOrDefault() &&
                        endDataPointXValue.HasValue == dataPointXValue.HasValue)
                    {
                        endIndex = i;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tries the get visible range.
        /// </summary>
        /// <param name="startIndex">Start index of the new render items.</param>
        /// <param name="endIndex">End index of the new render items.</param>
        /// <returns>
        /// False if there are no visible datapoints; Otherwise true.
        /// </returns>
        internal bool TryGetVisibleRange(out int startIndex, out int endIndex)
        {
            // Uses the filtered cached points so that the indices match the list
            // GetVisibleVisualDataPoints indexes into.
            return this.TryGetVisibleRange(out startIndex, out endIndex, this.VisualDataPoints);
        }

        /// <summary>
        /// If overridden in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to use in the implementation of UI automation.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> that is used for the UI automation.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new Telerik.Windows.Automation.Peers.RadSparklineBaseAutomationPeer(this);
        }

        /// <summary>
        /// Occurs when the Virtualization is enabled.
        /// </summary>
        protected virtual void IsVirtualizationEnabledChanged()
        {
        }

        protected virtual void CalculateYPosition()
        {
            // The scaled origin is measured from the bottom, so it is subtracted from the height.
            // Example: height 100 and a scaled origin of 0.25 put the zero line at 75.
            this.ZeroYPosition = this.ActualHeight - (this.yRange.ScaleToRange(this.AxisOriginValue) * this.ActualHeight);
        }

        protected virtual void OnRangeChanged()
        {
            this.CalculateYPosition();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // When a dimension is unbounded, 0 is reported for it instead of the base result, so
            // the control adds nothing to that dimension and a parent's size decides it.
            var result = base.MeasureOverride(availableSize);
            
            if (double.IsInfinity(availableSize.Height))
            {
                result.Height = 0;
            }

            if (double.IsInfinity(availableSize.Width))
            {
                result.Width = 0;
            }

            // The measured width is published as the axis width for templates to bind to.
            this.AxisWidth = result.Width;
            return result;
        }

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        protected virtual void OnDataChanged()
        {
            // The zero line depends on yRange, which only exists once a view has been ranged.
            if (this.projectedView != null)
            {
                this.CalculateYPosition();
            }
        }

        protected virtual void OnVisibleDataChanged()
        {
            if (this.IsVirtualizationEnabled)
            {
                // Safe to read Value here because IsVirtualizationEnabled has already confirmed
                // that the visible period is set.
                var visiblePeriod = this.VisiblePeriod.Value;
                DateTime startTime = visiblePeriod.Start;
                DateTime endTime = visiblePeriod.End;

                // Example: if the scaled full span is 1 and the window scales from 0.25 to 0.75,
                // the origin is 0.25 and the zoom factor is 1 / 0.5 = 2.
                this.VisibleXRangeOrigin = this.XRange.ScaleToRange(startTime.Ticks);
                double xValuesSpan = this.XRange.ScaleToRange(this.XRange.Max) - this.XRange.ScaleToRange(this.XRange.Min);
                double visibleXValuesSpan = this.XRange.ScaleToRange(endTime.Ticks) - this.VisibleXRangeOrigin;
                this.ZoomFactor = xValuesSpan / visibleXValuesSpan;
            }
            else
            {
                this.VisibleXRangeOrigin = 0;
                this.ZoomFactor = 1.0;
            }

            // The zoom settings are applied first so that the panel update uses the new origin and
            // factor.
            this.UpdateItemsPanelsZoomSettings();
            this.UpdateItemsPanels();
        }

        protected virtual void OnEmptyPointBehaviorChanged()
        {
            // The cache is cleared first because DropPoint changes which points pass the filter.
            this.visualDataPointsCached = false;
            IEnumerable<SparkDataPoint> dataPoints = this.DataPointsView;

            // With no points there is nothing to re-stamp, index or range.
            if (dataPoints != null && dataPoints.Count() > 0)
            {
                // Order matters: points receive the new behaviour, then indices are renumbered
                // over the refiltered list, then ranges are computed from the result before
                // redraw.
                this.UpdateEmptyValues(dataPoints);
                this.UpdateIndeces();
                this.UpdateRange();
                this.OnDataChanged();
                this.UpdateItemsPanels();
            }
        }

        /// <summary>
        /// Occurs when the size is changed
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {            
            this.CalculateYPosition();
        }

        /// <summary>
        /// Updates the items panels.
        /// </summary>
        protected virtual void UpdateItemsPanels()
        {
        }

        private static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadSparklineBase sparkline = sender as RadSparklineBase;
            // Passes null when the new value is not an IEnumerable, which clears the view.
            sparkline.OnItemsSourceChanged(e.NewValue as IEnumerable);
        }

        private static void OnAutoRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadSparklineBase).UpdateRange();
        }

        private static void OnAxisOriginValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadSparklineBase).CalculateYPosition();
        }

        private static void OnEmptyPointBehaviorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadSparklineBase).OnEmptyPointBehaviorChanged();
        }

        private static void OnMinMaxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadSparklineBase sparkline = sender as RadSparklineBase;
            sparkline.UpdateRange();
        }

        private static void OnShowAxisChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadSparklineBase sparkline = sender as RadSparklineBase;

            // AxisVisibility has a private setter and is driven only from ShowAxis here.
            if ((bool)e.NewValue)
            {
                sparkline.AxisVisibility = Visibility.Visible;
            }
            else
            {
                sparkline.AxisVisibility = Visibility.Collapsed;
            }
        }

        private static void XValuePathPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            RadSparklineBase sparkline = target as RadSparklineBase;
            sparkline.OnXValuePathPropertyChanged();
        }

        private static void YValuePathPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            RadSparklineBase sparkline = target as RadSparklineBase;
            sparkline.OnYValuePathPropertyChanged();
        }

        private static void GetExtrema(out double minY, out double maxY, out double minX, out double maxX, IEnumerable<SparkDataPoint> dataPoints)
        {
            // Minimums start at double.MaxValue and maximums at double.MinValue. If no usable
            // value is found, the pair stays inverted: min is greater than max.
            minY = double.MaxValue;
            maxY = double.MinValue;
            minX = double.MaxValue;
            maxX = double.MinValue;

            foreach (SparkDataPoint dataPoint in dataPoints)
            {
                // Reads Value without a check, so callers must pass only points that have an X
                // value, as UpdateRange does.
                double x = dataPoint.XValue.Value;
                // NaN values are skipped for both axes and do not affect the extremes. Example: Y
                // values 3, NaN and 8 give minY 3 and maxY 8.
                if (!double.IsNaN(x))
                {
                    if (minX > x)
                    {
                        minX = x;
                    }

                    if (maxX < x)
                    {
                        maxX = x;
                    }
                }

                if (dataPoint.YValue != null)
                {
                    if (dataPoint.YValue != null)
                    {
                        double y = dataPoint.YValue.Value;
                        if (!double.IsNaN(y))
                        {
                            if (minY > y)
                            {
                                minY = y;
                            }

                            if (maxY < y)
                            {
                                maxY = y;
                            }
                        }
                    }
                }
            }
        }

        private void PeriodChanged(bool isVirtualizationToggled)
        {
            // Nothing is recomputed while virtualization stays off. The range is always refreshed
            // before the visible data because the zoom is derived from XRange.
            if (this.IsVirtualizationEnabled || isVirtualizationToggled)
            {
                if (isVirtualizationToggled)
                {
                    this.IsVirtualizationEnabledChanged();
                }

                this.UpdateRange();
                this.OnVisibleDataChanged();
            }
        }

        private void OnXValuePathPropertyChanged()
        {
            // Before a source exists there is no view to update; UpdateProjectedView copies both
            // paths onto the view when it is created.
            if (this.projectedView != null)
            {
                this.visualDataPointsCached = false;
                this.projectedView.XValuePath = this.XValuePath;
                this.OnValuePathChanged();
            }
        }

        private void OnYValuePathPropertyChanged()
        {
            if (this.projectedView != null)
            {
                this.visualDataPointsCached = false;
                this.projectedView.YValuePath = this.YValuePath;
                this.OnValuePathChanged();
            }
        }

        private void UpdateProjectedView()
        {
            if (this.projectedView != null)
            {
                this.projectedView.XValuePath = this.XValuePath;
                this.projectedView.YValuePath = this.YValuePath;
            }
        }

        private void ProjectedViewItemChanged(object sender, ItemChangedEventArgs e)
        {
            // Only changes to a point's X or Y value require re-indexing and re-ranging; other
            // property changes are ignored.
            if (e.PropertyName == "XValue" || e.PropertyName == "YValue")
            {
                this.visualDataPointsCached = false;
                this.OnValuePathChanged();
            }
        }

        private void ProjectedViewCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.visualDataPointsCached = false;
            if (e.NewItems != null)
            {
                // Only newly added points receive the empty-point behaviour; existing points
                // already carry it.
                this.UpdateEmptyValues(e.NewItems.Cast<SparkDataPoint>());
            }

            this.UpdateIndeces();
            this.UpdateRange();
            this.OnDataChanged();
        }

        private void OnItemsSourceChanged(IEnumerable newSource)
        {
            // The old view is disposed and its handlers detached, so a stale view cannot reach
            // this control.
            if (this.projectedView != null)
            {
                this.projectedView.Dispose();
                this.projectedView.ItemChanged -= this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged -= this.ProjectedViewCollectionChanged;
            }

            this.visualDataPointsCached = false;
            if (newSource == null)
            {
                this.projectedView = null;
                // With no source the X values cannot be dates, which turns virtualization off if
                // it was on.
                this.IsDateTime = false;
            }
            else
            {
                this.projectedView = this.GenerateDataPointsView(newSource);
                // The paths are applied before the handlers attach and before the points are read,
                // so the first cache build sees the bound values.
                this.UpdateProjectedView();
                this.projectedView.ItemChanged += this.ProjectedViewItemChanged;
                this.projectedView.CollectionChanged += this.ProjectedViewCollectionChanged;

                // Reading VisualDataPoints here fills the cache. The first point with an X value
                // decides whether the whole series is treated as date-time.
                IEnumerable<VisualDataPoint> cachedPoints = this.VisualDataPoints;
                bool isDateTime = false;
                if (cachedPoints != null)
                {
                    var firstDataPoint = cachedPoints.FirstOrDefault(dataPoint => dataPoint.XValue.HasValue);
                    isDateTime = firstDataPoint != null && firstDataPoint.IsDateTimePoint;
                }
                // Setting IsDateTime can toggle virtualization, which runs its own range and
                // visible-data update before the steps below.
                this.IsDateTime = isDateTime;

                this.UpdateEmptyValues(this.projectedView);
                this.UpdateIndeces();
                this.UpdateRange();
            }

            // Runs for both a new and a cleared source. It only recomputes the zero line when a
            // view exists.
            this.OnDataChanged();
        }

        private void OnValuePathChanged()
        {
            this.UpdateIndeces();
            this.UpdateRange();
            this.UpdateItemsPanels();
            this.OnDataChanged();
        }

        private void UpdateEmptyValues(IEnumerable<SparkDataPoint> dataPointsToUpdate)
        {
            foreach (SparkDataPoint dataPoint in dataPointsToUpdate)
            {
                dataPoint.EmptyPointBehavior = this.EmptyPointBehavior;
            }
        }

        /// <summary>
        /// Only in indexed mode: each point in the filtered cache receives its position, 0, 1, 2
        /// and so on, so dropped points leave no gaps in the numbering.
        /// </summary>
        private void UpdateIndeces()
        {
            var dataPoints = this.VisualDataPoints;
            if (!this.UsingIndexedMode || dataPoints == null)
            {
                return;
            }

            int index = 0;
            foreach (var dataPoint in dataPoints)
            {
                dataPoint.XIndex = index++;
            }
        }

        private void UpdateRange()
        {
            IEnumerable<SparkDataPoint> dataPoints = this.DataPointsView;
            // Count() enumerates the view. With no points the method returns early and leaves the
            // previous ranges and points untouched.
            bool hasDataPoints = dataPoints != null && dataPoints.Count() > 0;

            if (!hasDataPoints)
            {
                return;
            }

            double outputMinY = this.MinYValue;
            double outputMaxY = this.MaxYValue;
            double outputMinX = this.MinXValue;
            double outputMaxX = this.MaxXValue;

            double minY;
            double maxY;
            double minX;
            double maxX;
            // Extremes are taken only over points that have an X value, as GetExtrema requires.
            GetExtrema(out minY, out maxY, out minX, out maxX, dataPoints.Where(dataPoint => dataPoint.XValue.HasValue));

            // AutoRange, which is on by default, replaces any explicit minimum and maximum with
            // the data extremes. Otherwise each explicit bound left as NaN falls back to the data.
            // Example: AutoRange off, MinYValue 0, others NaN, and Y values 3 and 8 give a Y range
            // of 0 to 8.
            if (this.AutoRange)
            {
                outputMinY = minY;
                outputMaxY = maxY;
                outputMinX = minX;
                outputMaxX = maxX;
            }
            else
            {
                if (double.IsNaN(outputMinY))
                {
                    outputMinY = minY;
                }

                if (double.IsNaN(outputMaxY))
                {
                    outputMaxY = maxY;
                }

                if (double.IsNaN(outputMinX))
                {
                    outputMinX = minX;
                }

                if (double.IsNaN(outputMaxX))
                {
                    outputMaxX = maxX;
                }
            }

            // Under virtualization the X range is the whole period in ticks, whatever the data or
            // explicit bounds are, so the visible window scales within the period.
            if (this.IsVirtualizationEnabled)
            {
                outputMinX = this.PeriodStart.Value.Ticks;
                outputMaxX = this.PeriodEnd.Value.Ticks;
            }

            this.yRange = new DataRange(outputMinY, outputMaxY);
            this.xRange = new DataRange(outputMinX, outputMaxX);

            // Every point in the view receives the shared ranges, including points without an X
            // value.
            foreach (var dataPoint in dataPoints)
            {
                dataPoint.YRange = this.YRange;
                dataPoint.XRange = this.XRange;
            }

            // The zero line depends on the new Y range, so it is recomputed through
            // OnRangeChanged.
            this.OnRangeChanged();
        }

        private IEnumerable<VisualDataPoint> GetVisibleVisualDataPoints()
        {
            List<VisualDataPoint> visibleDataPoints = new List<VisualDataPoint>();
            int startIndex, endIndex;

            // When there is no visible range, an empty list is returned instead of null.
            if (!this.TryGetVisibleRange(out startIndex, out endIndex))
            {
                return visibleDataPoints;
            }

            VisualDataPoint[] allDataPoints = this.VisualDataPoints.ToArray();

            // Both bounds are inclusive, so the neighbouring points that TryGetVisibleRange adds
            // outside the window are part of the result.
            for (int i = startIndex; i <= endIndex; i++)
            {
                visibleDataPoints.Add(allDataPoints[i]);
            }

            return visibleDataPoints;
        }
    }
}
