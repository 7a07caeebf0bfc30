using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the colorizer that guidges the colorization according to provided
    /// GradientStops. Each rectangle will represent the item's value so smaller
    /// values will be closer to the left (bad part of the gradient stops collection)
    /// while the larger values will be closer to the right (the good part if defined so).
    /// </summary>
    [System.Windows.Markup.ContentProperty("GradientStops")]
    public class ValueGradientColorizer : RangeColorizerBase
    {
        /// <summary>
        /// Identifies the <see cref="GradientStops"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GradientStopsProperty = DependencyProperty.Register("GradientStops", typeof(GradientStopCollection), typeof(ValueGradientColorizer), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueGradientColorizer"/> class.
        /// </summary>
        public ValueGradientColorizer()
        {
            this.GradientStops = new GradientStopCollection();
        }

        /// <summary>
        /// Gets or sets the gradient stops.
        /// </summary>
        /// <value>The gradient stops.</value>
        [System.ComponentModel.Description("Gets or sets the gradient stops.")]
        public GradientStopCollection GradientStops
        {
            get
            {
                return (GradientStopCollection)base.GetValue(ValueGradientColorizer.GradientStopsProperty);
            }

            set
            {
                base.SetValue(ValueGradientColorizer.GradientStopsProperty, value);
            }
        }

        /// <summary>
        /// When derived colorizer classes override this method, this method select
        /// a brush based on the provided absolute value.
        /// </summary>
        /// <param name="value">The absolute value used to calculate the respective
        /// brush from the corresponding colorizer.</param>
        /// <returns>
        /// <see cref="Brush"/> instance resulting from the colorization logic.
        /// </returns>
        protected override Brush SelectBrushInAbsoluteValues(double value)
        {
            // Sorting by offset makes First and Last the lowest-offset and highest-offset stops
            // even when the collection was declared out of order. An empty collection makes First
            // or Last throw here.
            var ordered = this.GradientStops.OrderBy(stop => stop.Offset);

            // Values at or below RangeMinimum take the colour of the first stop directly, without
            // interpolating.
            if (value <= this.RangeMinimum)
            {
                return new SolidColorBrush(ordered.First().Color);
            }

            // Values at or above RangeMaximum take the colour of the last stop.
            if (value >= this.RangeMaximum)
            {
                return new SolidColorBrush(ordered.Last().Color);
            }

            // Inside the range the absolute value itself is passed as the gradient position, so
            // stop offsets are read in the same units as the data.
            var color = this.GradientStops.GetColorFromLinearGradientBrushOrDefault(value);
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// When derived colorizer classes override this method, this method select
        /// a brush based on the provided relative value.
        /// </summary>
        /// <param name="value">The relative value used to calculate the respective
        /// brush from the corresponding colorizer.</param>
        /// <returns>
        /// <see cref="Brush"/> instance resulting from the colorization logic.
        /// </returns>
        protected override Brush SelectBrushInRelativeValues(double value)
        {
            double actualMin, actualMax;
            this.GetActualRange(out actualMin, out actualMax);

            // Maps the value into 0..1 over the actual range. For example, with a range of 10..30
            // a value of 15 gives 0.25. Equal actualMin and actualMax make the divisor zero.
            var relative = (value - actualMin) / (actualMax - actualMin);
            var ordered = this.GradientStops.OrderBy(stop => stop.Offset);

            // The clamping compares the raw value against RangeMinimum and RangeMaximum, not
            // against the relative value computed above.
            if (value <= this.RangeMinimum)
            {
                return new SolidColorBrush(ordered.First().Color);
            }

            if (value >= this.RangeMaximum)
            {
                return new SolidColorBrush(ordered.Last().Color);
            }

            // Only the relative position is used as the gradient offset here.
            var color = this.GradientStops.GetColorFromLinearGradientBrushOrDefault(relative);
            return new SolidColorBrush(color);
        }
    }
}
