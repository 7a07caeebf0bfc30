using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Contains the descriptor for an interval and its periods.
    /// </summary>
    internal class IntervalDescriptor : INotifyPropertyChanged
    {
        /// <summary>
        /// Periods are built lazily: UpdatePeriodRange clears them and UpdatePeriods rebuilds them,
        /// so Periods can be null between those calls.
        /// </summary>
        IntervalBase interval;
        PeriodSpan[] periods;
        DateTime periodStart, periodEnd;

        public IntervalDescriptor(IntervalBase interval)
        {
            if (interval == null)
            {
                throw new ArgumentNullException("interval");
            }

            // The descriptor subscribes to the interval and passes every property change on under
            // the same property name.
            interval.PropertyChanged += OnIntervalPropertyChanged;

            this.interval = interval;
        }

        /// <summary>
        /// Gets the interval this descriptor holds information for.
        /// </summary>
        public IntervalBase Interval
        {
            get
            {
                return this.interval;
            }
        }

        /// <summary>
        /// Gets the periods for the interval.
        /// </summary>
        public PeriodSpan[] Periods
        {
            get
            {
                return this.periods;
            }
        }

        /// <summary>
        /// Updates the periods using generating them for the pre-specified interval range.
        /// </summary>
        public void UpdatePeriods()
        {
            // An empty or inverted range leaves the current periods as they are, which can be null
            // after a range change.
            if (this.periodEnd - this.periodStart > TimeSpan.Zero)
            {
                this.periods = PeriodSpanGenerator.GenerateModels(this.periodStart, this.periodEnd, this.Interval.ExtractIntervalStart, this.Interval.IncrementByCurrentInterval);
            }
        }

        /// <summary>
        /// Updates the range in which periods will be extracted.
        /// </summary>
        /// <param name="start">The start of the period range.</param>
        /// <param name="end">The end of the period range.</param>
        public void UpdatePeriodRange(DateTime start, DateTime end)
        {
            // The cached periods are thrown away only when the range really changes, so repeat
            // calls with the same range keep them.
            if (this.periodStart != start || this.periodEnd != end)
            {
                this.periodStart = start;
                this.periodEnd = end;

                this.periods = null;
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnIntervalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
