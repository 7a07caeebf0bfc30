using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Specifies a number of pixels, a ratio of filling or automatic sizing of a GaugeItem.
    /// </summary>
    [TypeConverter(typeof(GaugeMeasureConverter))]
    public struct GaugeMeasure
    {
        /// <summary>
        /// Auto carries a NaN value, so equality has to treat two NaN values as equal.
        /// </summary>
        private static readonly GaugeMeasure auto = CreateAuto();
        private GridUnitType unitType;
        private double unit;

        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeMeasure" /> class that represents a pixel length.
        /// </summary>
        /// <param name="pixels">The value of the pixel length.</param>
        public GaugeMeasure(double pixels)
        {
            this.unitType = GridUnitType.Pixel;
            this.unit = pixels;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeMeasure" /> class that represents a specified type of measure.
        /// </summary>
        /// <param name="value">The value of the GaugeMeasure.</param>
        /// <param name="type">The type of the GaugeMeasure.</param>
        public GaugeMeasure(double value, GridUnitType type)
        {
            this.unit = value;
            this.unitType = type;
        }

        /// <summary>
        /// Gets a GaugeMeasure of type <see cref="GridUnitType.Auto"/>.
        /// </summary>
        /// <value><see cref="GridUnitType.Auto"/>.</value>
        public static GaugeMeasure Auto
        {
            get
            {
                return GaugeMeasure.auto;
            }
        }

        /// <summary>
        /// Gets the <see cref="GridUnitType"/>.
        /// </summary>
        /// <value><see cref="GridUnitType"/>.</value>
        public GridUnitType GridUnitType
        {
            get
            {
                return this.unitType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the type of the GaugeMeasure is <see cref="GridUnitType.Pixel"/>.
        /// </summary>
        /// <value><c>true</c> if type is <see cref="GridUnitType.Pixel"/>; otherwise, <c>false</c>.</value>
        public bool IsAbsolute
        {
            get
            {
                return this.unitType == GridUnitType.Pixel;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the type of the GaugeMeasure is <see cref="GridUnitType.Auto"/>.
        /// </summary>
        /// <value><c>true</c> if type is <see cref="GridUnitType.Auto"/>; otherwise, <c>false</c>.</value>
        public bool IsAuto
        {
            get
            {
                return this.unitType == GridUnitType.Auto;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the type of the GaugeMeasure is <see cref="GridUnitType.Star"/>.
        /// </summary>
        /// <value><c>true</c> if type is <see cref="GridUnitType.Star"/>; otherwise, <c>false</c>.</value>
        public bool IsStar
        {
            get
            {
                return this.unitType == GridUnitType.Star;
            }
        }

        /// <summary>
        /// Gets the value of the GaugeMeasure.
        /// </summary>
        /// <value>Returns the value of the GaugeMeasure.</value>
        public double Value
        {
            get
            {
                return this.unit;
            }
        }

        /// <summary>
        /// Compares two GaugeMeasure instances for exact equality.
        /// </summary>
        /// <param name="measure1">The first gauge measure.</param>
        /// <param name="measure2">The second gauge measure.</param>
        /// <returns>True if the instances are equal; otherwise, false.</returns>
        public static bool Equals(GaugeMeasure measure1, GaugeMeasure measure2)
        {
            // NaN never equals itself, so this explicit check is what makes two Auto measures
            // equal.
            return (measure1.GridUnitType == measure2.GridUnitType)
                && (measure1.Value == measure2.Value || (double.IsNaN(measure1.Value) && double.IsNaN(measure2.Value)));
        }

        /// <summary>
        /// Compares two GaugeMeasure instances for exact equality.
        /// </summary>
        /// <param name="measure1">The first gauge measure.</param>
        /// <param name="measure2">The second gauge measure.</param>
        /// <returns>True if the instances are equal; otherwise, false.</returns>
        public static bool operator ==(GaugeMeasure measure1, GaugeMeasure measure2)
        {
            return GaugeMeasure.Equals(measure1, measure2);
        }

        /// <summary>
        /// Compares two GaugeMeasure instances for exact inequality.
        /// </summary>
        /// <param name="measure1">The first gauge measure.</param>
        /// <param name="measure2">The second gauge measure.</param>
        /// <returns>True if the instances are not equal; otherwise, false.</returns>
        public static bool operator !=(GaugeMeasure measure1, GaugeMeasure measure2)
        {
            return !GaugeMeasure.Equals(measure1, measure2);
        }

        /// <summary>
        /// Returns a GaugeMeasure instance from the specified <see cref="System.String"/> value.
        /// </summary>
        /// <param name="source">A <see cref="System.String"/> value that represents a GaugeMeasure.</param>
        /// <returns>A GaugeMeasure representing the system string value.</returns>
        public static GaugeMeasure Parse(string source)
        {
            // This check is outside the try, so null or empty input surfaces as
            // ArgumentNullException, not FormatException.
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source");
            }

            try
            {
                // The comparison is case-sensitive, so only "Auto" is accepted; "auto" goes on to
                // the number parse and fails.
                if (source == GridUnitType.Auto.ToString())
                {
                    return GaugeMeasure.Auto;
                }
                else
                {
                    string str;
                    double unit;
                    if (source.EndsWith("*"))
                    {
                        // A trailing star marks a Star measure; for example, "2*" gives Star 2. A
                        // bare "*" leaves an empty number and fails.
                        str = source.Substring(0, source.Length - 1);
                        unit = double.Parse(str, CultureInfo.InvariantCulture);
                        return new GaugeMeasure(unit, GridUnitType.Star);
                    }
                    else
                    {
                        // The invariant culture means "1.5" always parses as one and a half,
                        // whatever the user's culture.
                        unit = double.Parse(source, CultureInfo.InvariantCulture);
                        return new GaugeMeasure(unit, GridUnitType.Pixel);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every parse failure is rethrown as a FormatException, with the original
                // exception kept as the inner exception.
                throw new FormatException("Input string was not in a correct format.", ex);
            }
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">Another object to compare to.</param>
        /// <returns>
        /// true if <paramref name="obj"/> and this instance are the same type and represent the same value; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A boxed value of any other type, or null, is never equal.
            if (obj == null || !(obj is GaugeMeasure))
            {
                return false;
            }

            return GaugeMeasure.Equals(this, (GaugeMeasure)obj);
        }

        private static GaugeMeasure CreateAuto()
        {
            GaugeMeasure measure = new GaugeMeasure();
            measure.unitType = GridUnitType.Auto;
            measure.unit = double.NaN;

            return measure;
        }
    }
}
