using System;
using System.Linq;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// An even value distribution of the ticks.
    /// </summary>
    public class RegularDistribution : IValueDistribution
    {
        private double linearStep;

        private double tickScale;

        /// <summary>
        /// Calculates the metrics for the tick placement based on the actual scale layout.
        /// </summary>
        /// <param name="scale">The scale.</param>
        public void CalculateScaleMetrics(GraphicScale scale)
        {
            // An invalid range sets the span to 0. In count mode this makes every tick fall on
            // StartValue.
            if (!double.IsNaN(scale.Min) && !double.IsNaN(scale.Max) &&
                (!double.IsInfinity(scale.Min)) && !double.IsInfinity(scale.Max) && (scale.Max - scale.Min) > 0)
            {
                this.tickScale = scale.EndValue - scale.StartValue;
            }
            else
            {
                this.tickScale = 0;
            }

            if (!double.IsNaN(this.tickScale))
            {
                if (scale.UseTickSteps)
                {
                    // In step mode the step is absolute, not derived from the span. For example,
                    // MajorTickStep 10 with 2 middle and 5 minor ticks gives a step of 1.
                    this.linearStep = scale.MajorTickStep / (scale.MiddleTicks * scale.MinorTicks);
                }
                else
                {
                    int tickStepCount = scale.MajorTicksCount * scale.MiddleTicks * scale.MinorTicks;
                    tickStepCount = Math.Max(1, tickStepCount);
                    // In count mode the span is divided evenly. For example, a span of 100 with
                    // counts of 5, 2 and 5 gives a step of 2.
                    this.linearStep = this.tickScale / tickStepCount;
                }
            }
        }

        /// <summary>
        /// Gets the absolute value of the scale corresponding to the relative value of the scale.
        /// </summary>
        /// <param name="min">The minimum value of the scale.</param>
        /// <param name="max">The maximum value of the scale.</param>
        /// <param name="relativeValue">The relative value of the scale, which is translated to its absolute value.</param>
        /// <returns></returns>
        public double GetAbsoluteValue(double min, double max, double relativeValue)
        {
            double value = min;
            if (min < max)
            {
                // This is linear. Relative values outside 0..1 extrapolate beyond Min and Max.
                value = min + (relativeValue * (max - min));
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
        public double GetRelativeValue(double min, double max, double absoluteValue)
        {
            double value = 0;
            if (min < max)
            {
                // This is linear. For example, min 0, max 200 and value 50 give 0.25. An empty or
                // reversed range gives 0.
                value = (absoluteValue - min) / (max - min);
            }

            return value;
        }

        /// <summary>
        /// Returns the value at a specific tick index.
        /// </summary>
        /// <param name="scale">The scale.</param>
        /// <param name="majorTickIndex">The major tick index.</param>
        /// <param name="middleTickIndex">The middle tick index.</param>
        /// <param name="minorTickIndex">The minor tick index.</param>
        /// <returns></returns>
        public double GetValueAtTick(GraphicScale scale, int majorTickIndex, int middleTickIndex, int minorTickIndex)
        {
            double tickValue;
            if (scale.UseTickList)
            {
                // Sorted on each call so that major indices follow ascending values.
                double[] orderedTickValues = scale.MajorTickList.OrderBy(val => val).ToArray();
                if (middleTickIndex == 0 && minorTickIndex == 0)
                {
                    tickValue = orderedTickValues[majorTickIndex];
                }
                else
                {
                    // Sub-ticks divide the gap to the next listed major, so majorTickIndex + 1
                    // must exist.
                    double relativeTickScale = orderedTickValues[majorTickIndex + 1] - orderedTickValues[majorTickIndex];
                    int tickStepCount = scale.MiddleTicks * scale.MinorTicks;
                    tickStepCount = Math.Max(1, tickStepCount);
                    double relativeTickStep = relativeTickScale / tickStepCount;
                    int number = (scale.MinorTicks * middleTickIndex) + minorTickIndex;
                    tickValue = orderedTickValues[majorTickIndex] + (relativeTickStep * number);
                }
            }
            else
            {
                // Flattens the indices into a count of linearStep units from StartValue.
                int number = ((majorTickIndex * scale.MiddleTicks) + middleTickIndex) * scale.MinorTicks + minorTickIndex;
                tickValue = scale.StartValue + (this.linearStep * number);
            }

            return tickValue;
        }
    }
}
