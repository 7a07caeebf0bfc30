using System;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// A logarithmic distribution, where the major ticks's distance decreses gradually.
    /// </summary>
    public class RangeLogarithmicDistribution : LogarithmicDistributionBase
    {
        private double logarithmicScale;

        /// <summary>
        /// Calculates the metrics for the tick placement based on the actual scale layout.
        /// </summary>
        /// <param name="scale">The scale.</param>
        public override void CalculateScaleMetrics(GraphicScale scale)
        {
            if (!double.IsNaN(scale.Min) && !double.IsNaN(scale.Max) &&
                !double.IsInfinity(scale.Min) && !double.IsInfinity(scale.Max) && (scale.Max - scale.Min) > 0)
            {
                // The range is shifted by 1 so that Min maps to relative 0 and Max maps to 1. For
                // example, a range of 0..99 in base 10 gives 2.
                this.logarithmicScale = Math.Log((scale.Max - scale.Min) + 1, this.LogarithmicBase);
            }

            // This must run before the base call, because the base call uses GetRelativeValue,
            // which divides by logarithmicScale.
            base.CalculateScaleMetrics(scale);
        }

        /// <summary>
        /// Gets the absolute value of the scale corresponding to the relative value of the scale.
        /// </summary>
        /// <param name="min">The minimum value of the scale.</param>
        /// <param name="max">The maximum value of the scale.</param>
        /// <param name="relativeValue">The relative value of the scale, which is translated to its absolute value.</param>
        /// <returns></returns>
        public override double GetAbsoluteValue(double min, double max, double relativeValue)
        {
            double value = min;
            if (min < max)
            {
                // For example, with a range of 0..99 in base 10, r 0.5 gives 0 + 10^1 - 1 = 9.
                value = min + Math.Pow(this.LogarithmicBase, relativeValue * this.logarithmicScale) - 1;
            }

            return value;
        }

        /// <summary>
        /// Gets the relative value of the scale corresponding to the absolute value of the scale.
        /// </summary>
        /// <param name="min">The minimum value of the scale.</param>
        /// <param name="max">The maximum value of the scale.</param>
        /// <param name="absoluteValue">The absolute value of the scale, which is translated to its relative value.</param>
        /// <returns></returns>
        public override double GetRelativeValue(double min, double max, double absoluteValue)
        {
            double value = 0;
            // The zero check avoids dividing before the metrics have been calculated, or when the
            // range is zero.
            if (min < max && this.logarithmicScale != 0)
            {
                value = Math.Log(absoluteValue - min + 1, this.LogarithmicBase) / this.logarithmicScale;
            }

            return value;
        }
    }
}
