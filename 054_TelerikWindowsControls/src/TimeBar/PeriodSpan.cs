/*
 * Represents a time period with a fixed start and length, an end computed as start plus length,
 * and a settable label. Periods order among themselves by start date alone. A DateTime compares by
 * whether it falls before, inside or after the period, so periods can be sorted or searched by
 * date.
 */
using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.TimeBar {
    public class PeriodSpan : ViewModelBase, IComparable, IComparable<DateTime>, IComparable<PeriodSpan>, IPeriodSpan {

        #region Constants and Fields

        /// <summary>
        /// Start and interval are set only in the constructor, so EndDate and Ticks stay consistent
        /// for the life of the instance.
        /// </summary>
        private TimeSpan interval;
        private DateTime startDate;

        #endregion

        #region Constructors and Destructors

        public PeriodSpan(DateTime start, TimeSpan span) {
            this.startDate = start;
            this.interval = span;
        }

        #endregion

        #region Public Properties

        [Description("Gets the end of the time period.")]
        public DateTime EndDate {
            get {
                // The end is exclusive for CompareTo(DateTime): for a period starting 10:00 with a
                // one-hour interval, 11:00 itself counts as after the period.
                return this.StartDate + this.Interval;
            }
        }

        [Description("Gets the span of the time period.")]
        public TimeSpan Interval {
            get {
                return this.interval;
            }
        }

        string label;
        [Description("Gets or sets the label that represents the time period.")]
        public string Label {
            get {
                return this.label;
            }
            set {
                // Assigning the same string again returns before OnPropertyChanged, so a
                // notification is raised only on a real change.
                if (this.label == value) {
                    return;
                }

                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        [Description("Gets the start of the time period.")]
        public DateTime StartDate {
            get {
                return this.startDate;
            }
        }

        [Description("Gets the span of the time period in Ticks.")]
        public long Ticks {
            get {
                return this.Interval.Ticks;
            }
        }

        #endregion

        #region Methods

        public static bool operator ==(PeriodSpan periodSpan1, PeriodSpan periodSpan2) {
            // A null left operand equals only a null right operand; otherwise the result comes
            // from Equals, which defers to the base class.
            if (object.Equals(periodSpan1, null)) {
                return object.Equals(periodSpan2, null);
            }

            return periodSpan1.Equals(periodSpan2);
        }

        public static bool operator !=(PeriodSpan periodSpan1, PeriodSpan periodSpan2) {
            return !(periodSpan1 == periodSpan2);
        }

        /// <summary>
        /// Both ordering operators call CompareTo(PeriodSpan) on the left operand, so they compare
        /// start dates only and the left operand must not be null.
        /// </summary>
        public static bool operator <(PeriodSpan periodSpan1, PeriodSpan periodSpan2) {
            int result = periodSpan1.CompareTo(periodSpan2);
            return result < 0;
        }

        public static bool operator >(PeriodSpan periodSpan1, PeriodSpan periodSpan2) {
            int result = periodSpan1.CompareTo(periodSpan2);
            return result > 0;
        }

        public override bool Equals(object obj) {
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public int CompareTo(object obj) {
            if (obj is DateTime) {
                return this.CompareTo((DateTime)obj);
            }

            if (obj is PeriodSpan) {
                return this.CompareTo((PeriodSpan)obj);
            }

            // Only DateTime and PeriodSpan are accepted; any other type throws ArgumentException
            // naming that type.
            throw new ArgumentException(string.Format("PeriodSpan instance cannot be compared to an object of type {0}.", obj.GetType().FullName), "obj");
        }

        public int CompareTo(DateTime other) {
            // Returns 0 inside [StartDate, EndDate), 1 before the start, and -1 at or after the
            // end; e.g. for 10:00 plus one hour, 10:30 gives 0, 9:00 gives 1, 11:00 gives -1.
            if (other >= this.StartDate && other < this.EndDate) {
                return 0;
            }

            if (other < this.StartDate) {
                return 1;
            }

            return -1;
        }

        public int CompareTo(PeriodSpan other) {
            // Two periods with the same start compare as 0 even when their intervals differ.
            return this.StartDate.CompareTo(other.StartDate);
        }

        #endregion
    }
}
