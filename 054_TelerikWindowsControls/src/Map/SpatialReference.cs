namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;

    /// <summary>
    /// Base of the map projections: the datum parameters and, by default, spherical Mercator
    /// into the logical square (north up, <see cref="OffsetX"/>/<see cref="OffsetY"/> at
    /// longitude 0 and the equator).
    /// </summary>
    public abstract class SpatialReference : ISpatialReference
    {
        /// <summary>Half of pi.</summary>
        protected const double HalfPI = Math.PI / 2;

        /// <summary>Kilometres per degree of latitude (a nautical mile is 1.852 km per arc minute).</summary>
        private const double KilometersPerDegree = 1.852 * 60;

        public string GeoGcs { get; set; }

        public string Datum { get; set; }

        public double SpheroidRadius { get; set; }

        public double SpheroidFlattening { get; set; }

        public double Primem { get; set; }

        public double AngularUnitOfMeasurement { get; set; }

        public double FalseEasting { get; set; }

        public double FalseNorthing { get; set; }

        public double CentralMeridian { get; set; }

        public double LatitudeOfOrigin { get; set; }

        public string UnitAuthority { get; set; }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        public double MinLatitude { get; set; }

        public double MaxLatitude { get; set; }

        public double MinLongitude { get; set; }

        public double MaxLongitude { get; set; }

        /// <summary>
        /// Spherical Mercator: x grows by 1 over 360 degrees of longitude, y by
        /// <see cref="ScaleY"/> per unit of ln(tan(pi/4 + latitude/2)). Latitude is clamped to
        /// the projection's range first.
        /// </summary>
        public virtual Point GeographicToLogical(Location geographicPoint)
        {
            double latitude = Math.Max(this.MinLatitude, Math.Min(this.MaxLatitude, geographicPoint.Latitude));
            double x = this.OffsetX + geographicPoint.Longitude / 360.0;
            double y = this.OffsetY + this.ScaleY * Math.Log(Math.Tan(Math.PI / 4 + latitude * Math.PI / 360.0));
            return new Point(x, y);
        }

        /// <summary>The inverse of <see cref="GeographicToLogical"/>.</summary>
        public virtual Location LogicalToGeographic(Point logicalPoint)
        {
            double longitude = (logicalPoint.X - this.OffsetX) * 360.0;
            double latitude = (2 * Math.Atan(Math.Exp((logicalPoint.Y - this.OffsetY) / this.ScaleY)) - HalfPI) * 180.0 / Math.PI;
            return new Location(latitude, longitude);
        }

        /// <summary>
        /// Kilometres to degrees: a degree of latitude is 111.12 km, a degree of longitude that
        /// times the cosine of the latitude.
        /// </summary>
        public virtual Size GetSizeInReferenceUnits(Location basePoint, Size size)
        {
            double cos = Math.Cos(basePoint.Latitude * Math.PI / 180);
            return new Size(size.Width / KilometersPerDegree / cos, size.Height / KilometersPerDegree);
        }

        /// <summary>The inverse of <see cref="GetSizeInReferenceUnits"/>.</summary>
        public virtual Size GetSizeInKilometers(Location basePoint, Size size)
        {
            double cos = Math.Cos(basePoint.Latitude * Math.PI / 180);
            return new Size(size.Width * KilometersPerDegree * cos, size.Height * KilometersPerDegree);
        }
    }
}
