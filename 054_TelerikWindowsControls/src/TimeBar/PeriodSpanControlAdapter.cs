/*
 * Control base that holds a start date and an end date as dependency properties and exposes their
 * difference as Interval. A change to either date goes through one shared static callback to the
 * virtual OnIntervalChanged hook. The hook does nothing here, so subclasses react to period
 * changes by overriding it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TimeBar
{
    public abstract class PeriodSpanControlAdapter : Control, IPeriodSpan
    {
        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register(
            "EndDate",
            typeof(DateTime),
            typeof(PeriodSpanControlAdapter),
            new PropertyMetadata(OnIntervalPropertyChanged));

        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register(
            "StartDate",
            typeof(DateTime),
            typeof(PeriodSpanControlAdapter),
            new PropertyMetadata(OnIntervalPropertyChanged));

        [Description("Gets or sets the end date of the PeriodSpanControlAdapter.")]
        public DateTime EndDate
        {
            get { return (DateTime)this.GetValue(EndDateProperty); }
            set { this.SetValue(EndDateProperty, value); }
        }

        [Description("Gets or sets the start date of the PeriodSpanControlAdapter.")]
        public DateTime StartDate
        {
            get { return (DateTime)this.GetValue(StartDateProperty); }
            set { this.SetValue(StartDateProperty, value); }
        }

        [Description("Gets the time interval of the PeriodSpanControlAdapter.")]
        [Browsable(false)]
        public TimeSpan Interval
        {
            // Computed on each read, not stored; it is negative when EndDate is before StartDate,
            // so a start of 10:00 and an end of 09:00 give minus one hour.
            get { return this.EndDate - this.StartDate; }
        }

        protected virtual void OnIntervalChanged()
        {
        }

        /// <summary>
        /// Both date properties share this callback, so the hook runs once per changed date;
        /// changing both dates runs it twice.
        /// </summary>
        private static void OnIntervalPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as PeriodSpanControlAdapter).OnIntervalChanged();
        }
    }
}
