using System.Collections.Generic;

namespace Telerik.Windows.Controls.AxisScale
{
    /// <summary>
    /// Represents a scale on a chart axis. 
    /// This class defines an immutable model of how the scale is built between two arbitrary values.
    /// </summary>
    public class AxisScale
    {
        internal AxisScale(double minimum, double maximum, double step, IList<double> ticks)
        {
            this.Minimum = minimum;
            this.Maximum = maximum;
            this.Step = step;
            this.Ticks = ticks;
        }

        /// <summary>
        /// Gets a collection containing all ticks between the smallest and biggest value.
        /// </summary>
        internal IList<double> Ticks { get; private set; }

        /// <summary>
        /// Gets the smallest value on the scale rounded down to the nearest compatible with the scale tick and step.
        /// </summary>
        internal double Minimum { get; private set; }

        /// <summary>
        /// Gets the biggest value on the scale rounded up to the nearest compatible with the scale tick and step.
        /// </summary>
        internal double Maximum { get; private set; }

        /// <summary>
        /// Gets the distance between two consecutive ticks. Different patterns may have different steps.
        /// </summary>
        internal double Step { get; private set; }

        /// <summary>
        /// Shifts a value so that Minimum maps to 0.
        /// </summary>
        internal double Flatten(double value)
        {
            return value - this.Minimum;
        }

        internal bool IsInsideRange(double value)
        {
            return this.Minimum <= value
                && value <= this.Maximum;
        }

        /// <summary>
        /// Converts a distance in value units to a fraction of the scale span, e.g. a distance of 5
        /// on the span 0..20 gives 0.25.
        /// </summary>
        internal double ScaleRange(double range)
        {
            return range / (this.Maximum - this.Minimum);
        }

        /// <summary>
        /// Maps Minimum to 0 and Maximum to 1, e.g. 15 on the range 10..30 gives 0.25. When Minimum
        /// equals Maximum the result is NaN or infinite.
        /// </summary>
        internal double Normalize(double value)
        {
            return (value - this.Minimum) / (this.Maximum - this.Minimum);
        }
    }
}
