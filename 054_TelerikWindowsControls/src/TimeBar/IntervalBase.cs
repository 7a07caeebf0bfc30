/*
 * Base for time bar interval kinds: a subclass supplies the smallest period length, a
 * start-of-interval function, date stepping and label formatters, and this class derives
 * span-range labels, measurement strings and the allowed spans from them. Every outside change to
 * IntervalSpans goes through the property callback. That callback writes back a normalized
 * collection under the isCoercing flag, so the write-back is not normalized again.
 * CurrentIntervalSpan can only be set inside the assembly and feeds both
 * IncrementByCurrentInterval and the cached span formatters. When FormatterProvider is set, the
 * Actual* properties take their formatters from it instead of from this class.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar
{
    public abstract class IntervalBase : DependencyObject
    {
        public static readonly DependencyProperty CurrentIntervalSpanProperty;
        public static readonly DependencyProperty IntervalSpansProperty;
        /// <summary>
        /// Number of rows, one per stepped date, in the default measurement table.
        /// </summary>
        private const int RowCount = 12;
        private const int DefaultIntervalSpan = 1;
        private const string FormatterProviderPropertyName = "FormatterProvider";

        private static readonly DependencyPropertyKey CurrentIntervalSpanPropertyKey;

        /// <summary>
        /// True only while IntervalSpansPropertyChanged writes its normalized collection back, so
        /// the static callback skips that write instead of normalizing it a second time.
        /// </summary>
        private bool isCoercing;
        /// <summary>
        /// Lazily built cache for IntervalSpanFormatters; it is rebuilt only while it is null or
        /// empty, not when Formatters later returns other delegates.
        /// </summary>
        private Func<DateTime, string>[] intervalSpanFormatters;
        private IIntervalFormatterProvider formatterProvider;

        static IntervalBase()
        {
            IntervalSpansProperty = DependencyProperty.Register(
                "IntervalSpans",
                typeof(IntervalSpanCollection),
                typeof(IntervalBase),
                new PropertyMetadata(IntervalSpansPropertyChanged));

            // The key stays private and is used only by the internal setter of
            // CurrentIntervalSpan; the span starts at 1.
            CurrentIntervalSpanPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
                "CurrentIntervalSpan",
                typeof(int),
                typeof(IntervalBase),
                new PropertyMetadata(DefaultIntervalSpan));

            CurrentIntervalSpanProperty = CurrentIntervalSpanPropertyKey.DependencyProperty;
        }

        protected IntervalBase()
        {
            // This assignment goes through the property callback, which replaces it with a
            // normalized collection holding just 1.
            this.IntervalSpans = new IntervalSpanCollection { DefaultIntervalSpan };
        }

        internal event PropertyChangedEventHandler PropertyChanged;

        [Description("Gets or sets a collection of numbers of smallest interval periods that one interval item can span.")]
        [Category("Drill Behavior")]
        [TypeConverter(typeof(IntervalSpansConverter))]
        public IntervalSpanCollection IntervalSpans
        {
            get { return (IntervalSpanCollection)this.GetValue(IntervalSpansProperty); }
            set { this.SetValue(IntervalSpansProperty, value); }
        }

        [Category("Drill Behavior")]
        [Description("Gets the current number of smallest interval periods that one interval item spans.")]
        public int CurrentIntervalSpan
        {
            get { return (int)this.GetValue(CurrentIntervalSpanProperty); }
            internal set { this.SetValue(CurrentIntervalSpanPropertyKey, value); }
        }

        [Description("Gets or sets an object that controls the formatting of the interval labels.")]
        public IIntervalFormatterProvider FormatterProvider
        {
            get { return this.formatterProvider; }
            set
            {
                this.formatterProvider = value;
                // FormatterProvider is a plain field rather than a dependency property, so its
                // change is announced through the internal PropertyChanged event.
                this.OnPropertyChanged(FormatterProviderPropertyName);
            }
        }

        public virtual Func<DateTime, string>[] IntervalSpanFormatters
        {
            get
            {
                var formatters = this.Formatters;
                // When Formatters is empty the cache is left as it is, so the getter returns null
                // unless an earlier call built it.
                if (formatters.Length > 0)
                {
                    if (this.intervalSpanFormatters == null || this.intervalSpanFormatters.Length == 0)
                    {
                        Func<DateTime, string>[] intervalSpanFormatters = new Func<DateTime, string>[formatters.Length];
                        for (int i = 0; i < formatters.Length; i++)
                        {
                            // Copied into a local so each lambda captures its own formatter;
                            // capturing formatters[i] would read the shared loop variable after
                            // the loop ends.
                            Func<DateTime, string> formatter = formatters[i];
                            // CurrentIntervalSpan is read when a label is produced, not when the
                            // cache is built, so the cached delegates follow later span changes;
                            // with a span of 3, date d gives the formatted d and the formatted
                            // date three periods later, joined by " - ".
                            intervalSpanFormatters[i] =
                                date => string.Format("{0} - {1}", formatter(date), formatter(this.IncrementByInterval(date, this.CurrentIntervalSpan)));
                        }
                        this.intervalSpanFormatters = intervalSpanFormatters;
                    }
                }

                return this.intervalSpanFormatters;
            }
        }

        public abstract Func<DateTime, string>[] Formatters { get; }

        public abstract TimeSpan MinimumPeriodLength { get; }

        internal virtual long Code
        {
            get
            {
                // Negated tick count, so a longer smallest period gives a smaller code; a one-hour
                // period gives -36000000000.
                return -this.MinimumPeriodLength.Ticks;
            }
        }

        internal Func<DateTime, string>[] ActualFormatters
        {
            get
            {
                var formatterProvider = this.FormatterProvider;
                if (formatterProvider == null)
                {
                    return this.Formatters;
                }

                // A set provider fully replaces this interval's own formatters and receives the
                // interval so it can choose them.
                return formatterProvider.GetFormatters(this);
            }
        }

        internal virtual Func<DateTime, string>[] ActualIntervalSpanFormatters
        {
            get
            {
                var formatterProvider = this.FormatterProvider;
                if (formatterProvider == null)
                {
                    return this.IntervalSpanFormatters;
                }

                return formatterProvider.GetIntervalSpanFormatters(this);
            }
        }

        public DateTime IncrementByCurrentInterval(DateTime date)
        {
            return this.IncrementByInterval(date, this.CurrentIntervalSpan);
        }

        public abstract DateTime ExtractIntervalStart(DateTime date);

        /// <summary>
        /// Steps by exactly one smallest period whatever CurrentIntervalSpan is; the measurement
        /// table relies on this.
        /// </summary>
        internal virtual DateTime IncrementByInterval(DateTime date)
        {
            return this.IncrementByInterval(date, DefaultIntervalSpan);
        }

        public abstract DateTime IncrementByInterval(DateTime date, int intervalSpan);

        internal virtual string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters)
        {
            // Fixed sample date, so the table's strings do not depend on the current time.
            var sampleDate = new DateTime(2000, 10, 17, 11, 13, 13, 990);

            return this.CreateStringMeasurementTable(formatters, RowCount, sampleDate);
        }

        internal virtual string[,] CreateStringMeasurementTable(Func<DateTime, string>[] formatters, int rowCount, DateTime sampleDate)
        {
            // Indexed [formatter, row]: row i holds the sample date after i one-period steps,
            // formatted by every formatter; with 2 formatters and 12 rows the table is 2 by 12.
            var table = new string[formatters.Length, rowCount];

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < formatters.Length; j++)
                {
                    table[j, i] = formatters[j](sampleDate);
                }

                sampleDate = this.IncrementByInterval(sampleDate);
            }

            return table;
        }

        internal virtual void IntervalSpansPropertyChanged()
        {
            // Keeps values of at least 1, largest first and without duplicates; {2, 0, 5, 2}
            // becomes {5, 2}, and input with no value of 1 or more becomes {1}.
            var nonZeroNumbers = this.IntervalSpans.Where(intervalSpan => 1 <= intervalSpan);

            nonZeroNumbers = nonZeroNumbers.OrderByDescending(intervalSpan => intervalSpan);

            nonZeroNumbers = nonZeroNumbers.Distinct();

            IntervalSpanCollection intervalSpanCollection;
            if (nonZeroNumbers.Count() < 1)
            {
                intervalSpanCollection = new IntervalSpanCollection { DefaultIntervalSpan };
            }
            else
            {
                intervalSpanCollection = new IntervalSpanCollection(nonZeroNumbers);
            }


            // If this assignment invokes the property callback again, the flag makes that call
            // return without work.
            this.isCoercing = true;
            this.IntervalSpans = intervalSpanCollection;
            this.isCoercing = false;
        }

        private static void IntervalSpansPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var interval = sender as IntervalBase;
            // Returns on the normalized write-back, so normalization runs once per outside
            // assignment.
            if (interval == null || interval.isCoercing)
            {
                return;
            }

            interval.IntervalSpansPropertyChanged();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
