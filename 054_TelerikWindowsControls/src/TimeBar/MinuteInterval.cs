using System;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a time interval of a minute.
    /// </summary>
    public sealed class MinuteInterval : IntervalBase
    {
        private const int RowCount = 60;

        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[] 
        { 
            date => date.ToString("hh:mm tt"),
            date => date.ToString("h:mm"),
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
                // The shared static CustomFormatters take the place of the defaults whenever they
                // are not empty.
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
                    // The span formatters are built lazily once per instance and then reused, even
                    // if the format settings change later.
                    if (this.intervalSpanFormatters == null || this.intervalSpanFormatters.Length == 0)
                    {
                        var formatString = IntervalSpanFormatString;

                        var spanFormatters = new Func<DateTime, string>[formatters.Length];

                        for (int i = 0; i < formatters.Length; i++)
                        {
                            // Each lambda keeps its own formatter through this local copy.
                            var formatter = formatters[i];

                            // This formats the start and the end of the span, for example "10:00
                            // AM - 10:15 AM" for a span of 15.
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
                return TimeSpan.FromMinutes(1);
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
        /// Gets the beginning of a minute of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the minute of the specified date.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            // Seconds and smaller parts are dropped.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
        }

        /// <summary>
        /// Increments the specified date by the interval span.
        /// </summary>
        /// <param name="date">The date to be incremented.</param>
        /// <param name="intervalSpan">The integral time interval by which to increment.</param>
        /// <returns>The incremented <see cref="DateTime"/> value.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            return date.AddTicksToMax(TimeSpan.FromMinutes(intervalSpan));
        }
        #endregion

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // Sixty rows, starting at midnight on a fixed day, measure the minute labels.
            var day = new DateTime(2000, 10, 30, 0, 0, 0);
            return CreateStringMeasurementTable(formatters, RowCount, day);
        }
    }

}
