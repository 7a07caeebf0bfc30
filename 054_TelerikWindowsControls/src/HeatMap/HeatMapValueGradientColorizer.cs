using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.WriteableBitmapExtensions;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a colorizer for <see cref="RadHeatMap"/> that uses a gradient brush that builds on top of the <see cref="RadHeatMap.IsAbsolute"/> property of the HeatMap.
    /// If the HeatMap's IsAbsolute is set to true the the gradient stops will use the cell values to build colors, otherwise their offsets will be factored in the RangeMinimum and RangeMaximum properties which are determined by the HeatMap directly.
    /// </summary>
    [ContentProperty("GradientStops")]
    public sealed class HeatMapValueGradientColorizer : HeatMapColorizer
    {
        /// <summary>
        /// Identifies the <see cref="GradientStops"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GradientStopsProperty = DependencyProperty.Register("GradientStops", typeof(GradientStopCollection), typeof(HeatMapValueGradientColorizer), new PropertyMetadata(null, GradientStopsPropertyChanged));
        
        /// <summary>
        /// Identifies the <see cref="RangeMinimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMinimumProperty = DependencyProperty.Register("RangeMinimum", typeof(double), typeof(HeatMapValueGradientColorizer), new PropertyMetadata(double.NaN, RangeMinimumPropertyChanged));
        
        /// <summary>
        /// Identifies the <see cref="RangeMaximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMaximumProperty = DependencyProperty.Register("RangeMaximum", typeof(double), typeof(HeatMapValueGradientColorizer), new PropertyMetadata(double.NaN, RangeMaximumPropertyChanged));
        
        /// <summary>
        /// One brush is reused as a holder for the stops on every lookup, so a new brush is not
        /// allocated per cell.
        /// </summary>
        private LinearGradientBrush brush = new LinearGradientBrush();

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapValueGradientColorizer"/> class.
        /// </summary>
        public HeatMapValueGradientColorizer()
        {
            this.GradientStops = new GradientStopCollection();
        }

        /// <summary>
        /// Gets or sets the gradient stops used to generate colors for the heat map cells.
        /// </summary>
        [Description("Gets or sets the gradient stops used to generate colors for the heat map cells.")]
        public GradientStopCollection GradientStops
        {
            get
            {
                return (GradientStopCollection)this.GetValue(GradientStopsProperty);
            }
            set
            {
                this.SetValue(GradientStopsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum of the range with which the colorizer works. This property is taken into consideration only if its value is not NaN and the IsAbsolute property is set to true.
        /// </summary>
        [Description("Gets or sets the minimum of the range with which the colorizer works. This property is taken into consideration only if its value is not NaN and the IsAbsolute property is set to true.")]
        public double RangeMinimum
        {
            get
            {
                return (double)this.GetValue(RangeMinimumProperty);
            }
            set
            {
                this.SetValue(RangeMinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum of the range with which the colorizer works. This property is taken into consideration only if its value is not NaN and the IsAbsolute property is set to true.
        /// </summary>
        [Description("Gets or sets the maximum of the range with which the colorizer works. This property is taken into consideration only if its value is not NaN and the IsAbsolute property is set to true.")]
        public double RangeMaximum
        {
            get
            {
                return (double)this.GetValue(RangeMaximumProperty);
            }
            set
            {
                this.SetValue(RangeMaximumProperty, value);
            }
        }

        /// <summary>
        /// In absolute mode the raw cell value is compared directly with the stop offsets, and
        /// RangeMinimum and RangeMaximum are not used.
        /// </summary>
        internal override int GetColorInAbsoluteValues(double value)
        {
            this.brush.GradientStops = GradientStops;
            var color = GetColorFromLinearGradientBrushOrDefault(this.brush, value);
            return color;
        }

        internal override int GetColorInRelativeValues(double value, double minimum, double maximum)
        {
            double actualMin = double.IsNaN(this.RangeMinimum) ? minimum : this.RangeMinimum;
            double actualMax = double.IsNaN(this.RangeMaximum) ? maximum : this.RangeMaximum;
            var color = this.SelectBrushInRelativeValues(value, actualMin, actualMax);
            return color;
        }

        /// <summary>
        /// Infinity is rejected because it would make the range arithmetic in relative mode
        /// meaningless. NaN is allowed and means that the data bound is used.
        /// </summary>
        private static void RangeMinimumPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            if (double.IsInfinity(newValue))
            {
                throw new System.InvalidOperationException("RangeMinimum can not be Infinity, it must be a valid number.");
            }

            var colorizer = (HeatMapValueGradientColorizer)sender;
            colorizer.RaiseChanged();
        }

        private static void RangeMaximumPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            if (double.IsInfinity(newValue))
            {
                throw new System.InvalidOperationException("RangeMaximum can not be Infinity, it must be a valid number.");
            }

            var colorizer = (HeatMapValueGradientColorizer)sender;
            colorizer.RaiseChanged();
        }

        private static void GradientStopsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorizer = (HeatMapValueGradientColorizer)sender;
            colorizer.RaiseChanged();
        }

        /// <summary>
        /// Stops are read in collection order and assumed to be sorted ascending by offset.
        /// Positions below the first offset take the first color, and positions at or past the last
        /// offset take the last color.
        /// </summary>
        private static int GetColorFromLinearGradientBrushOrDefault(LinearGradientBrush brush, double position)
        {
            if (double.IsNaN(position) || brush.GradientStops == null || brush.GradientStops.Count == 0)
            {
                return 0;
            }

            var firstStop = brush.GradientStops[0];
            var lastStop = brush.GradientStops[brush.GradientStops.Count - 1];
            if (position < firstStop.Offset)
            {
                return firstStop.Color.ToColorInt();
            }

            double resultPosition = 0;
            var beginStop = firstStop;
            // If no stop lies beyond the position, the loop ends with beginStop at the last stop
            // and resultPosition 0, which yields the last stop's color.
            var stopColor = lastStop.Color;
            double offset = firstStop.Offset;

            foreach (GradientStop stop in brush.GradientStops)
            {
                if (position < stop.Offset)
                {
                    stopColor = stop.Color;
                    // Fraction between the previous and the next stop. For example, with stops at
                    // 0.2 and 0.6, position 0.5 gives 0.75.
                    resultPosition = (position - offset) / (stop.Offset - offset);
                    break;
                }
                else
                {
                    beginStop = stop;
                    offset = stop.Offset;
                }
            }

            return GetColorBetween(beginStop.Color, stopColor, resultPosition);
        }

        private static int GetColorBetween(Color startColor, Color endColor, double position)
        {
            // Per-channel linear interpolation, where Convert.ToByte rounds to the nearest value.
            // For example, channel values 0 to 200 at 0.75 give 150.
            byte a = System.Convert.ToByte(startColor.A + (position * (endColor.A - startColor.A)));
            byte r = System.Convert.ToByte(startColor.R + (position * (endColor.R - startColor.R)));
            byte g = System.Convert.ToByte(startColor.G + (position * (endColor.G - startColor.G)));
            byte b = System.Convert.ToByte(startColor.B + (position * (endColor.B - startColor.B)));
            
            // Packed as ARGB with alpha in the top byte, matching the layout that ToColorInt is
            // used for elsewhere.
            int color = (a << 24) | (r << 16) | (g << 8) | (b << 0);

            return color;
        }
        
        private int SelectBrushInRelativeValues(double value, double minimum, double maximum)
        {
            if (double.IsNaN(value) || this.GradientStops == null || this.GradientStops.Count == 0)
            {
                return 0;
            }

            double range = maximum - minimum;
            // A zero-width range falls back to a divisor of 1, so every value maps to value -
            // minimum instead of dividing by zero.
            range = range != 0 ? range : 1;
            double position = (value - minimum) / range;
            this.brush.GradientStops = GradientStops;
            var color = GetColorFromLinearGradientBrushOrDefault(this.brush, position);
            return color;
        }
    }
}
