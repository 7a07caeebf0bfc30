using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents minimum and maximum zoom levels.
    /// </summary>
    [TypeConverter(typeof(ZoomRangeConverter))]
    public struct ZoomRange
    {
        /// <summary>
        /// The fields are never validated. If Min is greater than Max, InRange returns false for
        /// every value.
        /// </summary>
        private double minimum;
        private double maximum;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomRange"/> class.
        /// </summary>
        /// <param name="min">The min zoom level.</param>
        /// <param name="max">The max zoom level.</param>
        public ZoomRange(double min, double max)
        {
            this.minimum = min;
            this.maximum = max;
        }

        /// <summary>
        /// Gets an empty zoom range.
        /// </summary>
        /// <value>The empty zoom range.</value>
        public static ZoomRange Empty
        {
            // Empty has negative infinity for both bounds. It is not default(ZoomRange), which is
            // (0, 0).
            get { return empty; }
        }

        /// <summary>
        /// Gets a value indicating whether this ZoomRange is the Empty zoom range.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            get
            {
                // Only a range with both bounds at negative infinity counts as empty, so (0, 0)
                // from the parameterless constructor is not empty.
                return double.IsNegativeInfinity(this.minimum) && double.IsNegativeInfinity(this.maximum);
            }
        }

        /// <summary>
        /// Gets or sets the maximum zoom level.
        /// </summary>
        /// <value>The maximum zoom level.</value>
        public double Max
        {
            get { return this.maximum; }
            set { this.maximum = value; }
        }

        /// <summary>
        /// Gets or sets the minimum zoom level.
        /// </summary>
        /// <value>The minimum zoom level.</value>
        public double Min
        {
            get { return this.minimum; }
            set { this.minimum = value; }
        }

        /// <summary>
        /// Compares two ZoomRange objects. The result specifies whether the values 
        /// are equal.
        /// </summary>
        /// <param name="zoomRange1">The first ZoomRange object.</param>
        /// <param name="zoomRange2">The second ZoomRange object.</param>
        /// <returns>True if ZoomRanges are equal; otherwise, false.</returns>
        public static bool Equals(ZoomRange zoomRange1, ZoomRange zoomRange2)
        {
            // Compares with ==, so a NaN bound never equals anything, not even the same value.
            return zoomRange1.Min == zoomRange2.Min && zoomRange1.Max == zoomRange2.Max;
        }

        /// <summary>
        /// Compares two ZoomRange objects. The result specifies whether the values 
        /// are equal.
        /// </summary>
        /// <param name="zoomRange1">The first ZoomRange object.</param>
        /// <param name="zoomRange2">The second ZoomRange object.</param>
        /// <returns>True if ZoomRanges are equal; otherwise, false.</returns>
        public static bool operator ==(ZoomRange zoomRange1, ZoomRange zoomRange2)
        {
            return zoomRange1.Equals(zoomRange2);
        }

        /// <summary>
        /// Compares two ZoomRange objects. The result specifies whether the values 
        /// are unequal.
        /// </summary>
        /// <param name="zoomRange1">The first ZoomRange object.</param>
        /// <param name="zoomRange2">The second ZoomRange object.</param>
        /// <returns>True if ZoomRanges are unequal; otherwise, false.</returns>
        public static bool operator !=(ZoomRange zoomRange1, ZoomRange zoomRange2)
        {
            return !(zoomRange1.Equals(zoomRange2));
        }

        /// <summary>
        /// Parses the zoom range from a string in "Min, Max"format.
        /// </summary>
        /// <param name="source">The string to convert.</param>
        /// <returns>A ZoomRange object that is the result of the conversion.</returns>
        /// <exception cref="System.ArgumentNullException">The source should not be null or empty.</exception>
        /// <exception cref="System.FormatException">The source is not correctly formatted string.</exception>
        public static ZoomRange Parse(string source)
        {
            // Both null and "" throw ArgumentNullException, not FormatException.
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source");
            }

            try
            {
                // Exactly one comma is required, so "5" and "1,2,3" both fail. Each half is parsed
                // with the invariant culture, which means "1.5, 20" works and spaces around the
                // numbers are accepted.
                string[] splittedValues = source.Split(',');
                if (splittedValues.Length != 2)
                {
                    throw new FormatException("Input string was not in a correct format.");
                }

                double[] values = new double[2];

                for (int i = 0; i < 2; i++)
                {
                    values[i] = double.Parse(splittedValues[i], CultureInfo.InvariantCulture);
                }

                return new ZoomRange(values[0], values[1]);
            }
            catch (Exception ex)
            {
                // Every failure here, including the FormatException thrown above, is rethrown as a
                // FormatException with the cause as its inner exception.
                throw new FormatException("Input string was not in a correct format.", ex);
            }
        }
        
        /// <summary>
        /// Compares the current instance with another ZoomRange and return value indicating whether they are equal.
        /// </summary>
        /// <param name="obj">The other ZoomRange.</param>
        /// <returns>True if the zoom ranges are the same, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ZoomRange))
            {
                return false;
            }
            return ZoomRange.Equals(this, (ZoomRange)obj);
        }

        /// <summary>
        /// Gets the hash code for instance.
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified value is in range of a zoom range.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// <c>True</c> if the specified value is in range of a zoom range; otherwise, <c>false</c>.
        /// </returns>
        public bool InRange(double value)
        {
            bool isInRange = false;

            // Both ends are inclusive. For (1, 18), the values 1 and 18 are in range and 18.5 is
            // not. NaN is never in range, and Empty contains only negative infinity.
            if (value >= this.Min && value <= this.Max)
            {
                isInRange = true;
            }

            return isInRange;
        }

        /// <summary>
        /// Creates a string representation of this object based on the current culture.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            return this.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Creates a string representation of this object based on the IFormatProvider
        /// passed in.
        /// </summary>
        /// <param name="provider">The IFormatProvider to use for formatting.</param>
        /// <returns>A string representation of this object.</returns>
        public string ToString(IFormatProvider provider)
        {
            // Use ';' as the separator when the decimal separator is ','.
            string separator = ",";
            // provider must not be null, because GetFormat is called on it directly.
            var numberFormatInfo = provider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
            if (numberFormatInfo != null
                && numberFormatInfo.NumberDecimalSeparator == ",")
            {
                // Under a culture whose decimal separator is a comma, (1.5, 20) prints as
                // "1,5;20". Parse reads only the comma-separated invariant form, such as the
                // output of ToString(CultureInfo.InvariantCulture).
                separator = ";";
            }

            return this.minimum.ToString(provider) + separator + Max.ToString(provider);
        }

        /// <summary>
        /// Creates an empty zoom range.
        /// </summary>
        /// <returns>The empty ZoomRange.</returns>
        private static ZoomRange CreateEmpty()
        {
            // new ZoomRange() gives (0, 0), so both fields are set to negative infinity here to
            // make IsEmpty true.
            ZoomRange zrange = new ZoomRange();
            zrange.minimum = double.NegativeInfinity;
            zrange.maximum = double.NegativeInfinity;
            return zrange;
        }

        /// <summary>
        /// The empty zoom range.
        /// </summary>
        private static ZoomRange empty = CreateEmpty();
    }
}
