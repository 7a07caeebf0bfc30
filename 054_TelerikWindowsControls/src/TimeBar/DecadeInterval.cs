using System;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a time interval of a decade.
    /// </summary>
    public sealed class DecadeInterval : IntervalBase
    {
        private const string DECADEENDING = "DecadeEnding";
        private const int RowCount = 10;

        #region Formatters

        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[] 
        { 
            date => string.Format("{0} - {1}", GetDecadeStart(date).Year, GetDecadeEnd(date).Subtract(TimeSpan.FromTicks(1)).Year),
            date => string.Format("{0}{1}", GetDecadeStart(date).Year, DECADEENDING.GetResourceValue()),
            date => string.Format("{0}{1}", GetDecadeStart(date).ToString("yy"),  DECADEENDING.GetResourceValue())
        };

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
                // This is 10 × 365 days, without leap days.
                return TimeSpan.FromDays(3650);
            }
        }

        /// <summary>
        /// Gets the beginning of a decade of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the decade containing the date.</returns>
        public static DateTime GetDecadeStart(DateTime date)
        {
            // Decades start at year xx0: 1995 maps to 1990, and year 5 maps to 0, which is then
            // clamped to 1.
            int minYear = date.Year - (date.Year % 10);

            // Ticks cannot be negative
            if (minYear <= 0)
            {
                minYear = 1;
            }

            return new DateTime(minYear, 1, 1);
        }

        /// <summary>
        /// Gets the end of a decade of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The end of the decade containing the date.</returns>
        public static DateTime GetDecadeEnd(DateTime date)
        {
            return GetDecadeEnd(date, 1);
        }

        /// <summary>
        /// Gets the beginning of a decade of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the interval.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            return GetDecadeStart(date);
        }

        /// <summary>
        /// Increments the specified date by the specified interval span.
        /// </summary>
        /// <param name="date">The date to increment.</param>
        /// <param name="intervalSpan">The integral time interval by which the date should be incremented.</param>
        /// <returns>The incresed date.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            return GetDecadeEnd(date, intervalSpan);
        }

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            var year = new DateTime(2000, 1, 1);
            return CreateStringMeasurementTable(formatters, RowCount, year);
        }

        /// <summary>
        /// Only the single span {1} is accepted; any other IntervalSpans content throws.
        /// </summary>
        internal override void IntervalSpansPropertyChanged()
        {
            if (this.IntervalSpans.Count != 1 || this.IntervalSpans[0] != 1)
            {
                throw new NotSupportedException("The DecadeInterval does not support the IntervalSpans property.");
            }
        }

        private static DateTime GetDecadeEnd(DateTime date, int intervalSpan)
        {
            DateTime decadeStart = GetDecadeStart(date);

            int decadeTicks = RowCount * intervalSpan;

			// The first decade starts at year 1, not year 0, so it is one year shorter in order to
			// end at 10 rather than 11.
			if (decadeStart == DateTime.MinValue)
            {
                decadeTicks--;
            }

			// The years are checked before AddYears so the end is capped at DateTime.MaxValue
			// instead of throwing.
			if (decadeStart.Year + decadeTicks <= DateTime.MaxValue.Year)
			{
				return decadeStart.AddYears(decadeTicks);
			}

			return DateTime.MaxValue;
        }
    }
}
