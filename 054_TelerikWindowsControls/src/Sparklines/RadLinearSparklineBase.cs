/*
 * Turns the sparkline's visible data points into pixel line points and keeps a collection of
 * indicator points: markers, negative, first, last, low and high, each with a brush, a style and a
 * type. Data, visible-data, range and size changes each rebuild LinePoints and then show or hide
 * the line depending on whether at least two points exist. Indicator sync runs PopulateIndicators,
 * which tags points in a fixed order so later categories overwrite earlier ones, then adds new
 * indicators, removes those no longer among the visual points and collapses the rest. Zoom
 * settings are also pushed to the indicators panel.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a base class for sparklines that draw their data points as a line and show indicators for them.
    /// </summary>
    public abstract class RadLinearSparklineBase : RadIndicatedSparklineBase
    {
        /// <summary>
        /// Identifies the <see cref="LinePoints" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty LinePointsProperty 
            = DependencyProperty.Register("LinePoints", typeof(PointCollection), typeof(RadLinearSparklineBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="IndicatorsPoints" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicatorsPointsProperty 
            = DependencyProperty.Register("IndicatorsPoints", typeof(DataPointCollection), typeof(RadLinearSparklineBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="IndicatorsVisibility" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicatorsVisibilityProperty 
            = DependencyProperty.Register("IndicatorsVisibility", typeof(Visibility), typeof(RadLinearSparklineBase), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the <see cref="IndicatorsVisiblity" /> dependency property.
        /// </summary>
        [Obsolete("Use IndicatorsVisibilityProperty instead.")]
        public static readonly DependencyProperty IndicatorsVisiblityProperty 
            = DependencyProperty.Register("IndicatorsVisiblity", typeof(Visibility), typeof(RadLinearSparklineBase), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the <see cref="MarkersBrush" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkersBrushProperty
            = DependencyProperty.Register("MarkersBrush", typeof(Brush), typeof(RadLinearSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MarkersStyle" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkersStyleProperty
            = DependencyProperty.Register("MarkersStyle", typeof(Style), typeof(RadLinearSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ShowMarkers" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowMarkersProperty 
            = DependencyProperty.Register("ShowMarkers", typeof(bool), typeof(RadLinearSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IndicatorStyle" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicatorStyleProperty 
            = DependencyProperty.Register("IndicatorStyle", typeof(Style), typeof(RadLinearSparklineBase), new PropertyMetadata());

        /// <summary>
        /// Initializes a new instance of the <see cref="RadLinearSparklineBase"/> class.
        /// </summary>
        protected RadLinearSparklineBase()
        {
            // Created per instance because IndicatorsPointsProperty has no default value and
            // SynchronizeIndicatorsData, PopulateIndicators, AddIndicators and RemoveIndicators
            // use it without a null check; only this constructor assigns it, so later syncs change
            // this same collection in place.
            this.IndicatorsPoints = new DataPointCollection();
        }

        /// <summary>
        /// Gets or sets the IndicatorStyle
        /// </summary>
        [Description("Gets or sets the IndicatorStyle")]
        public Style IndicatorStyle
        {
            get
            {
                return (Style)this.GetValue(IndicatorStyleProperty);
            }

            set
            {
                this.SetValue(IndicatorStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the markers brush
        /// </summary>
        [Description("Gets or sets the markers brush")]
        public Brush MarkersBrush
        {
            get
            {
                return (Brush)this.GetValue(MarkersBrushProperty);
            }

            set
            {
                this.SetValue(MarkersBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the markers style
        /// </summary>
        [Description("Gets or sets the markers style")]
        public Style MarkersStyle
        {
            get
            {
                return (Style)this.GetValue(MarkersStyleProperty);
            }

            set
            {
                this.SetValue(MarkersStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show markers
        /// </summary>
        [Description("Gets or sets a value indicating whether to show markers")]
        public bool ShowMarkers
        {
            get
            {
                return (bool)this.GetValue(ShowMarkersProperty);
            }

            set
            {
                this.SetValue(ShowMarkersProperty, value);
            }
        }

        /// <summary>
        /// Gets the line points.
        /// </summary>
        /// <value>The line points.</value>
        public PointCollection LinePoints
        {
            get
            {
                return (PointCollection)this.GetValue(LinePointsProperty);
            }

            protected set
            {
                this.SetValue(LinePointsProperty, value);
            }
        }

        /// <summary>
        /// Gets the indicators points.
        /// </summary>
        /// <value>The markers points.</value>
        public DataPointCollection IndicatorsPoints
        {
            get
            {
                return (DataPointCollection)this.GetValue(IndicatorsPointsProperty);
            }

            private set
            {
                this.SetValue(IndicatorsPointsProperty, value);
            }
        }

        /// <summary>
        /// Gets the indicators visibility.
        /// </summary>
        /// <value>The markers visibility.</value>
        public Visibility IndicatorsVisibility
        {
            get
            {
                return (Visibility)this.GetValue(IndicatorsVisibilityProperty);
            }

            private set
            {
                this.SetValue(IndicatorsVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets the indicators visiblity.
        /// </summary>
        /// <value>The indicators visiblity.</value>
        [Obsolete("Please, use IndicatorsVisibility property instead.")]
        public Visibility IndicatorsVisiblity
        {
            // Reads IndicatorsVisibilityProperty, not the obsolete IndicatorsVisiblityProperty, so
            // both property names report the same value.
            get
            {
                return (Visibility)this.GetValue(IndicatorsVisibilityProperty);
            }

            private set
            {
                this.SetValue(IndicatorsVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Null until an indicators container is present; the cast requires that container to be an
        /// IndicatorsContainer.
        /// </summary>
        private ScatterPanel IndicatorsPanel
        {
            get
            {
                return this.IndicatorsContainer != null ? ((IndicatorsContainer)this.IndicatorsContainer).IndicatorsPanel : null;
            }
        }

        /// <summary>
        /// Wraps the source as SparklineScatterDataPoint items, the type CalculateBaseLinePoints
        /// casts each visible point to.
        /// </summary>
        internal override IDataPointsCollectionView<SparkDataPoint> GenerateDataPointsView(System.Collections.IEnumerable newSource)
        {
            return new DataPointsCollectionView<SparklineScatterDataPoint>(newSource);
        }

        /// <summary>
        /// After the base update, the scatter panel gets the same zoom factor and the visible
        /// origin as its offset; CalculateBaseLinePoints uses these same two values, so indicators
        /// and line points are placed on one scale.
        /// </summary>
        internal override void UpdateItemsPanelsZoomSettings()
        {
            base.UpdateItemsPanelsZoomSettings();

            ScatterPanel panel = this.IndicatorsPanel;

            if (panel != null)
            {
                panel.ZoomFactor = this.ZoomFactor;
                panel.PanelOffset = this.VisibleXRangeOrigin;
            }
        }

        /// <summary>
        /// Calculates the points.
        /// </summary>
        protected PointCollection CalculateBaseLinePoints()
        {
            // Maps relative coordinates to pixels: x is stretched by the zoomed width and shifted
            // by the visible origin, and y is flipped because screen y grows downward. Example:
            // width 200, zoom 2, origin 0.25, height 40 and a point at x 0.5, y 0.75 give x = 400
            // * 0.25 = 100 and y = 40 - 30 = 10.
            PointCollection points = new PointCollection();
            double actualWidth = this.ActualWidth * this.ZoomFactor;
            double visibleXRangeOrigin = this.VisibleXRangeOrigin;
            double actualHeight = this.ActualHeight;

            // A zero or negative size, such as before the first layout, yields an empty
            // collection, which UpdateLineVisibility then treats as a hidden line.
            if (actualWidth <= 0 || actualHeight <= 0)
            {
                return points;
            }

            var visibleDataPoints = this.VisibleVisualDataPoints;

            if (visibleDataPoints == null)
            {
                return points;
            }

            // This is a hard cast, so every visible point must be a SparklineScatterDataPoint, as
            // GenerateDataPointsView produces.
            foreach (SparklineScatterDataPoint item in visibleDataPoints)
            {
                double xValue = actualWidth * (item.XRelativePoint - visibleXRangeOrigin);
                double yValue = actualHeight - (actualHeight * item.YRelativePoint);
                Point point = new Point(xValue, yValue);
                points.Add(point);
            }

            return points;
        }

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        protected override void OnDataChanged()
        {
            // The base handler runs first, and SynchronizePoints must come before
            // UpdateLineVisibility because the latter reads the LinePoints it sets; the other
            // change handlers keep the same order.
            base.OnDataChanged();

            this.SynchronizePoints();
            this.UpdateLineVisibility();
        }

        /// <summary>
        /// Called when [visible data changed].
        /// </summary>
        protected override void OnVisibleDataChanged()
        {
            base.OnVisibleDataChanged();

            this.SynchronizePoints();
            this.UpdateLineVisibility();
        }

        /// <summary>
        /// Called when [enpty point behavior changed].
        /// </summary>
        protected override void OnEmptyPointBehaviorChanged()
        {
            base.OnEmptyPointBehaviorChanged();

            // Only the indicator visuals are refreshed here; LinePoints is left unchanged.
            this.SynchronizeIndicatorsVisuals();
        }

        /// <summary>
        /// Called when [range changed].
        /// </summary>
        protected override void OnRangeChanged()
        {
            base.OnRangeChanged();
            this.SynchronizePoints();
            this.UpdateLineVisibility();
        }

        /// <summary>
        /// Called when [size changed].
        /// </summary>
        protected override void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            base.OnSizeChanged(sender, e);

            this.SynchronizePoints();
            this.UpdateLineVisibility();
        }

        /// <summary>
        /// Indicators are rebuilt only when a view exists and it has visual points;
        /// IndicatorsVisibility then becomes Visible exactly when at least one indicator remains.
        /// Otherwise the collection is cleared and IndicatorsVisibility keeps its last value.
        /// </summary>
        protected override void SynchronizeIndicatorsData()
        {
            // The non-empty check matters because PopulateFirstPointIndicators and
            // PopulateLastPointIndicators call First and Last, which throw on an empty sequence.
            if (this.DataPointsView != null && this.VisualDataPoints.Count() > 0)
            {
                this.PopulateIndicators();

                if (this.IndicatorsPoints.Count != 0)
                {
                    this.IndicatorsVisibility = Visibility.Visible;
                    return;
                }
                else
                {
                    this.IndicatorsVisibility = Visibility.Collapsed;
                    return;
                }
            }
            else
            {
                this.IndicatorsPoints.Clear();
            }
        }

        /// <summary>
        /// Updates the points.
        /// </summary>
        protected virtual void SynchronizePoints()
        {
            // Assigns a new collection each time instead of editing the old one, so the property
            // value changes on every sync.
            this.LinePoints = this.CalculateBaseLinePoints();
        }

        /// <summary>
        /// Updates the line visibility.
        /// </summary>
        protected virtual void UpdateLineVisibility()
        {
            // Drawing a segment needs two points; with zero or one point the line is hidden.
            if (this.LinePoints.Count > 1)
            {
                this.ShowLineGeometry();
            }
            else
            {
                this.HideLineGeometry();
            }
        }

        /// <summary>
        /// Shows the line visuals.
        /// </summary>
        protected virtual void ShowLineGeometry()
        {
        }

        /// <summary>
        /// Hides the line visuals.
        /// </summary>
        protected virtual void HideLineGeometry()
        {
        }

        private void AddIndicators(System.Collections.Generic.IEnumerable<SparkDataPoint> items)
        {
            this.IndicatorsPoints.SuspendNotifications();

            this.IndicatorsPoints.AddRange(items);

            this.IndicatorsPoints.ResumeNotifications();
        }

        /// <summary>
        /// Tags the first visual point. This runs after markers and negatives, so for that point
        /// its brush, style and type replace theirs.
        /// </summary>
        private void PopulateFirstPointIndicators(System.Collections.Generic.IList<SparkDataPoint> indicators)
        {
            if (this.ShowFirstPointIndicator)
            {
                var firstPoint = this.VisualDataPoints.First();
                firstPoint.Visibility = Visibility.Visible;
                firstPoint.Brush = this.FirstPointBrush;
                firstPoint.Style = this.FirstPointStyle;
                firstPoint.Type = SparklineItemType.First;
                indicators.Add(firstPoint);
            }
        }

        /// <summary>
        /// Every point tied at the maximum YValue gets the high indicator; values 3, 7, 7 mark both
        /// 7s. This runs last, so High wins over every other category on the same point.
        /// </summary>
        private void PopulateHighPointIndicators(System.Collections.Generic.IList<SparkDataPoint> indicators)
        {
            if (this.ShowHighPointIndicators)
            {
                var items = this.VisualDataPoints;
                var maxValue = items.Max(pMax => pMax.YValue);
                var brush = this.HighPointBrush;
                var style = this.HighPointStyle;

                foreach (var item in this.VisualDataPoints.Where(point => point.YValue == maxValue))
                {
                    item.Visibility = Visibility.Visible;
                    item.Brush = brush;
                    item.Style = style;
                    item.Type = SparklineItemType.High;
                    indicators.Add(item);
                }
            }
        }

        /// <summary>
        /// Categories are applied in the order markers, negative, first, last, low, high, and each
        /// one overwrites the brush, style and type set by an earlier one. Example with values -2,
        /// 5, 1 and every option on: -2 ends as Low after Marker, Negative and First; 5 ends as
        /// High; 1 ends as Last. The same point can appear in the list several times.
        /// </summary>
        private void PopulateIndicators()
        {
            System.Collections.Generic.List<SparkDataPoint> indicators = new System.Collections.Generic.List<SparkDataPoint>();

            this.PopulateMarkers(indicators);
            this.PopulateNegativePointsIndicators(indicators);
            this.PopulateFirstPointIndicators(indicators);
            this.PopulateLastPointIndicators(indicators);
            this.PopulateLowPointIndicators(indicators);
            this.PopulateHighPointIndicators(indicators);

            if (indicators.Count > 0)
            {
                // Except returns distinct items that are not already in IndicatorsPoints, so a
                // point listed by several categories is added once.
                var itemsToAdd = indicators.Except(this.IndicatorsPoints);
                if (itemsToAdd.Count() > 0)
                {
                    this.AddIndicators(itemsToAdd);
                }
            }

            if (this.IndicatorsPoints.Count != 0)
            {
                // Removes indicators whose point is no longer among VisualDataPoints, for example
                // after the source has changed.
                var itemsToRemove = this.IndicatorsPoints.Except(this.VisualDataPoints.Cast<SparkDataPoint>());
                var itemsToRemoveList = itemsToRemove.ToList();
                if (itemsToRemoveList.Count > 0)
                {
                    this.RemoveIndicators(itemsToRemoveList);
                }

                // Points that stay in the collection but were not chosen this pass are collapsed
                // rather than removed. A later pass that selects them again sets them Visible, and
                // Except keeps them from being added twice.
                var itemsToUpdate = this.IndicatorsPoints.Except(indicators);
                foreach (VisualDataPoint item in itemsToUpdate)
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Tags the last visual point. It runs after First, so a single-point series ends as Last
        /// unless Low or High applies.
        /// </summary>
        private void PopulateLastPointIndicators(System.Collections.Generic.IList<SparkDataPoint> indicators)
        {
            if (this.ShowLastPointIndicator)
            {
                var lastPoint = this.VisualDataPoints.Last();
                lastPoint.Visibility = Visibility.Visible;
                lastPoint.Brush = this.LastPointBrush;
                lastPoint.Style = this.LastPointStyle;
                lastPoint.Type = SparklineItemType.Last;
                indicators.Add(lastPoint);
            }
        }

        /// <summary>
        /// Every point tied at the minimum YValue is tagged Low. This runs after Last, so a last
        /// point that is also the lowest ends as Low.
        /// </summary>
        private void PopulateLowPointIndicators(System.Collections.Generic.IList<SparkDataPoint> indicators)
        {
            if (this.ShowLowPointIndicators)
            {
                var items = this.VisualDataPoints;
                var minValue = items.Min(pMin => pMin.YValue);
                var brush = this.LowPointBrush;
                var style = this.LowPointStyle;

                foreach (var item in this.VisualDataPoints.Where(point => point.YValue == minValue))
                {
                    item.Visibility = Visibility.Visible;
                    item.Brush = brush;
                    item.Style = style;
                    item.Type = SparklineItemType.Low;
                    indicators.Add(item);
                }
            }
        }

        /// <summary>
        /// With ShowMarkers on, every visual point becomes an indicator, and later categories retag
        /// specific points.
        /// </summary>
        private void PopulateMarkers(System.Collections.Generic.IList<SparkDataPoint> indicators)
        {
            if (this.ShowMarkers)
            {
                var brush = this.MarkersBrush;
                var style = this.MarkersStyle;

                foreach (var item in this.VisualDataPoints)
                {
                    item.Visibility = Visibility.Visible;
                    item.Brush = brush;
                    item.Style = style;
                    item.Type = SparklineItemType.Marker;
                    indicators.Add(item);
                }
            }
        }

        /// <summary>
        /// Only YValue strictly below zero counts, so a zero value is not marked.
        /// </summary>
        private void PopulateNegativePointsIndicators(System.Collections.Generic.IList<SparkDataPoint> indicators)
        {
            if (this.ShowNegativePointIndicators)
            {
                var brush = this.NegativePointBrush;
                var style = this.NegativePointStyle;

                foreach (var item in this.VisualDataPoints.Where(point => point.YValue < 0))
                {
                    item.Visibility = Visibility.Visible;
                    item.Brush = brush;
                    item.Style = style;
                    item.Type = SparklineItemType.Negative;
                    indicators.Add(item);
                }
            }
        }

        /// <summary>
        /// Items are removed one at a time between SuspendNotifications and ResumeNotifications,
        /// the same pairing AddIndicators uses for its bulk add.
        /// </summary>
        private void RemoveIndicators(System.Collections.Generic.IEnumerable<SparkDataPoint> items)
        {
            this.IndicatorsPoints.SuspendNotifications();
            foreach (var item in items)
            {
                this.IndicatorsPoints.Remove(item);
            }
            this.IndicatorsPoints.ResumeNotifications();
        }
    }
}
