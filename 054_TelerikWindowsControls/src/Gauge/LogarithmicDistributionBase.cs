using System;
using System.Linq;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents a logarithmic type distribution.
    /// </summary>
    public abstract class LogarithmicDistributionBase : IValueDistribution
    {
        /// <summary>
        /// These three fields are in relative units, the 0..1 space of GetRelativeValue. They are
        /// filled by CalculateScaleMetrics and read by GetValueAtTick.
        /// </summary>
        private double relativeTickStep;

        private double relativeTickScale;

        private double relativeOffset;
        /// <summary>
        /// Initializes a new instance of the <see cref="LogarithmicDistributionBase" /> class.
        /// </summary>
        protected LogarithmicDistributionBase()
        {
            this.LogarithmicBase = 10;
        }

        /// <summary>
        /// Gets or sets the logarithmic base for distribution ticks.
        /// </summary>
        public double LogarithmicBase
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the absolute value of the scale corresponding to the relative value of the scale.
        /// </summary>
        /// <param name="min">The minimum value of the scale.</param>
        /// <param name="max">The maximum value of the scale.</param>
        /// <param name="relativeValue">The relative value of the scale, which is translated to its absolute value.</param>
        /// <returns></returns>
        public abstract double GetAbsoluteValue(double min, double max, double relativeValue);

        /// <summary>
        /// Gets the relative value of the scale corresponding to the absolute value of the scale.
        /// </summary>
        /// <param name="min">The minimum value of the scale.</param>
        /// <param name="max">The maximum value of the scale.</param>
        /// <param name="absoluteValue">The absolute value of the scale, which is translated to its relative value.</param>
        /// <returns></returns>
        public abstract double GetRelativeValue(double min, double max, double absoluteValue);

        /// <summary>
        /// Calculates the metrics for the tick placement based on the actual scale layout.
        /// </summary>
        /// <param name="scale">The scale.</param>
        public virtual void CalculateScaleMetrics(GraphicScale scale)
        {
            // Metrics are recomputed only for a finite range with Max greater than Min. Otherwise
            // the fields keep their earlier values.
            if (!double.IsNaN(scale.Min) && !double.IsNaN(scale.Max) &&
                !double.IsInfinity(scale.Min) && !double.IsInfinity(scale.Max) && (scale.Max - scale.Min) > 0)
            {
                // The tick span is measured in relative units between StartValue and EndValue. The
                // offset places tick zero at StartValue.
                this.relativeTickScale = this.GetRelativeValue(scale.Min, scale.Max, scale.EndValue) -
                                           this.GetRelativeValue(scale.Min, scale.Max, scale.StartValue);
                this.relativeOffset = this.GetRelativeValue(scale.Min, scale.Max, scale.StartValue);

                if (!double.IsNaN(this.relativeTickScale))
                {
                    if (scale.UseTickSteps)
                    {
                        // The number of major steps comes from the absolute range, and each step
                        // is then split into middle times minor parts. For example, a range of
                        // 0..100 with MajorTickStep 25 gives 4 steps, and with 2 middle and 5
                        // minor ticks each part is relativeTickScale/40.
                        this.relativeTickStep = this.relativeTickScale / ((scale.Max - scale.Min) / scale.MajorTickStep) / (scale.MiddleTicks * scale.MinorTicks);
                    }
                    else
                    {
                        int tickStepCount = scale.MajorTicksCount * scale.MiddleTicks * scale.MinorTicks;
                        // Keeps the divisor at least 1 when any tick count is zero.
                        tickStepCount = Math.Max(1, tickStepCount);
                        this.relativeTickStep = this.relativeTickScale / tickStepCount;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value at a specific tick index.
        /// </summary>
        /// <param name="scale">The scale.</param>
        /// <param name="majorTickIndex">The major tick index.</param>
        /// <param name="middleTickIndex">The middle tick index.</param>
        /// <param name="minorTickIndex">The minor tick index.</param>
        /// <returns></returns>
        public virtual double GetValueAtTick(GraphicScale scale, int majorTickIndex, int middleTickIndex, int minorTickIndex)
        {
            double tickValue;
            if (scale.UseTickList)
            {
                // The list is sorted on every call, so index order follows value order whatever
                // the order of the list.
                double[] orderedTickValues = scale.MajorTickList.OrderBy(val => val).ToArray();
                if (middleTickIndex == 0 && minorTickIndex == 0)
                {
                    // A major tick with no sub-index returns the listed value exactly, with no
                    // round trip through relative space.
                    tickValue = orderedTickValues[majorTickIndex];
                }
                else
                {
                    // Sub-ticks interpolate towards the next major, so majorTickIndex + 1 must
                    // exist in the list.
                    double relativeTickScale = this.GetRelativeValue(scale.Min, scale.Max, orderedTickValues[majorTickIndex + 1]) -
                                               this.GetRelativeValue(scale.Min, scale.Max, orderedTickValues[majorTickIndex]);

                    int tickStepCount = scale.MiddleTicks * scale.MinorTicks;
                    tickStepCount = Math.Max(1, tickStepCount);
                    double relativeTickStep = relativeTickScale / tickStepCount;
                    int number = (scale.MinorTicks * middleTickIndex) + minorTickIndex;
                    double tickRelativeValue = this.GetRelativeValue(scale.Min, scale.Max, orderedTickValues[majorTickIndex]) +
                                               (relativeTickStep * number);

                    tickValue = this.GetAbsoluteValue(scale.Min, scale.Max, tickRelativeValue);
                }
            }
            else
            {
                // Flattens the three indices into one count of the smallest steps from StartValue.
                double number = ((majorTickIndex * scale.MiddleTicks + middleTickIndex) * scale.MinorTicks) + minorTickIndex;
                double tickRelativeValue = this.relativeOffset + (this.relativeTickStep * number);
                tickValue = this.GetAbsoluteValue(scale.Min, scale.Max, tickRelativeValue);
            }

            return tickValue;
        }
    }
}
