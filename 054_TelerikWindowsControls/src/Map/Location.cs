namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    /// A geographic point: latitude and longitude in degrees (or in the reference units of the
    /// map's spatial reference). <see cref="Empty"/> stands for "no location".
    /// </summary>
    [TypeConverter(typeof(LocationConverter))]
    public partial struct Location
    {
        /// <summary>
        /// The location that stands for "no location".
        /// </summary>
        public static readonly Location Empty = new Location();

        private double latitude;
        private double longitude;
        private bool hasValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> struct.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        public Location(double latitude, double longitude)
            : this()
        {
            this.latitude = latitude;
            this.longitude = longitude;
            this.hasValue = true;
        }

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        public double Latitude
        {
            get { return this.latitude; }
            set { this.latitude = value; this.hasValue = true; }
        }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        public double Longitude
        {
            get { return this.longitude; }
            set { this.longitude = value; this.hasValue = true; }
        }

        /// <summary>
        /// Gets or sets a description of the place (a route waypoint's name).
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets how a geocoding service computed the location.
        /// </summary>
        public string CalculationMethod { get; set; }

        /// <summary>
        /// Gets a value indicating whether this is <see cref="Empty"/>.
        /// </summary>
        public bool IsEmpty
        {
            get { return !this.hasValue; }
        }

        /// <summary>Gets the point (longitude, latitude) of a location.</summary>
        public static explicit operator Point(Location location)
        {
            return new Point(location.Longitude, location.Latitude);
        }

        public static bool operator ==(Location location1, Location location2)
        {
            return location1.Equals(location2);
        }

        public static bool operator !=(Location location1, Location location2)
        {
            return !location1.Equals(location2);
        }

        /// <summary>
        /// Reads "latitude,longitude" (invariant culture).
        /// </summary>
        /// <param name="source">The text.</param>
        /// <returns>The location.</returns>
        public static Location Parse(string source)
        {
            string[] parts = source.Split(',');
            if (parts.Length != 2)
            {
                throw new FormatException("A location is written as \"latitude,longitude\".");
            }

            return new Location(
                double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Location))
            {
                return false;
            }

            Location other = (Location)obj;
            if (this.IsEmpty || other.IsEmpty)
            {
                return this.IsEmpty == other.IsEmpty;
            }

            return this.latitude == other.latitude && this.longitude == other.longitude;
        }

        public override int GetHashCode()
        {
            return this.IsEmpty ? 0 : this.latitude.GetHashCode() ^ this.longitude.GetHashCode();
        }

        /// <summary>
        /// Writes "latitude,longitude" (invariant culture), the form <see cref="Parse"/> reads.
        /// </summary>
        public override string ToString()
        {
            return this.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes "latitude,longitude" with the given number format.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return string.Format(provider, "{0},{1}", this.latitude, this.longitude);
        }

        /// <summary>
        /// Writes "longitude,latitude", the order of KML coordinates.
        /// </summary>
        public string ToKmlString(IFormatProvider provider)
        {
            return string.Format(provider, "{0},{1}", this.longitude, this.latitude);
        }
    }
}
