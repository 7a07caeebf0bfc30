/*
 * Computes the numeric axis of a bullet graph from data bounds: a minimum, a maximum and a step,
 * each of which the caller can override. It also provides helpers that turn values and lengths
 * into fractions of the axis span. Every change funnels into UpdateRange, which resets the actual
 * values to the data bounds, copies any user-set values, then lets CreateAutoRange fill in the
 * rest, so a user value always wins over a computed one. Steps snap to 1, 2, 5 or 10 times a power
 * of ten, and with IsZeroBased the axis is stretched to include 0. Panels consume the result
 * through ScaleRange, ScaleToRange and Flatten.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.BulletGraph
{
    public class AutoRange
    {
        /// <summary>
        /// Mantissas a raw step is snapped up to; the raw step is first normalised into the range 1
        /// to 10, so a match is expected.
        /// </summary>
        private readonly List<double> numericSteps = new List<double> { 1, 2, 5, 10 };

        /// <summary>
        /// NaN is the unset marker for the doubles below. User values stay NaN until set, and
        /// because NaN never compares equal, the equality guards in the setters never block the
        /// first assignment.
        /// </summary>
        private double actualMaxValue = double.NaN;

        private double actualMinValue = double.NaN;

        private double actualStep = double.NaN;

        private double dataMaxValue = double.NaN;

        private double dataMinValue = double.NaN;

        /// <summary>
        /// Stays 1 when the constructor without intervalCount is used, so the step is derived from
        /// the whole span.
        /// </summary>
        private int intervalCount = 1;

        private bool shouldRoundMinValue = true;

        private double userMaxValue = double.NaN;

        private double userMinValue = double.NaN;

        private double userStep = double.NaN;

        private bool isZeroBased = true;

        #region .ctor

        /// <summary>
        /// Data bounds must be finite and intervalCount positive. A minimum above the maximum is
        /// accepted, but UpdateRange then leaves the actual values equal to the data bounds.
        /// </summary>
        public AutoRange(double dataMin, double dataMax, int intervalCount, bool isZeroBased = true)
        {
            if (double.IsNaN(dataMin) || double.IsInfinity(dataMin))
            {
                throw new ArgumentOutOfRangeException("dataMin");
            }

            if (double.IsNaN(dataMax) || double.IsInfinity(dataMax))
            {
                throw new ArgumentOutOfRangeException("dataMax");
            }

            if (intervalCount <= 0)
            {
                throw new ArgumentOutOfRangeException("intervalCount");
            }

            this.isZeroBased = isZeroBased;

            // The data setters also copy into the actual values, so the actual bounds equal the
            // data bounds even when UpdateRange returns early.
            this.DataMaxValue = dataMax;
            this.DataMinValue = dataMin;

            this.IntervalCount = intervalCount;

            UpdateRange();
        }

        public AutoRange(double dataMin, double dataMax, bool isZeroBased = true)
        {
            if (double.IsNaN(dataMin) || double.IsInfinity(dataMin))
            {
                throw new ArgumentOutOfRangeException("dataMin");
            }

            if (double.IsNaN(dataMax) || double.IsInfinity(dataMax))
            {
                throw new ArgumentOutOfRangeException("dataMax");
            }

            this.isZeroBased = isZeroBased;

            this.DataMaxValue = dataMax;
            this.DataMinValue = dataMin;

            UpdateRange();
        }

        #endregion .ctor

        #region Properties

        public double ActualMaxValue
        {
            get
            {
                return this.actualMaxValue;
            }

            private set
            {
                if (this.actualMaxValue == value)
                {
                    return;
                }
                this.actualMaxValue = value;
            }
        }

        public double ActualMinValue
        {
            get
            {
                return this.actualMinValue;
            }

            private set
            {
                if (this.actualMinValue == value)
                {
                    return;
                }
                this.actualMinValue = value;
            }
        }

        public double ActualStep
        {
            get
            {
                return this.actualStep;
            }

            private set
            {
                if (this.actualStep == value)
                {
                    return;
                }
                this.actualStep = value;
            }
        }

        public bool ContainsZero
        {
            get { return this.Contains(0); }
        }

        public double DataMaxValue
        {
            get
            {
                return dataMaxValue;
            }

            private set
            {
                if (this.dataMaxValue == value)
                {
                    return;
                }
                this.dataMaxValue = value;
                this.actualMaxValue = value;
            }
        }

        public double DataMinValue
        {
            get
            {
                return dataMinValue;
            }

            private set
            {
                if (this.dataMinValue == value)
                {
                    return;
                }
                this.dataMinValue = value;
                this.actualMinValue = value;
            }
        }

        public int IntervalCount
        {
            get
            {
                return this.intervalCount;
            }

            private set
            {
                if (this.intervalCount == value)
                {
                    return;
                }
                this.intervalCount = value;
            }
        }

        public bool ShouldRoundMinValue
        {
            get
            {
                return this.shouldRoundMinValue;
            }

            // Changing the rounding flag, a user value or IsZeroBased recomputes the whole range
            // immediately.
            set
            {
                if (this.shouldRoundMinValue == value)
                {
                    return;
                }
                this.shouldRoundMinValue = value;
                this.UpdateRange();
            }
        }

        public double UserMaxValue
        {
            get
            {
                return this.userMaxValue;
            }

            set
            {
                // Only finite values are accepted, so once a user maximum is set it cannot be
                // cleared back to NaN through this setter.
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    throw new ArgumentOutOfRangeException("UserMaxValue");
                }

                if (this.userMaxValue == value)
                {
                    return;
                }
                // A maximum at or below the user minimum is replaced by that minimum plus one
                // step; for example, user minimum 10, step 5 and a requested 8 give 15.
                this.userMaxValue = this.ValidateUserMaxValue(value);
                this.UpdateRange();
            }
        }

        public double UserMinValue
        {
            get
            {
                return this.userMinValue;
            }

            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    throw new ArgumentOutOfRangeException("UserMinValue");
                }

                if (this.userMinValue == value)
                {
                    return;
                }
                // Mirrors the maximum: a minimum at or above the user maximum becomes that maximum
                // minus one step.
                this.userMinValue = this.ValidateUserMinValue(value);
                this.UpdateRange();
            }
        }

        public double UserStep
        {
            get
            {
                return this.userStep;
            }

            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    throw new ArgumentOutOfRangeException("UserStep");
                }

                if (this.userStep == value)
                {
                    return;
                }

                // Negative steps are made positive, and 0 keeps the current ActualStep.
                this.userStep = this.ValidateUserStep(value);
                this.UpdateRange();
            }
        }

        public bool IsZeroBased
        {
            get
            {
                return this.isZeroBased;
            }

            set
            {
                if (this.isZeroBased != value)
                {
                    this.isZeroBased = value;
                    this.UpdateRange();
                }
            }
        }

        internal double Delta
        {
            get
            {
                // Span of the current actual values. The computations read it midway through an
                // update, so its value depends on which actual values have already been replaced.
                return Math.Abs(this.ActualMaxValue - this.ActualMinValue);
            }
        }

        private bool IsStateValid
        {
            get
            {
                return this.ValidateState();
            }
        }

        #endregion Properties

        #region Operators

        /// <summary>
        /// Two ranges are equal when their actual minimum, maximum and step match; data and user
        /// values are not compared. A null range equals only null, which is what the
        /// default(AutoRange) checks elsewhere rely on.
        /// </summary>
        public static bool operator ==(AutoRange range1, AutoRange range2)
        {
            if (object.ReferenceEquals(range1, range2))
            {
                return true;
            }

            if ((object)range1 == null || (object)range2 == null)
            {
                return false;
            }

            return range1.ActualMinValue == range2.ActualMinValue &&
                   range1.ActualMaxValue == range2.ActualMaxValue &&
                   range1.ActualStep == range2.ActualStep;
        }

        public static bool operator !=(AutoRange range1, AutoRange range2)
        {
            return !(range1 == range2);
        }

        #endregion

        #region Public and overriden methods

        public bool Contains(double value)
        {
            return value >= this.ActualMinValue && value <= this.ActualMaxValue;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is AutoRange))
            {
                return false;
            }

            AutoRange range = (AutoRange)obj;
            return this == range;
        }

        /// <summary>
        /// All three branches shift by minus ActualMinValue so the minimum maps to 0; with a
        /// minimum of -20, the point 30 becomes 50.
        /// </summary>
        public double Flatten(double point)
        {
            if (this.ActualMinValue < 0)
            {
                return point + Math.Abs(this.ActualMinValue);
            }
            else if (this.ActualMinValue > 0)
            {
                return point - this.ActualMinValue;
            }
            return point;
        }

        public override int GetHashCode()
        {
            return this.ActualMinValue.GetHashCode() ^ this.ActualMaxValue.GetHashCode() ^ this.ActualStep.GetHashCode();
        }

        /// <summary>
        /// Converts a length, not a position, into a fraction of Delta: 25 on a 0 to 200 axis gives
        /// 0.125.
        /// </summary>
        public double ScaleRange(double range)
        {
            return range / this.Delta;
        }

        /// <summary>
        /// Converts a position into a fraction of the axis: on -20 to 80, the point 30 gives 0.5.
        /// </summary>
        public double ScaleToRange(double point)
        {
            return (point - this.ActualMinValue) / this.Delta;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns the first entry not smaller than initialStep, or 1 when none is, which includes
        /// a NaN initialStep.
        /// </summary>
        protected static double FindStepInList(double initialStep, List<double> numericSteps)
        {
            double result = 1;

            double tempValue;
            foreach (double numericStep in numericSteps)
            {
                tempValue = numericStep;
                if (initialStep <= tempValue)
                {
                    result = tempValue;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads ActualMinValue and ActualStep, so it must run after both are final. It walks up
        /// from the minimum in whole steps until reaching DataMaxValue, adding one step if none was
        /// taken; minimum 0, step 50 and data maximum 130 give 150.
        /// </summary>
        protected virtual double CalculateMaxValue()
        {
            if (this.IsZeroBased && this.DataMaxValue < 0)
            {
                return 0;
            }

            double result = this.ActualMinValue;
            while (result < this.DataMaxValue)
            {
                result += this.ActualStep;
            }

            if (result == this.ActualMinValue)
            {
                result = this.ActualMinValue + this.ActualStep;
            }

            return result;
        }

        protected virtual double CalculateMinValue()
        {
            // With IsZeroBased, all-positive data puts the minimum at 0; the maximum side does the
            // same for all-negative data.
            if (this.IsZeroBased && this.DataMinValue > 0)
            {
                return 0;
            }

            if (this.ShouldRoundMinValue == false)
            {
                return this.DataMinValue;
            }

            return this.RoundMinValue(this.DataMinValue, this.Delta);
        }

        /// <summary>
        /// Snaps a raw step up to 1, 2, 5 or 10 times its power of ten: 23 normalises to 2.3, snaps
        /// to 5 and becomes 50. A raw step of 0 gives a power of minus infinity and a NaN mantissa;
        /// the mantissa snaps to 1, which scales back to 0, so the fallback 1 is returned.
        /// </summary>
        protected double CalculateStep(double initialStep)
        {
            double pow = Math.Floor(Math.Log10(initialStep));

            initialStep *= Math.Pow(10, -pow);
            double step = FindStepInList(initialStep, this.numericSteps);
            step *= Math.Pow(10, pow);
            return step != 0 ? step : 1;
        }

        protected virtual double CalculateStep()
        {
            // Example: Delta 100 with 4 intervals gives a raw step of 25, which becomes 50.
            double initialStep = this.Delta / this.IntervalCount;
            return CalculateStep(initialStep);
        }

        /// <summary>
        /// Builds a rounded seed from the leading digits of minValue at the precision of range,
        /// then slides it by whole steps onto the largest grid value not above minValue. For
        /// minValue -37 and range 137 the seed is -10, which rounds to 0; with step 50 the loops
        /// end at -50.
        /// </summary>
        protected double RoundMinValue(double minValue, double range)
        {
            if (minValue == 0)
            {
                return minValue;
            }

            int sign = minValue < 0 ? -1 : 1;
            double minValueNumberOfDigits = Math.Log10(Math.Abs(minValue));
            double minValueNumberOfDigitsBeforeTheFloatingPoint = Math.Floor(minValueNumberOfDigits);
                    
            double rangeWholeNumberOfDigits = range != 0 ? Math.Floor(Math.Log10(range)) : 0;

            int precission = Convert.ToInt32(minValueNumberOfDigitsBeforeTheFloatingPoint - rangeWholeNumberOfDigits) + 1;
            double result = sign * Math.Pow(10, MathExtensions.Truncate(minValueNumberOfDigits, precission));
            result = MathExtensions.Round(result, rangeWholeNumberOfDigits + 1);

            // The two loops first move above minValue and then back down, so the result is at most
            // minValue and within one step of it.
            while (result <= minValue)
            {
                result += this.ActualStep;
            }

            while (result > minValue)
            {
                result -= this.ActualStep;
            }

            return result;
        }

        #endregion .Methods

        #region .Private methods

        /// <summary>
        /// Step, minimum and maximum are computed in that order because each later one reads the
        /// earlier ones. Example: data -37 to 100 with 5 intervals give step 50, minimum -50 and
        /// maximum 100.
        /// </summary>
        private void CreateAutoRange()
        {
            // Captured before anything changes, to detect data whose minimum equals its maximum.
            double delta = this.Delta;
            
            if (double.IsNaN(this.UserStep))
            {
                this.ActualStep = this.CalculateStep();
            }

            if (double.IsNaN(this.UserMinValue))
            {
                this.ActualMinValue = this.CalculateMinValue();
            }

            if (double.IsNaN(this.UserMaxValue))
            {
                this.ActualMaxValue = this.CalculateMaxValue();
            }

            // A zero span yields step 1 on the first pass, so once minimum and maximum differ the
            // pass is repeated to derive a step from the new span. For zero-based data 5 to 5, the
            // first pass gives 0 to 5 with step 1, and the second pass gives step 5.
            if (delta == 0)
            {
                if (double.IsNaN(this.UserStep))
                {
                    this.ActualStep = this.CalculateStep();
                }

                if (double.IsNaN(this.UserMinValue))
                {
                    this.ActualMinValue = this.CalculateMinValue();
                }

                if (double.IsNaN(this.UserMaxValue))
                {
                    this.ActualMaxValue = this.CalculateMaxValue();
                }
            }
        }

        /// <summary>
        /// Copies each user value that is set; CreateAutoRange then skips those same values, so
        /// only the unset ones are computed.
        /// </summary>
        private void CreateManualRange()
        {
            if (!double.IsNaN(this.UserStep))
            {
                this.ActualStep = this.UserStep;
            }

            if (!double.IsNaN(this.UserMinValue))
            {
                this.ActualMinValue = this.UserMinValue;
            }

            if (!double.IsNaN(this.UserMaxValue))
            {
                this.ActualMaxValue = this.UserMaxValue;
            }
        }

        /// <summary>
        /// Only a data maximum below the data minimum is invalid; equal bounds are handled by
        /// CreateAutoRange.
        /// </summary>
        private bool ValidateState()
        {
            if (this.DataMaxValue < this.DataMinValue)
            {
                return false;
            }

            return true;
        }

        private double ValidateUserMaxValue(double value)
        {
            if (value <= this.UserMinValue)
            {
                return this.UserMinValue + this.ActualStep;
            }

            return value;
        }

        private double ValidateUserMinValue(double value)
        {
            if (value >= this.UserMaxValue)
            {
                return this.UserMaxValue - this.ActualStep;
            }
            return value;
        }

        private double ValidateUserStep(double value)
        {
            if (value < 0)
            {
                return Math.Abs(value);
            }
            else if (value == 0)
            {
                return this.ActualStep;
            }

            return value;
        }

        /// <summary>
        /// Does nothing while the data bounds are inverted. ActualStep is not reset here, so the
        /// user-value validators see the step from the previous update.
        /// </summary>
        protected virtual void UpdateRange()
        {
            if (!this.IsStateValid)
            {
                return;
            }

            this.ActualMinValue = this.DataMinValue;
            this.ActualMaxValue = this.DataMaxValue;

            this.CreateManualRange();
            this.CreateAutoRange();
        }

        #endregion .Private methods
    }
}
