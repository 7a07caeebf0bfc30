/*
 * Splits a numeric span into a given number of consecutive MapRange buckets whose boundaries grow
 * exponentially, so early buckets are narrow and later ones wide. Each fraction i/n becomes a
 * power of LogarithmicBase minus one, scaled so the fraction 1 lands on maxValue. A tick count of
 * zero or less yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a MapRange Generator object that contains information about the range distribution.
    /// </summary>
    public class LogarithmicRangeDistribution : DependencyObject, IRangeDistribution
    {
        public static readonly DependencyProperty LogarithmicBaseProperty = DependencyProperty.Register("LogarithmicBase", typeof(double), typeof(LogarithmicRangeDistribution), new PropertyMetadata((double)10));

        /// <summary>
        /// Gets or sets the base of the logarithmic function.
        /// </summary>
        public double LogarithmicBase
        {
            get { return (double)GetValue(LogarithmicBaseProperty); }
            set { SetValue(LogarithmicBaseProperty, value); }
        }

        public IEnumerable<MapRange> Create(double minValue, double maxValue, int tickMarkCount)
        {
            var mapRanges = new List<MapRange>();

            if (tickMarkCount > 0)
            {
                double w = maxValue - minValue;

                double step = w / tickMarkCount;

                double a = Math.Log(w + 1, this.LogarithmicBase);

                for (int i = 0; i < tickMarkCount; i++)
                {
                    MapRange range = new MapRange();

                    // p reduces to i / tickMarkCount. With a zero span it is pinned to 0, so
                    // nothing divides by zero and every boundary equals minValue. Example with
                    // minValue 0, maxValue 99, two ticks and base 10: a = 2, and the middle
                    // boundary is 10^1 - 1 = 9, giving [0, 9] and [9, 99].
                    double p = w == 0 ? 0 : step * i / w;

                    range.MinValue = minValue + Math.Pow(this.LogarithmicBase, p * a) - 1;

                    p = w == 0 ? 0 : step * (i + 1) / w;

                    range.MaxValue = minValue + Math.Pow(this.LogarithmicBase, p * a) - 1;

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
