using System;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a time interval of a day.
    /// </summary>
    public sealed class DayInterval : IntervalBase
    {
        /// <summary>
        /// Thirty-one rows cover the longest month for measuring day labels.
        /// </summary>
        private const int RowCount = 31;

        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[] 
        { 
            date => date.ToString("dddd, MMMM d, yyyy"),
            date => date.ToString("ddd, MMM d, yyyy"),
            date => date.ToString("dddd, d"),
            date => date.ToString("ddd, d"),
            date => date.Day.ToString(),
            date => date.ToString("dddd").Substring(0, 1),
        };

        #region Formatters

        /// <summary>
        /// Gets the <see cref="Func{DateTime,String}"/>s used by this <see cref="IntervalBase"/>.
        /// </summary>
        public override Func<DateTime, string>[] Formatters
        {
            get
            {
                return formatters;
            }
        }

        #endregion

        /// <summary>
        /// Gets the minimum length of a measured period.
        /// </summary>
        /// <value>
        /// A <see cref="TimeSpan"/> structure representing the minimum length of a measured period.
        /// </value>
        public override TimeSpan MinimumPeriodLength
        {
            get
            {
                return TimeSpan.FromDays(1);
            }
        }

        /// <summary>
        /// Gets the beginning of a day of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the day of the specified date.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// Increments the specified date by the interval span.
        /// </summary>
        /// <param name="date">The date to be incremented.</param>
        /// <param name="intervalSpan">The integral time interval by which to increment.</param>
        /// <returns>The incremented <see cref="DateTime"/> value.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            // AddTicksToMax is used so a large span stops at the maximum date instead of
            // overflowing.
            return date.AddTicksToMax(TimeSpan.FromDays(intervalSpan));
        }

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            var month = new DateTime(2000, 1, 1);
            return CreateStringMeasurementTable(formatters, RowCount, month);
        }
    }
}
