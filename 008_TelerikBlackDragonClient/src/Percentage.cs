/*
 * Value type for a percentage kept between 0 and 100, with a 0.01 tolerance at each end that is
 * clamped away. It converts implicitly to and from double, so arithmetic happens in double and
 * each result is range-checked on the way back.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Represents a percentage..
    /// </summary>
    public struct Percentage
        : IComparable<Percentage>, IEquatable<Percentage>
    {
        #region Fields

        /// <summary>
        /// Built with an initializer rather than the constructor, so static setup does not run the
        /// range check against these same fields.
        /// </summary>
        public static readonly Percentage MinValue = new Percentage { Value = 0 };
        public static readonly Percentage MaxValue = new Percentage { Value = 100 };

        private const string RangeError = "The value {0} falls outside the range of {1} and {2}.";
        private const double Epsilon = 0.01d;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the value of the percentage.
        /// </summary>
        public double Value { get; private set; }

        #endregion Properties

        #region Constructors

        public Percentage(double value)
            : this()
        {
            // For example, 100.005 passes and is clamped to 100, while 100.02 throws with the
            // message "The value 100.02 falls outside the range of 0% and 100%.".
            if(value + Epsilon < MinValue || value - Epsilon > MaxValue)
            {
                string message = string.Format(RangeError, value, MinValue, MaxValue);
                throw new ArgumentOutOfRangeException("value", message);
            }

            Value = Math.Max(Math.Min(value, MaxValue), MinValue);
        }

        #endregion Constructors

        #region Methods

        public override string ToString()
        {
            return string.Format("{0}%", Value);
        }

        public int CompareTo(Percentage other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public bool Equals(Percentage other)
        {
            // Equality is exact on the stored double, so the constructor's tolerance does not
            // apply here.
            return this.Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            return obj is Percentage && Equals((Percentage)obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// This implicit conversion runs the range check, so it can throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static implicit operator Percentage(double value)
        {
            return new Percentage(value);
        }

        public static implicit operator double(Percentage percentage)
        {
            return percentage.Value;
        }

        #endregion Methods
    }
}
