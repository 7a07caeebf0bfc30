using System;
using System.Linq;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Defines the year date part.
    /// </summary>
    public sealed class YearInterval : IntervalBase
    {
        /// <summary>
        /// Year labels depend only on the year digits, so one sample row is enough for measurement.
        /// </summary>
        private const int RowCount = 1;

        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[]{
            date => date.ToString("yyyy"),
            date => date.ToString("yy")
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
                return TimeSpan.FromDays(365);
            }
        }

        /// <summary>
        /// Extracts the item start date.
        /// </summary>
        /// <param name="date">The date to extract the start from.</param>
        /// <returns>The extracted item start date.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            // The result is January 1 with the time dropped, and its Kind is Unspecified.
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>
        /// Increments given date by intervalSpan amount,
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="intervalSpan">The interval span.</param>
        /// <returns>The incremented date.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            // AddYears throws beyond year 9999. For example, 9998 + 2 = 10000 fails this check and
            // the result saturates at DateTime.MaxValue.
            if ((date.Year + intervalSpan) <= DateTime.MaxValue.Year)
            {
                return date.AddYears(intervalSpan);
            }
            return DateTime.MaxValue;
        }

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // Any single year works here, because "yyyy" and "yy" always produce four and two
            // digits.
            var startDate = new DateTime(2000, 1, 1);
            return this.CreateStringMeasurementTable(formatters, RowCount, startDate);
        }
    }
}
