using System;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a time interval of a century.
    /// </summary>
    public sealed class CenturyInterval : IntervalBase
    {
        private const string CENTURY = "Century";
        private const int RowCount = 10;

        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[] 
        { 
            date => string.Format("{0} {1}", GetCenturyFormattedNumberText(date), CENTURY.GetResourceValue()),
            date => string.Format("{0}", GetCenturyFormattedNumberText(date))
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
                // This is 100 × 365 days, without leap days, so it is a little shorter than any
                // real century.
                return TimeSpan.FromDays(36500);
            }
        }

        /// <summary>
        /// Gets the beginning of a century of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the century containing the date.</returns>
        public static DateTime GetCenturyStart(DateTime date)
        {
            // Centuries run from year xx01, so 1900 maps to 1801 and 1901 maps to 1901; years 1 to
            // 100 give 1, and no clamp is needed for them.
            int minYear = ((date.Year - 1) / 100) * 100 + 1;

            if (minYear <= 0)
            {
              minYear = 1;
            }

            return new DateTime(minYear, 1, 1);
        }

        /// <summary>
        /// Gets the end of a century of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The end of the century containing the date.</returns>
        public static DateTime GetCenturyEnd(DateTime date)
        {
            return GetCenturyEnd(date, 1);
        }

        /// <summary>
        /// Gets the beginning of a century of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the interval.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            return GetCenturyStart(date);
        }

        /// <summary>
        /// Increments the specified date by the specified interval span.
        /// </summary>
        /// <param name="date">The date to increment.</param>
        /// <param name="intervalSpan">The integral time interval by which the date should be incremented.</param>
        /// <returns>The incresed date.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            return GetCenturyEnd(date, intervalSpan);
        }

        /// <summary>
        /// Gets a formatted string of the century of the specified date.
        /// </summary>
        /// <param name="date">The date to format.</param>
        /// <returns>A formatted century string.</returns>
        internal static string GetCenturyFormattedNumberText(DateTime date)
        {
            DateTime centuryEnd = GetCenturyEnd(date);

            // One tick is taken off the exclusive end to get the last year inside the century:
            // 1901..2001 gives 2000, which is century 20.
            int year = centuryEnd.Subtract(TimeSpan.FromTicks(1)).Year;

            int centuryNumber = year / 100;
            string postfix = string.Empty;
            // The suffix comes from the last digit only, so 11, 12 and 13 get "st", "nd" and "rd".
            switch (centuryNumber % 10)
            {
                case 1: postfix = string.Format("{0}st", centuryNumber);
                    break;
                case 2: postfix = string.Format("{0}nd", centuryNumber);
                    break;
                case 3: postfix = string.Format("{0}rd", centuryNumber);
                    break;
				default: postfix = string.Format("{0}th", centuryNumber);
                    break;
            }

            return postfix;
        }

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // A fixed reference date feeds the label-width measurement table.
            var year = new DateTime(2000, 1, 1);
            return CreateStringMeasurementTable(formatters, RowCount, year);
        }

        private static DateTime GetCenturyEnd(DateTime date, int intervalSpan)
        {
            DateTime centuryStart = GetCenturyStart(date);

            int centuryTicks = 100 * intervalSpan;

			// Past year 9999 AddYears would throw, so the end is capped at DateTime.MaxValue.
			if (centuryStart.Year + centuryTicks <= DateTime.MaxValue.Year)
			{
				return centuryStart.AddYears(centuryTicks);
			}

			return DateTime.MaxValue;
        }
    }
}
