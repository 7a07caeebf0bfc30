namespace Telerik.Windows.Controls.TreeMap
{
    using System;
    using System.Linq;
    using System.Windows.Media;

    /// <summary>
    /// Represents a color mapping based on a range of values.
    /// </summary>
    [Obsolete("Use ValueBrushColorizer instead.")]
    public sealed class RelativeValueBrushColorizer : BrushColorizerBase
    {
        /// <summary>
        /// Selects a brush given a data item.
        /// </summary>
        /// <param name="value">The source from which the parameters will be taken.</param>
        /// <returns>The <see cref="System.Windows.Media.Brush"/> selected for this item.</returns>
        public override Brush SelectBrush(double value)
        {
            double rangeMin, rangeMax;
            this.GetActualRange(out rangeMin, out rangeMax);

            // When rangeMax equals rangeMin the ratio is NaN or infinite and fails the check
            // below, so DefaultBrush is returned.
            double ratio = (value - rangeMin) / (rangeMax - rangeMin);

            // Only ratios from 0 to 1 are looked up, so the brush bounds are fractions of the
            // range.
            if (0.0 <= ratio && ratio <= 1.0)
            {
                RangeBrush range = this.Brushes
                                .FirstOrDefault(b => IsItemInRange(b, ratio));

                if (range != null)
                {
                    return range.Brush;
                }
            }

            return this.DefaultBrush;
        }

        private static bool IsItemInRange(RangeBrush item, double ratio)
        {
            return (ratio >= item.From && ratio < item.To) || (ratio > item.From && ratio <= item.To);
        }
    }
}
