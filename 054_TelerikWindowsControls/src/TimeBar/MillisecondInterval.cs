using System;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a time interval of a millisecond.
    /// </summary>
    public sealed class MillisecondInterval : IntervalBase
    {
        private const string MILLISECONDSHORT = "MillisecondShort";
        private const int RowCount = 10;

        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[] 
        { 
            date => string.Format("{0} {1}", date.ToString("fff"), MILLISECONDSHORT.GetResourceValue()),
        };

        private static string intervalSpanFormatString = "{0} - {1}";
        private static Func<DateTime, string>[] customFormatters;

        #region Formatters

        /// <summary>
        /// Gets the <see cref="Func{DateTime,String}"/>s used by this <see cref="IntervalBase"/>.
        /// </summary>
        public override Func<DateTime, string>[] Formatters
        {
            get
            {
                // The static CustomFormatters, shared by all instances, win over the defaults
                // whenever they are not empty.
                var result = CustomFormatters;

                if (result == null || result.Length == 0)
                {
                    result = formatters;
                }

                return result;
            }
        }

        private Func<DateTime, string>[] intervalSpanFormatters;
        /// <summary>
        /// Gets an array of functions that format a <see cref="DateTime"/>.
        /// </summary>
        public override Func<DateTime, string>[] IntervalSpanFormatters
        {
            get
            {
                var formatters = this.Formatters;

                if (formatters.Length > 0)
                {
                    // The cache is built once per instance, so format changes made after the first
                    // call are not reflected.
                    if (this.intervalSpanFormatters == null || this.intervalSpanFormatters.Length == 0)
                    {
                        var formatString = IntervalSpanFormatString;

                        var spanFormatters = new Func<DateTime, string>[formatters.Length];

                        for (int i = 0; i < formatters.Length; i++)
                        {
                            // A local copy is captured for each iteration so that each lambda
                            // keeps its own formatter.
                            var formatter = formatters[i];

                            // The span end comes from CurrentIntervalSpan at the moment of
                            // formatting, not at the moment of caching.
                            spanFormatters[i] = date => string.Format(formatString, formatter(date), formatter(this.IncrementByInterval(date, this.CurrentIntervalSpan)));
                        }

                        this.intervalSpanFormatters = spanFormatters;
                    }
                }

                return this.intervalSpanFormatters;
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
                return TimeSpan.FromMilliseconds(1);
            }
        }

        internal static string IntervalSpanFormatString
        {
            get
            {
                return intervalSpanFormatString;
            }
            set
            {
                intervalSpanFormatString = value;
            }
        }

        internal static Func<DateTime, string>[] CustomFormatters
        {
            get
            {
                return customFormatters;
            }
            set
            {
                customFormatters = value;
            }
        }

        #region Actions

        /// <summary>
        /// Gets the beginning of a millisecond of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the millisecond of the specified date.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            // Millisecond is always below 1000, so this keeps it unchanged; ticks below a
            // millisecond are dropped.
            var millisecond = date.Millisecond;
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, millisecond);
        }

        /// <summary>
        /// Increments the specified date by the interval span.
        /// </summary>
        /// <param name="date">The date to be incremented.</param>
        /// <param name="intervalSpan">The integral time interval by which to increment.</param>
        /// <returns>The incremented <see cref="DateTime"/> value.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            return date.AddTicksToMax(TimeSpan.FromMilliseconds(intervalSpan));
        }
        #endregion

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // The sample starts at 990 ms, so ten rows of 1 ms cover 990 to 999.
            var day = new DateTime(2000, 10, 30, 0, 0, 0, 990);
            return CreateStringMeasurementTable(formatters, RowCount, day);
        }
    }
}
