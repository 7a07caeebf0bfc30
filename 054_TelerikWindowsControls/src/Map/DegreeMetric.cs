using System;
using System.Globalization;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents an angle split into degrees, minutes and seconds.
    /// </summary>
    public struct DegreeMetric
    {
        private int degrees;
        private int minutes;
        private double seconds;
        private int sign;

        /// <summary>
        /// Initializes a new instance of the <see cref="DegreeMetric"/> struct.
        /// </summary>
        /// <param name="number">
        /// The angle in decimal degrees.
        /// </param>
        public DegreeMetric(double number)
        {
            if (!double.IsNaN(number) && !double.IsInfinity(number))
            {
                // The sign is stored apart from the parts, so every part is non-negative. Example:
                // -12.5 gives sign -1, degrees 12, minutes 30, seconds 0.
                this.sign = Math.Sign(number);
                number = this.sign * number;

                // Floor of the absolute value takes the whole degrees. Example: 12.345 gives 12.
                this.degrees = (int)Math.Floor(number);

                // The fraction of a degree becomes minutes. Example: 0.345 * 60 = 20.7, so minutes
                // is 20.
                double nextValue = (number - this.degrees) * 60;
                this.minutes = (int)Math.Floor(nextValue);

                // The leftover fraction of a minute becomes seconds. Example: 0.7 * 60 = 42.
                // Floating-point error can make this value slightly off, for example 41.999...
                this.seconds = (nextValue - this.minutes) * 60;
            }
            else
            {
                // NaN and infinity give an all-zero value with sign 0, the same as input 0.
                this.degrees = 0;
                this.minutes = 0;
                this.seconds = 0;
                this.sign = 0;
            }
        }

        /// <summary>
        /// Gets or sets the degrees.
        /// </summary>
        /// <value>The degrees.</value>
        public int Degrees
        {
            get
            {
                return this.degrees;
            }
            set
            {
                this.degrees = value;
            }
        }

        /// <summary>
        /// Gets or sets the minutes.
        /// </summary>
        /// <value>The minutes.</value>
        public int Minutes
        {
            get
            {
                return this.minutes;
            }
            set
            {
                this.minutes = value;
            }
        }

        /// <summary>
        /// Gets or sets the seconds.
        /// </summary>
        /// <value>The seconds.</value>
        public double Seconds
        {
            get
            {
                return this.seconds;
            }
            set
            {
                this.seconds = value;
            }
        }

        /// <summary>
        /// Gets or sets the sign.
        /// </summary>
        /// <value>The sign.</value>
        public int Sign
        {
            get
            {
                return this.sign;
            }
            set
            {
                this.sign = value;
            }
        }

        /// <summary>
        /// Indicates whether two instances of DegreeMetric are equal.
        /// </summary>
        /// <param name="metric1">
        /// The first instance of <see cref="DegreeMetric"/> to compare.
        /// </param>
        /// <param name="metric2">
        /// The second instance of <see cref="DegreeMetric"/> to compare.
        /// </param>
        /// <returns>
        /// true if the two instances of <see cref="DegreeMetric"/> are equal; 
        /// otherwise, false.
        /// </returns>
        public static bool Equals(DegreeMetric metric1, DegreeMetric metric2)
        {
            // Seconds are compared exactly as doubles, so two angles that differ only by rounding
            // are not equal.
            return (metric1.Degrees == metric2.Degrees)
                   && (metric1.Minutes == metric2.Minutes) && (metric1.Seconds == metric2.Seconds) && (metric1.Sign == metric2.Sign);
        }

        /// <summary>
        /// Equals operator.
        /// </summary>
        /// <param name="metric1">Metric.</param>
        /// <param name="metric2">Metric.</param>
        /// <returns>The <see cref="bool"/> value.</returns>
        public static bool operator ==(DegreeMetric metric1, DegreeMetric metric2)
        {
            // The value is boxed and sent through Equals(object), which ends in the static
            // field-by-field comparison.
            return metric1.Equals(metric2);
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="metric1">Metric.</param>
        /// <param name="metric2">Metric.</param>
        /// <returns>The <see cref="bool"/> value.</returns>
        public static bool operator !=(DegreeMetric metric1, DegreeMetric metric2)
        {
            return !metric1.Equals(metric2);
        }

        /// <summary>
        /// Returns a hash code for the current instance.
        /// </summary>
        /// <returns>
        /// A hash code for the current instance.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the current instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">
        /// An object to compare to the current instance.
        /// </param>
        /// <returns>
        /// true if the current instance is equal to a specified object; 
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A null or a boxed value of another type is never equal.
            if (obj == null || !(obj is DegreeMetric))
            {
                return false;
            }

            return Equals(this, (DegreeMetric)obj);
        }

        /// <summary>
        /// Gets a string representation of the current instance.
        /// </summary>
        /// <returns>
        /// A string representation of the current instance.
        /// </returns>
        public override string ToString()
        {
            return this.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Gets a <see cref="String"/> representation of the current instance.
        /// </summary>
        /// <param name="provider">
        /// Provides culture-specific formatting of the numbers.
        /// </param>
        /// <returns>
        /// A string representation of the current instance.
        /// </returns>
        public string ToString(IFormatProvider provider)
        {
            provider.GetFormat(typeof(NumberFormatInfo));

            // Sign is not written, so a negative angle prints the same as its absolute value.
            // Degrees and minutes get at least two digits, and seconds get two digits before and
            // two after the separator.
            return this.Degrees.ToString("D2", provider) + "° "
                   + this.Minutes.ToString("D2", provider) + "' " + this.Seconds.ToString("00.00", provider) + "\"";
        }
    }
}
