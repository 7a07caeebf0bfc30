namespace Telerik.Windows.Controls.TreeMap
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents an gradient based color mapping.
    /// </summary>
    [Obsolete("Use ValueGradientColorizer instead.")]
    public sealed class RelativeValueGradientColorizer : GradientColorizerBase
    {
        /// <summary>
        /// Selects a <see cref="Brush"/> for a given object.
        /// </summary>
        /// <param name="value">The source object from which the parameters will be taken. The value must be specified as percent between 0 and 1.</param>
        /// <returns>The <see cref="Brush"/> selected for this item.</returns>
        public override Brush SelectBrush(double value)
        {
            double rangeMin, rangeMax;
            this.GetActualRange(out rangeMin, out rangeMax);

            // The ratio scales the value against the actual range, which falls back to the sibling
            // data range when a bound is not set.
            double ratio = (value - rangeMin) / (rangeMax - rangeMin);
            var stops = this.GradientStops.OrderBy(stop => stop.Offset);

            // The bound tests use RangeMinimum and RangeMaximum themselves, not the actual range.
            // Because they default to NaN these tests are false unless the bounds are set.
            if (value <= this.RangeMinimum)
            {
                return new SolidColorBrush(stops.First().Color);
            }

            if (value >= this.RangeMaximum)
            {
                return new SolidColorBrush(stops.Last().Color);
            }

            Color color = this.GradientStops.GetColorFromLinearGradientBrushOrDefault(ratio);

            return new SolidColorBrush(color);
        }
    }
}
