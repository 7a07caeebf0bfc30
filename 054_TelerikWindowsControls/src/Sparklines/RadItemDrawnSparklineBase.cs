/*
 * Assigns each visual data point of an item-drawn sparkline the brush, style and item type it is
 * drawn with. SynchronizeIndicatorsData resets every point to the plain item look and then runs
 * the negative, first, last, low and high passes in that fixed order, so a point matched by
 * several passes keeps the type of the last one. OnDataChanged reaches this sync through the base
 * class and then exposes the visual points through Tag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// Adds ItemFill and ItemStyle for ordinary points; a change to either is handled by the same
    /// callback as the indicator properties, so the indicators are recomputed.
    /// </summary>
    public abstract class RadItemDrawnSparklineBase : RadIndicatedSparklineBase
    {
        /// <summary>
        /// Identifies the ItemFill property.
        /// </summary>
        public static readonly DependencyProperty ItemFillProperty =
            DependencyProperty.Register("ItemFill", typeof(Brush), typeof(RadItemDrawnSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Identifies the ItemStyle property.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty =
            DependencyProperty.Register("ItemStyle", typeof(Style), typeof(RadItemDrawnSparklineBase), new PropertyMetadata(OnIndicatorPropertyChanged));

        /// <summary>
        /// Gets or sets the column brush
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the column brush")]
        public Brush ItemFill
        {
            get { return (Brush)this.GetValue(ItemFillProperty); }
            set { this.SetValue(ItemFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ItemStyle
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the ItemStyle")]
        public Style ItemStyle
        {
            get { return (Style)this.GetValue(ItemStyleProperty); }
            set { this.SetValue(ItemStyleProperty, value); }
        }

        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            // Tag is set only after the base call has synchronized the indicators, so it exposes
            // points that already carry their final brush, style and type.
            this.Tag = this.VisualDataPoints;
        }

        protected override void SynchronizeIndicatorsData()
        {
            var dataPoints = this.DataPointsView;
            var visibleVisualDataPoints = this.VisualDataPoints;

            // With no data view or no visual points there is nothing to mark, and the First, Last,
            // Min and Max calls below would fail on an empty sequence.
            if (dataPoints == null || visibleVisualDataPoints.Count() == 0)
            {
                return;
            }

            // Point visibility is settled before any indicator pass, because the first and last
            // passes read it.
            bool dropEmptyPoints = this.EmptyPointBehavior == EmptyPointBehavior.DropPoint;
            SynchronizeEmptyPoints(dataPoints, dropEmptyPoints);
            // The later passes overwrite this base look. For values 3, -1, 5 with every indicator
            // on, -1 first becomes Negative and then Low, 3 becomes First and 5 becomes High; 5
            // passes through Last first.
            SynchronizeColumns(visibleVisualDataPoints, this.ItemFill, this.ItemStyle);

            if (this.ShowNegativePointIndicators)
            {
                SynchronizeNegativePointIndicators(visibleVisualDataPoints, this.NegativePointBrush, this.NegativePointStyle);
            }

            if (this.ShowFirstPointIndicator)
            {
                SynchronizeFirstPointIndicator(visibleVisualDataPoints.First(), this.FirstPointBrush, this.FirstPointStyle);
            }

            if (this.ShowLastPointIndicator)
            {
                SynchronizeLastPointIndicator(visibleVisualDataPoints.Last(), this.LastPointBrush, this.LastPointStyle);
            }

            if (this.ShowLowPointIndicators)
            {
                // Min skips null values. Every point equal to the minimum is marked, so in 2, 1, 1
                // both 1s become Low.
                double? minYValue = visibleVisualDataPoints.Min(pMin => pMin.YValue);
                SynchronizeLowPointIndicators(visibleVisualDataPoints, minYValue, this.LowPointBrush, this.LowPointStyle);
            }

            if (this.ShowHighPointIndicators)
            {
                double? maxYValue = visibleVisualDataPoints.Max(pMax => pMax.YValue);
                SynchronizeHighPointIndicators(visibleVisualDataPoints, maxYValue, this.HighPointBrush, this.HighPointStyle);
            }
        }

        private static void SynchronizeEmptyPoints(System.Collections.Generic.IEnumerable<SparkDataPoint> dataPoints, bool dropEmptyPoints)
        {
            // Each item in the data view must be a VisualDataPoint, or the cast throws.
            foreach (VisualDataPoint point in dataPoints.Cast<VisualDataPoint>())
            {
                // Visibility is reset to Visible on every pass, so points dropped earlier reappear
                // once EmptyPointBehavior is no longer DropPoint.
                point.Visibility = Visibility.Visible;
                if (dropEmptyPoints)
                {
                    point.Visibility = point.IsEmpty ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        private static void SynchronizeColumns(System.Collections.Generic.IEnumerable<VisualDataPoint> visibleVisualDataPoints, Brush itemBrush, Style itemStyle)
        {
            foreach (VisualDataPoint point in visibleVisualDataPoints)
            {
                // This runs for every point, collapsed ones included, so none keeps a type from an
                // earlier sync.
                point.Brush = itemBrush;
                point.Style = itemStyle;
                point.Type = SparklineItemType.Marker;
            }
        }

        private static void SynchronizeNegativePointIndicators(System.Collections.Generic.IEnumerable<VisualDataPoint> visibleVisualDataPoints, Brush itemBrush, Style itemStyle)
        {
            // Only values below zero match; points with no value are skipped.
            var negativeYPoints = visibleVisualDataPoints.Where(point => point.YValue < 0 && point.YValue != null);

            foreach (VisualDataPoint point in negativeYPoints)
            {
                point.Brush = itemBrush;
                point.Style = itemStyle;
                point.Type = SparklineItemType.Negative;
            }
        }

        private static void SynchronizeFirstPointIndicator(VisualDataPoint firstPoint, Brush itemBrush, Style itemStyle)
        {
            // If the first point is empty and collapsed, no first-point indicator is drawn, and it
            // is not moved to the next visible point.
            if (firstPoint.Visibility == Visibility.Visible)
            {
                firstPoint.Brush = itemBrush;
                firstPoint.Style = itemStyle;
                firstPoint.Type = SparklineItemType.First;
            }
        }

        private static void SynchronizeLastPointIndicator(VisualDataPoint lastPoint, Brush itemBrush, Style itemStyle)
        {
            // Mirrors the first-point check: a collapsed last point gets no indicator.
            if (lastPoint.Visibility == Visibility.Visible)
            {
                lastPoint.Brush = itemBrush;
                lastPoint.Style = itemStyle;
                lastPoint.Type = SparklineItemType.Last;
            }
        }

        private static void SynchronizeLowPointIndicators(System.Collections.Generic.IEnumerable<VisualDataPoint> visibleVisualDataPoints, double? minYValue, Brush itemBrush, Style itemStyle)
        {
            // Equality is exact, so only values identical to the computed minimum are marked.
            var lowYPoints = visibleVisualDataPoints.Where(point => point.YValue == minYValue);

            foreach (VisualDataPoint point in lowYPoints)
            {
                point.Brush = itemBrush;
                point.Style = itemStyle;
                point.Type = SparklineItemType.Low;
            }
        }

        private static void SynchronizeHighPointIndicators(System.Collections.Generic.IEnumerable<VisualDataPoint> visibleVisualDataPoints, double? maxYValue, Brush itemBrush, Style itemStyle)
        {
            // The high pass runs last, so a point matched by any other pass still ends as High.
            var highYPoints = visibleVisualDataPoints.Where(point => point.YValue == maxYValue);

            foreach (VisualDataPoint point in highYPoints)
            {
                point.Brush = itemBrush;
                point.Style = itemStyle;
                point.Type = SparklineItemType.High;
            }
        }
    }
}
