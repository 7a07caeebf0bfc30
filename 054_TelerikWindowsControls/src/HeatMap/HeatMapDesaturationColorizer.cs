using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls.TreeMap;
using Telerik.Windows.Controls.WriteableBitmapExtensions;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a colorizer for <see cref="RadHeatMap"/> that uses a color and derivatives of it to show the intensity of the values it is applied to.
    /// In this case derivative colors are the colors that result from decreasing the saturation of the base color.
    /// If both RangeMinimum and RangeMaximum are set, the <see cref="RadHeatMap"/> works with the colorizer in <see cref="RadHeatMap.IsAbsolute"/> mode, otherwise it uses its constituents' minimal and maximal values for more relative display.
    /// </summary>
    public sealed class HeatMapDesaturationColorizer : HeatMapColorizer
    {
        /// <summary>
        /// Identifies the <see cref="StartColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartColorProperty = DependencyProperty.Register("StartColor", typeof(Color), typeof(HeatMapDesaturationColorizer), new PropertyMetadata(Colors.Transparent, StartColorPropertyChanged));
        
        /// <summary>
        /// Identifies the <see cref="From"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double), typeof(HeatMapDesaturationColorizer), new PropertyMetadata(1.0, null, CoerceToBetweenZeroAndOne));
        
        /// <summary>
        /// Identifies the <see cref="To"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double), typeof(HeatMapDesaturationColorizer), new PropertyMetadata(0.0, null, CoerceToBetweenZeroAndOne));
        
        /// <summary>
        /// Identifies the <see cref="RangeMinimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMinimumProperty = DependencyProperty.Register("RangeMinimum", typeof(double), typeof(HeatMapDesaturationColorizer), new PropertyMetadata(double.NaN));
        
        /// <summary>
        /// Identifies the <see cref="RangeMaximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMaximumProperty = DependencyProperty.Register("RangeMaximum", typeof(double), typeof(HeatMapDesaturationColorizer), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Gets or sets the start color. The cells with maximal values will be given this color. The colors for the rest of the values will be a transfusion between this color and White.
        /// </summary>
        [Description("Gets or sets the start color. The cells with maximal values will be given this color. The colors for the rest of the values will be a transfusion between this color and White.")]
        public Color StartColor
        {
            get
            {
                return (Color)this.GetValue(StartColorProperty);
            }
            set
            {
                this.SetValue(StartColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines how vivid the color for the maximal value will be.
        /// </summary>
        [Description("Gets or sets a value that determines how vivid the color for the maximal value will be.")]
        public double From
        {
            get
            {
                return (double)this.GetValue(FromProperty);
            }
            set
            {
                this.SetValue(FromProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines how vivid the color for the minimal value will be.
        /// </summary>
        [Description("Gets or sets a value that determines how vivid the color for the minimal value will be.")]
        public double To
        {
            get
            {
                return (double)this.GetValue(ToProperty);
            }
            set
            {
                this.SetValue(ToProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum of the range with which the colorizer works.
        /// </summary>
        [Description("Gets or sets the minimum of the range with which the colorizer works.")]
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
        /// Gets or sets the maximum of the range with which the colorizer works.
        /// </summary>
        [Description("Gets or sets the maximum of the range with which the colorizer works.")]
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
        /// Coerce callback shared by From and To, so any assigned value ends up in [0, 1]; for
        /// example, 1.5 becomes 1 and -0.2 becomes 0. NaN is not caught here, because Math.Max and
        /// Math.Min pass NaN through.
        /// </summary>
        internal static object CoerceToBetweenZeroAndOne(DependencyObject element, object baseValue)
        {
            var value = (double)baseValue;
            var coerceValue = Math.Max(0, value);
            coerceValue = Math.Min(1, coerceValue);
            return coerceValue;
        }

        /// <summary>
        /// Absolute mode needs both bounds set. If either one is NaN, this throws instead of
        /// falling back to the data range.
        /// </summary>
        internal override int GetColorInAbsoluteValues(double value)
        {
            if (double.IsNaN(this.RangeMinimum) || double.IsNaN(this.RangeMaximum))
            {
                throw new NotSupportedException("HeatMapDesaturationColorizer works in absolute mode only if both RangeMinimum and RangeMaximum are set.");
            }

            return this.GetColor(value, this.RangeMinimum, this.RangeMaximum);
        }

        /// <summary>
        /// Each bound is taken on its own terms: a set RangeMinimum or RangeMaximum overrides the
        /// data's minimum or maximum, and a NaN bound falls back to the data value.
        /// </summary>
        internal override int GetColorInRelativeValues(double value, double minimum, double maximum)
        {
            var actualMin = double.IsNaN(this.RangeMinimum) ? minimum : this.RangeMinimum;
            var actualMax = double.IsNaN(this.RangeMaximum) ? maximum : this.RangeMaximum;
            return this.GetColor(value, actualMin, actualMax);
        }

        /// <summary>
        /// Only StartColor has a change callback. Changing From, To, RangeMinimum or RangeMaximum
        /// does not raise Changed here.
        /// </summary>
        private static void StartColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorizer = (HeatMapDesaturationColorizer)sender;
            colorizer.RaiseChanged();
        }

        private int GetColor(double value, double actualMin, double actualMax)
        {
            // Default ratio 1 means the maximal-value color. It applies when the range is empty or
            // inverted (min >= max) or contains NaN, because every comparison with NaN is false.
            double ratio = 1;
            if (actualMin < actualMax)
            {
                // Clamped to [0, 1], so values outside the range take the end colors. For example,
                // with min 10 and max 20, the value 15 gives 0.5 and the value 25 gives 1.
                ratio = (value - actualMin) / (actualMax - actualMin);
                ratio = Math.Min(1, ratio);
                ratio = Math.Max(0, ratio);
            }

            var color = this.GetDesaturatedColor(ratio);
            var intColor = color.ToColorInt();
            return intColor;
        }

        private Color GetDesaturatedColor(double ratio)
        {
            // Linear blend between To (at ratio 0) and From (at ratio 1). With the defaults From=1
            // and To=0, ratio 0.25 gives satDelta 0.25.
            double satDelta = this.To + ratio * (this.From - this.To);
            var color = new ColorHSB(this.StartColor);
            // Scaling saturation down while pulling brightness toward 1 fades the color toward
            // white. When satDelta is 0, the result is pure white at any hue. When satDelta is 1,
            // StartColor is unchanged.
            color.S = color.S * satDelta;
            color.B = 1.0 - ((1.0 - color.B) * satDelta);

            return (Color)color;
        }
    }
}
