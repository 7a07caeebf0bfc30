using System;


namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a time interval of an hour.
    /// </summary>
    public sealed class HourInterval : IntervalBase
    {
        private const int RowCount = 24;

        /// <summary>
        /// "ht" gives the hour and the first letter of the AM/PM designator.
        /// </summary>
        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[] 
        { 
            date => date.ToString("hh tt"),
            date => date.ToString("ht")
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
                // The static CustomFormatters, shared by all HourInterval instances, take the
                // place of the defaults whenever they are not empty.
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
                    // Span formatters are built once per instance and cached, so later changes to
                    // CustomFormatters or IntervalSpanFormatString do not reach them.
                    if (this.intervalSpanFormatters == null || this.intervalSpanFormatters.Length == 0)
                    {
                        // The format string is captured once, when the cache is built.
                        var formatString = IntervalSpanFormatString;

                        var spanFormatters = new Func<DateTime, string>[formatters.Length];

                        for (int i = 0; i < formatters.Length; i++)
                        {
                            // Each formatter is copied into its own local so that each lambda
                            // captures its own formatter and not the loop variable.
                            var formatter = formatters[i];

                            // A label shows the start and the end of the span, for example "01 PM
                            // - 03 PM" for a span of 2; CurrentIntervalSpan is read each time a
                            // label is formatted.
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
                return TimeSpan.FromHours(1);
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
        /// Gets the beginning of an hour of the specified date.
        /// </summary>
        /// <param name="date">The date to check.</param>
        /// <returns>The start of the hour of the specified date.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            // Minutes, seconds and smaller parts are dropped, and the result's Kind is Unspecified
            // whatever the input's Kind was.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
        }

        /// <summary>
        /// Increments the specified date by the interval span.
        /// </summary>
        /// <param name="date">The date to be incremented.</param>
        /// <param name="intervalSpan">The integral time interval by which to increment.</param>
        /// <returns>The incremented <see cref="DateTime"/> value.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            return date.AddTicksToMax(TimeSpan.FromHours(intervalSpan));
        }

        #endregion

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // A fixed day gives 24 sample hours for measuring label widths.
            var day = new DateTime(2000, 10, 30, 0, 0, 0);
            return CreateStringMeasurementTable(formatters, RowCount, day);
        }
    }
}
