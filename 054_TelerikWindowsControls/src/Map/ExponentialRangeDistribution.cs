/*
 * Splits a numeric span into a given number of consecutive MapRange buckets whose boundaries
 * follow a logarithmic curve, so early buckets are wide and later ones narrow. Create passes each
 * evenly spaced fraction i/n of the span through log base PowerBase, scaled so the last boundary
 * lands on maxValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a MapRange Generator object that contains information about the range distribution.
    /// </summary>
    public class ExponentialRangeDistribution : DependencyObject, IRangeDistribution
    {
        public static readonly DependencyProperty PowerBaseProperty = DependencyProperty.Register("PowerBase", typeof(double), typeof(ExponentialRangeDistribution), new PropertyMetadata((double)10));

        /// <summary>
        /// Gets or sets the base of the exponential function.
        /// </summary>
        public double PowerBase
        {
            get { return (double)GetValue(PowerBaseProperty); }
            set { SetValue(PowerBaseProperty, value); }
        }

        public IEnumerable<MapRange> Create(double minValue, double maxValue, int tickMarkCount)
        {
            var mapRanges = new List<MapRange>();

            if (tickMarkCount > 0)
            {
                double interval = maxValue - minValue;

                // a is the log of the whole span plus one, so dividing by it maps the fraction 1
                // back to maxValue. A zero span gives log(1) = 0, so a is set to 1 to avoid
                // dividing by zero, and every boundary then equals minValue.
                double a = Math.Log(interval + 1, this.PowerBase);
                if (a == 0)
                {
                    a = 1;
                }
                double t = 1 / (double)tickMarkCount;

                for (int i = 0; i < tickMarkCount; i++)
                {
                    MapRange range = new MapRange();

                    double z = i * t;

                    // Example with minValue 0, maxValue 99, two ticks and base 10: a = 2, and the
                    // shared boundary is 99 * log10(50.5) / 2, about 84.3. This gives [0, 84.3]
                    // and [84.3, 99].
                    range.MinValue = minValue + interval * Math.Log(z * interval + 1, this.PowerBase) / a;

                    z = (i + 1) * t;

                    range.MaxValue = minValue + interval * Math.Log(z * interval + 1, this.PowerBase) / a;

                    if (range.MaxValue > maxValue)
                    {
                        range.MaxValue = maxValue;
                    }

                    mapRanges.Add(range);
                }
            }

            return mapRanges;
        }
    }
}
