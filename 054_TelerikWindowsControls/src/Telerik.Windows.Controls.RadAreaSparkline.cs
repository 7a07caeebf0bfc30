/*
 * Draws an area sparkline whose line and filled shape are split at AxisOriginValue into a top part
 * and a bottom part. After the base class refreshes LinePoints, SynchronizePoints copies them into
 * AreaPoints, and CalculateAreaPoints adds a baseline point before the first point and after the
 * last, which closes the polygon. UpdateLineVisibility compares YRange with AxisOriginValue to
 * decide which of the top and bottom lines to show. When values fall on both sides of the origin,
 * it also computes TopClipRect and BottomClipRect, which cut the shapes at the origin line. The
 * computed values are exposed as dependency properties with private setters, so they can be bound
 * but are written only here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Declares that all four shape style properties target Polyline, and that the template is
    /// expected to supply an IndicatorsContainer named PART_IndicatorsContainer.
    /// </summary>
    [StyleTypedProperty(Property = "PositiveLineShapeStyle", StyleTargetType = typeof(Polyline))]
    [StyleTypedProperty(Property = "NegativeLineShapeStyle", StyleTargetType = typeof(Polyline))]
    [StyleTypedProperty(Property = "NegativeAreaShapeStyle", StyleTargetType = typeof(Polyline))]
    [TemplatePart(Name = "PART_IndicatorsContainer", Type = typeof (IndicatorsContainer))]
    [StyleTypedProperty(Property = "PositiveAreaShapeStyle", StyleTargetType = typeof(Polyline))]
    [TelerikToolboxCategory("Visualization")]
    public class RadAreaSparkline : RadLinearSparklineBase
    {
        /// <summary>
        /// Area from the origin line down to the bottom edge, used when values straddle the origin.
        /// It defaults to Rect.Empty and is written only in UpdateLineVisibility.
        /// </summary>
        public static readonly DependencyProperty BottomClipRectProperty = DependencyProperty.Register("BottomClipRect", typeof(Rect), typeof(RadAreaSparkline), new PropertyMetadata(Rect.Empty));
        /// <summary>
        /// Collapsed when there are fewer than two line points or when no value lies below the
        /// origin; set only in UpdateLineVisibility.
        /// </summary>
        public static readonly DependencyProperty BottomLineVisibilityProperty = DependencyProperty.Register("BottomLineVisibility", typeof(Visibility), typeof(RadAreaSparkline), new PropertyMetadata());
        public static readonly DependencyProperty NegativeAreaFillProperty = DependencyProperty.Register("NegativeAreaFill", typeof (Brush), typeof (RadAreaSparkline), new PropertyMetadata());
        public static readonly DependencyProperty NegativeAreaStrokeProperty = DependencyProperty.Register("NegativeAreaStroke", typeof (Brush), typeof (RadAreaSparkline), new PropertyMetadata());
        public static readonly DependencyProperty PositiveAreaFillProperty = DependencyProperty.Register("PositiveAreaFill", typeof (Brush), typeof (RadAreaSparkline), new PropertyMetadata());
        public static readonly DependencyProperty PositiveAreaStrokeProperty = DependencyProperty.Register("PositiveAreaStroke", typeof (Brush), typeof (RadAreaSparkline), new PropertyMetadata());
        /// <summary>
        /// Area from the top edge down to the origin line. It is reset to Rect.Empty when all
        /// values lie on or above the origin.
        /// </summary>
        public static readonly DependencyProperty TopClipRectProperty = DependencyProperty.Register("TopClipRect", typeof(Rect), typeof(RadAreaSparkline), new PropertyMetadata(Rect.Empty));
        public static readonly DependencyProperty TopLineVisibilityProperty = DependencyProperty.Register("TopLineVisibility", typeof(Visibility), typeof(RadAreaSparkline), new PropertyMetadata());

        /// <summary>
        /// Polygon for the filled area: a copy of LinePoints, extended by two baseline points
        /// whenever there are data points.
        /// </summary>
        public static readonly DependencyProperty AreaPointsProperty = DependencyProperty.Register("AreaPoints", typeof(PointCollection), typeof(RadAreaSparkline), new PropertyMetadata());

        public static readonly DependencyProperty PositiveAreaShapeStyleProperty = DependencyProperty.Register("PositiveAreaShapeStyle", typeof(Style), typeof(RadAreaSparkline), new PropertyMetadata());
        public static readonly DependencyProperty PositiveLineShapeStyleProperty = DependencyProperty.Register("PositiveLineShapeStyle", typeof(Style), typeof(RadAreaSparkline), new PropertyMetadata());
        public static readonly DependencyProperty NegativeAreaShapeStyleProperty = DependencyProperty.Register("NegativeAreaShapeStyle", typeof(Style), typeof(RadAreaSparkline), new PropertyMetadata());
        public static readonly DependencyProperty NegativeLineShapeStyleProperty = DependencyProperty.Register("NegativeLineShapeStyle", typeof(Style), typeof(RadAreaSparkline), new PropertyMetadata());

        static RadAreaSparkline()
        {
            // Points the implicit style lookup at this type, so the control uses its own default
            // style rather than the base class's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadAreaSparkline), new FrameworkPropertyMetadata(typeof(RadAreaSparkline)));
        }

        public RadAreaSparkline()
        {
        }

        [Description("Gets or sets the negative value area fill")]
        public Brush NegativeAreaFill
        {
            get
            {
                return (Brush) GetValue(NegativeAreaFillProperty);
            }
            set
            {
                SetValue(NegativeAreaFillProperty, value);
            }
        }

        [Description("Gets or sets the negative value line stroke")]
        public Brush NegativeAreaStroke
        {
            get
            {
                return (Brush) GetValue(NegativeAreaStrokeProperty);
            }
            set
            {
                SetValue(NegativeAreaStrokeProperty, value);
            }
        }

        [Description("Gets or sets the positive value area fill")]
        public Brush PositiveAreaFill
        {
            get
            {
                return (Brush) GetValue(PositiveAreaFillProperty);
            }
            set
            {
                SetValue(PositiveAreaFillProperty, value);
            }
        }

        [Description("Gets or sets the positive value line stroke")]
        public Brush PositiveAreaStroke
        {
            get
            {
                return (Brush) GetValue(PositiveAreaStrokeProperty);
            }
            set
            {
                SetValue(PositiveAreaStrokeProperty, value);
            }
        }
        
        [Description("Gets or sets the NegativeAreaShapeStyle")]
        public Style NegativeAreaShapeStyle
        {
            get
            {
                return (Style) GetValue(NegativeAreaShapeStyleProperty);
            }
            set
            {
                SetValue(NegativeAreaShapeStyleProperty, value);
            }
        }
        
        [Description("Gets or sets the NegativeLineShapeStyle")]
        public Style NegativeLineShapeStyle
        {
            get
            {
                return (Style) GetValue(NegativeLineShapeStyleProperty);
            }
            set
            {
                SetValue(NegativeLineShapeStyleProperty, value);
            }
        }

        [Description("Gets or sets the PositiveAreaShapeStyle")]
        public Style PositiveAreaShapeStyle
        {
            get
            {
                return (Style) GetValue(PositiveAreaShapeStyleProperty);
            }
            set
            {
                SetValue(PositiveAreaShapeStyleProperty, value);
            }
        }

        [Description("Gets or sets the PositiveLineShapeStyle")]
        public Style PositiveLineShapeStyle
        {
            get
            {
                return (Style) GetValue(PositiveLineShapeStyleProperty);
            }
            set
            {
                SetValue(PositiveLineShapeStyleProperty, value);
            }
        }

        /// <summary>
        /// This and the following computed properties can be read publicly but have private
        /// setters, so only this class's layout code changes them.
        /// </summary>
        public Rect BottomClipRect
        {
            get
            {
                return (Rect)GetValue(BottomClipRectProperty);
            }
            private set
            {
                SetValue(BottomClipRectProperty, value);
            }
        }

        public Visibility BottomLineVisibility
        {
            get
            {
                return (Visibility)GetValue(BottomLineVisibilityProperty);
            }
            private set
            {
                SetValue(BottomLineVisibilityProperty, value);
            }
        }

        public Rect TopClipRect
        {
            get
            {
                return (Rect)GetValue(TopClipRectProperty);
            }
            private set
            {
                SetValue(TopClipRectProperty, value);
            }
        }

        public Visibility TopLineVisibility
        {
            get
            {
                return (Visibility)GetValue(TopLineVisibilityProperty);
            }
            private set
            {
                SetValue(TopLineVisibilityProperty, value);
            }
        }
        
        public PointCollection AreaPoints
        {
            get
            {
                return (PointCollection) GetValue(AreaPointsProperty);
            }
            private set
            {
                SetValue(AreaPointsProperty, value);
            }
        }

        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // After base initialization, also registers this type as the default style key with
            // StyleManager.
            StyleManager.SetDefaultStyleKey(this, typeof (RadAreaSparkline));
        }


        protected override void SynchronizePoints()
        {
            // The base call must run first because it refills LinePoints, which are then copied
            // and extended.
            base.SynchronizePoints();

            // Works on a copy so that adding baseline points leaves LinePoints untouched; a null
            // LinePoints is carried through as null.
            var points = LinePoints != null ? new PointCollection(LinePoints) : null;

            var allDataPoints = VisualDataPoints;

            // Baseline points need the X positions of the first and last data points, so they are
            // added only when at least one data point exists. With none, AreaPoints is just the
            // copy.
            if (allDataPoints != null && allDataPoints.Count() > 0)
            {
                this.CalculateAreaPoints(points);
            }

            // AreaPoints is set to a copy of LinePoints, so the two baseline points do not
            // appear in LinePoints.
            AreaPoints = points;
        }

        /// <summary>
        /// Reads LinePoints.Count directly, so LinePoints must already be set when this runs.
        /// </summary>
        protected override void UpdateLineVisibility()
        {
            // A line needs at least two points; with fewer, both halves are hidden.
            if (LinePoints.Count < 2)
            {
                TopLineVisibility = Visibility.Collapsed;
                BottomLineVisibility = Visibility.Collapsed;
                return;
            }

            // All values on or above the origin: only the top line is drawn, and its clip is
            // cleared so the whole shape shows. Max must be strictly above the origin, so a flat
            // series lying exactly on the origin falls through to the mixed case.
            if (YRange.Max > this.AxisOriginValue && YRange.Min >= this.AxisOriginValue)
            {
                this.TopLineVisibility = Visibility.Visible;
                this.BottomLineVisibility = Visibility.Collapsed;
                
                this.TopClipRect = Rect.Empty;
                return;
            }

            // All values on or below the origin with at least one strictly below: only the bottom
            // line is drawn, and its clip is cleared.
            if (YRange.Max <= this.AxisOriginValue && YRange.Min < this.AxisOriginValue)
            {
                this.TopLineVisibility = Visibility.Collapsed;
                this.BottomLineVisibility = Visibility.Visible;

                this.BottomClipRect = Rect.Empty;
                return;
            }

            this.TopLineVisibility = Visibility.Visible;
            this.BottomLineVisibility = Visibility.Visible;

            // Mixed case: the Y pixel of the origin line. Screen Y grows downward, so the scaled
            // origin is subtracted from ActualHeight. For example, with ActualHeight 100 and
            // ScaleToRange returning 0.25, bottomY is 75.
            double bottomY = this.ActualHeight - this.ActualHeight * this.YRange.ScaleToRange(this.AxisOriginValue);
            // The top clip runs from the top edge to the origin line, and the bottom clip runs
            // from there to the bottom edge. In the example above they are 75 and 25 pixels tall,
            // together covering the full height.
            this.TopClipRect = new Rect(0, 0, this.ActualWidth, bottomY);
            this.BottomClipRect = new Rect(0, bottomY, this.ActualWidth, this.ActualHeight * this.YRange.ScaleToRange(this.AxisOriginValue));
        }

        /// <summary>
        /// Adds baseline points at the X positions of the first and last data points, so the area
        /// polygon closes along a horizontal line. The caller must ensure VisualDataPoints is
        /// non-empty, because First and Last throw on an empty sequence.
        /// </summary>
        private void CalculateAreaPoints(PointCollection newPoints)
        {
            IEnumerable<VisualDataPoint> allDataPoints = this.VisualDataPoints;

            // Zoom stretches the full X range over ActualWidth * ZoomFactor pixels, and
            // subtracting VisibleXRangeOrigin shifts it left. For example, width 200 at zoom 2
            // gives 400, so a first point scaled to 0.3 with origin 0.1 lands at x = 80.
            double visibleWidth = this.ActualWidth * this.ZoomFactor;

            double startX = visibleWidth * (XRange.ScaleToRange(allDataPoints.First().XValue.Value) - this.VisibleXRangeOrigin);
            double endX = visibleWidth * (XRange.ScaleToRange(allDataPoints.Last().XValue.Value) - this.VisibleXRangeOrigin);

            double y;

            // The baseline sits at the pixel of YRange.Min for all-positive data, at YRange.Max
            // for all-negative data, and at AxisOriginValue otherwise. These are the same three
            // cases that UpdateLineVisibility uses.
            if (YRange.Max > this.AxisOriginValue && YRange.Min >= this.AxisOriginValue)
            {
                y = this.ActualHeight - this.ActualHeight * this.YRange.ScaleToRange(YRange.Min);
            }
            else if (YRange.Max <= this.AxisOriginValue && YRange.Min < this.AxisOriginValue)
            {
                y = this.ActualHeight - this.ActualHeight * this.YRange.ScaleToRange(YRange.Max);
            }
            else
            {
                y = this.ActualHeight - this.ActualHeight * this.YRange.ScaleToRange(this.AxisOriginValue);
            }

            var startPoint = new Point(startX, y);
            var endPoint = new Point(endX, y);
            
            // The resulting order is start baseline, line points, end baseline. For example, line
            // points A, B become (startX, y), A, B, (endX, y).
            newPoints.Add(endPoint);
            newPoints.Insert(0, startPoint);
        }
    }
}
