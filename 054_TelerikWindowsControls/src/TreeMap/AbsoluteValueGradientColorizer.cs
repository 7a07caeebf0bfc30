namespace Telerik.Windows.Controls.TreeMap
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents and gradient based color mapping.
    /// </summary>
    [Obsolete("Use ValueGradientColorizer instead.")]
    public sealed class AbsoluteValueGradientColorizer : GradientColorizerBase
    {
        /// <summary>
        /// Selects a <see cref="Brush"/> for a given object.
        /// </summary>
        /// <param name="item">The source object from which the parameters will be taken.</param>
        /// <returns>The <see cref="Brush"/> selected for this item.</returns>
        public override Brush SelectBrush(double item)
        {
            // The stops are sorted by offset so that the bound cases take the lowest and highest
            // colour whatever order the stops were added in.
            var stops = this.GradientStops.OrderBy(stop => stop.Offset);

            if (item <= this.RangeMinimum)
            {
                return new SolidColorBrush(stops.First().Color);
            }

            if (item >= this.RangeMaximum)
            {
                return new SolidColorBrush(stops.Last().Color);
            }

            // Between the bounds the raw value is passed through unscaled, so it is read on the
            // same scale as the stop offsets.
            Color color = this.GradientStops.GetColorFromLinearGradientBrushOrDefault(item);

            return new SolidColorBrush(color);
        }
    }
}
