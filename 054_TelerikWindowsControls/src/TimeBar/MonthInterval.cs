using System;
using System.Linq;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Defines the month date part.
    /// </summary>
    public sealed class MonthInterval : IntervalBase
    {
        private const int RowCount = 12;

        /// <summary>
        /// Ordered from the longest label to the shortest. The last one keeps only the first letter
        /// of the abbreviated month name, so it needs that abbreviation to be non-empty.
        /// </summary>
        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[]{
            date => date.ToString("MMMM, yyyy"),
            date => date.ToString("MMMM"),
            date => date.ToString("MMM"),
            date => date.ToString("MMM").Substring(0, 1)
        };

        /// <summary>
        /// Gets the formatters that will be used to format the items parts.
        /// </summary>
        public override Func<DateTime, string>[] Formatters
        {
            get
            {
                return formatters;
            }
        }

        /// <summary>
        /// Gets the minimum period length. This value indicates the minimum period (the range between the start and end dates) at which will be displayed the current interval data.
        /// </summary>       
        public override TimeSpan MinimumPeriodLength
        {
            get
            {
                return TimeSpan.FromDays(28);
            }
        }

        /// <summary>
        /// Extracts the item start date.
        /// </summary>
        /// <param name="date">The date to extract the start from.</param>
        /// <returns>The extracted item start date.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            // The time of day is dropped and the new value has DateTimeKind.Unspecified.
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Increments given date by intervalSpan amount,
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="intervalSpan">The interval span.</param>
        /// <returns>The incremented date.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            // Integer division gives the number of year boundaries crossed. For example, November
            // (11) plus 3 months gives 14 / 12 = 1, so the result falls in the next year.
            int extraYears = (date.Month + intervalSpan) / RowCount; // extraYears is either 0 for current year, 1 for next year or even larger;
            // AddMonths throws past year 9999, so the year is checked first and the step saturates
            // at DateTime.MaxValue instead.
            if ((date.Year + extraYears) <= DateTime.MaxValue.Year)
            {
                return date.AddMonths(intervalSpan);
            }
            return DateTime.MaxValue;
        }

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // Twelve rows from January measure every month name once.
            var startDate = new DateTime(2000, 1, 1);
            return this.CreateStringMeasurementTable(formatters, RowCount, startDate);
        }
    }
}
