using System;
using System.Linq;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Defines the second date part.
    /// </summary>
    public sealed class SecondInterval : IntervalBase
    {
        private const int RowCount = 60;
        private static readonly Func<DateTime, string>[] formatters = new Func<DateTime, string>[]{
            date => date.ToString("hh:mm:ss tt"),
            date => date.ToString("hh:mm:ss"),
            date => date.ToString("ss")
        };

        private static string intervalSpanFormatString = "{0} - {1}";

        /// <summary>
        /// These are static, so custom formatters apply to every SecondInterval. When the array is
        /// null or empty, the built-in formatters are used.
        /// </summary>
        private static Func<DateTime, string>[] customFormatters;

        private Func<DateTime, string>[] intervalSpanFormatters;

        /// <summary>
        /// Gets the formatters that will be used to format the items parts.
        /// </summary>
        public override Func<DateTime, string>[] Formatters
        {
            get
            {
                var customFormatters = CustomFormatters;
                if (customFormatters == null || customFormatters.Length == 0)
                {
                    customFormatters = SecondInterval.formatters;
                }
                return customFormatters;
            }
        }

        /// <summary>
        /// Gets the formatters that will be used to format the interval span parts.
        /// </summary>
        public override Func<DateTime, string>[] IntervalSpanFormatters
        {
            get
            {
                Func<DateTime, string>[] baseFormatters = this.Formatters;
                if (baseFormatters.Length > 0)
                {
                    // The span formatters are built once per instance and then reused. The format
                    // string is captured when they are built, so a later change to
                    // IntervalSpanFormatString does not reach a cache that already exists.
                    if (this.intervalSpanFormatters == null || this.intervalSpanFormatters.Length == 0)
                    {
                        var formatString = IntervalSpanFormatString;
                        var formatters = new Func<DateTime, string>[baseFormatters.Length];
                        for (int i = 0; i < baseFormatters.Length; i++)
                        {
                            // The formatter is copied into a local so that each lambda captures
                            // its own formatter and not the loop variable i. Capturing i would
                            // leave it at its final value.
                            var formatter = baseFormatters[i];
                            // CurrentIntervalSpan is read each time a label is formatted, not when
                            // it is built. With "{0} - {1}", span 5 and the "hh:mm:ss" formatter,
                            // 10:00:00 gives "10:00:00 - 10:00:05".
                            formatters[i] = date => String.Format(formatString, formatter(date), formatter(IncrementByInterval(date, this.CurrentIntervalSpan)));
                        }
                        this.intervalSpanFormatters = formatters;
                    }
                }
                return this.intervalSpanFormatters;
            }
        }

        /// <summary>
        /// Gets the minimum period length. This value indicates the minimum period (the range between the start and end dates) at which will be displayed the current interval data.
        /// </summary>       
        public override TimeSpan MinimumPeriodLength
        {
            get
            {
                return TimeSpan.FromSeconds(1);
            }
        }

        internal static string IntervalSpanFormatString
        {
            get
            {
                return SecondInterval.intervalSpanFormatString;
            }
            set
            {
                SecondInterval.intervalSpanFormatString = value;
            }
        }

        internal static Func<DateTime, string>[] CustomFormatters
        {
            get
            {
                return SecondInterval.customFormatters;
            }
            set
            {
                SecondInterval.customFormatters = value;
            }
        }

        /// <summary>
        /// Extracts the item start date.
        /// </summary>
        /// <param name="date">The date to extract the start from.</param>
        /// <returns>The extracted item start date.</returns>
        public override DateTime ExtractIntervalStart(DateTime date)
        {
            // Milliseconds and smaller ticks are discarded. The result has
            // DateTimeKind.Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, 0);
        }

        /// <summary>
        /// Increments given date by intervalSpan amount,
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="intervalSpan">The interval span.</param>
        /// <returns>The incremented date.</returns>
        public override DateTime IncrementByInterval(DateTime date, int intervalSpan)
        {
            // A second always has the same length, so the step is a plain time span rather than
            // calendar arithmetic.
            return date.AddTicksToMax(TimeSpan.FromSeconds(intervalSpan));
        }

        internal override string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // Sixty rows starting at midnight cover every seconds value from 00 to 59.
            var startDate = new DateTime(2000, 10, 30, 0, 0, 0);
            return this.CreateStringMeasurementTable(formatters, RowCount, startDate);
        }
    }
}
