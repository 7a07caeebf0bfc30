using System;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// The classic logarithmic distribution.
    /// </summary>
    public class ClassicLogarithmicDistribution : LogarithmicDistributionBase
    {
        /// <summary>
        /// Gets the absolute value of the scale corresponding to the relative value of the scale.
        /// </summary>
        /// <param name="min">The minimum value of the scale.</param>
        /// <param name="max">The maximum value of the scale.</param>
        /// <param name="relativeValue">The relative value of the scale, which is translated to its absolute value.</param>
        /// <returns></returns>
        public override double GetAbsoluteValue(double min, double max, double relativeValue)
        {
            // Logarithms need positive input, so a bound of zero or less becomes 1e-9. A Min of 0
            // therefore starts the curve at 1e-9.
            min = ClassicLogarithmicDistribution.CoerceValue(min);
            max = ClassicLogarithmicDistribution.CoerceValue(max);
            double value = min;
            if (min < max)
            {
                // This is geometric interpolation, min * (max/min)^r. For example, min 1, max 1000
                // and r 0.5 give about 31.6.
                value = min * Math.Pow(this.LogarithmicBase, relativeValue * Math.Log(max / min, this.LogarithmicBase));
                value = ClassicLogarithmicDistribution.CoerceValue(value);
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
            min = ClassicLogarithmicDistribution.CoerceValue(min);
            max = ClassicLogarithmicDistribution.CoerceValue(max);
            absoluteValue = ClassicLogarithmicDistribution.CoerceValue(absoluteValue);
                
            double value = 0;
            // An empty or reversed range maps every value to 0.
            if (min < max)
            {
                double temp = Math.Log(min, this.LogarithmicBase);
                // This is the inverse of GetAbsoluteValue. With min 1 and max 1000, the value 10
                // maps to 1/3.
                value = (Math.Log(absoluteValue, this.LogarithmicBase) - temp) / (Math.Log(max, this.LogarithmicBase) - temp);
            }

            return value;
        }

        private static double CoerceValue(double value)
        {
            if (value <= 0)
            {
                value = 0.000000001;
            }

            return value;
        }
    }
}
