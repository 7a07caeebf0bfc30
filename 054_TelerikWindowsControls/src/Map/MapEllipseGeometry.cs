namespace Telerik.Windows.Controls.Map
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents a map geometry that is an ellipse.
    /// </summary>
    public class MapEllipseGeometry : MapGeometry
    {
        /// <summary>
        /// The Center dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(Location), typeof(MapEllipseGeometry), new PropertyMetadata(Location.Empty, PropertyChangedHandler));

        /// <summary>
        /// The RadiusX dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty =
            DependencyProperty.Register("RadiusX", typeof(double), typeof(MapEllipseGeometry), new PropertyMetadata(0.0, PropertyChangedHandler));

        /// <summary>
        /// The RadiusY dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusYProperty =
            DependencyProperty.Register("RadiusY", typeof(double), typeof(MapEllipseGeometry), new PropertyMetadata(0.0, PropertyChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapEllipseGeometry" /> class.
        /// </summary>
        public MapEllipseGeometry()
        {
            // The WPF EllipseGeometry is created once and then updated in place.
            this.Geometry = new EllipseGeometry();
        }

        /// <summary>
        /// Gets or sets the Geo location of the center of the ellipse.
        /// </summary>
        public Location Center
        {
            get
            {
                return (Location)this.GetValue(CenterProperty);
            }

            set
            {
                this.SetValue(CenterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets x-radius of the ellipse that defines the geometry.
        /// </summary>
        public double RadiusX
        {
            get
            {
                return (double)this.GetValue(RadiusXProperty);
            }

            set
            {
                this.SetValue(RadiusXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets y-radius of the ellipse that defines the geometry.
        /// </summary>
        public double RadiusY
        {
            get
            {
                return (double)this.GetValue(RadiusYProperty);
            }

            set
            {
                this.SetValue(RadiusYProperty, value);
            }
        }

        /// <summary>
        /// Shifts from base.
        /// </summary>
        /// <param name="shift">
        /// The shift.
        /// </param>
        internal override void ShiftFromBase(Location shift)
        {
            // Only the center moves; the radii are not in geo units, so the geo size is
            // recalculated from the new center.
            this.Center = new Location(this.Center.Latitude + shift.Latitude, this.Center.Longitude + shift.Longitude);
        }

        /// <summary>
        /// Updates the location.
        /// </summary>
        internal override void UpdateLocation()
        {
            // Without a map control the radii cannot be converted to degrees, so the bounds keep
            // their previous values.
            if (this.MapControl != null)
            {
                Size latitudeLongitudeSize = this.MapControl.GetLatitudeLongitudeSize(this.Center, this.RadiusX, this.RadiusY);
                // The northwest sits one radius north and one radius west of the center; a center
                // of (10, 20) with a half-size of 1 by 2 degrees gives (12, 19) and a size of 2 by
                // 4.
                this.Northwest = new Location(this.Center.Latitude + latitudeLongitudeSize.Height, this.Center.Longitude - latitudeLongitudeSize.Width);
                this.GeoSize = new Size(latitudeLongitudeSize.Width * 2, latitudeLongitudeSize.Height * 2);
            }
        }
        
        /// <summary>
        /// Updates the geometry.
        /// </summary>
        internal override void UpdateGeometry()
        {
            EllipseGeometry ellipseGeometry = this.Geometry as EllipseGeometry;
            if (ellipseGeometry != null && this.MapControl != null)
            {
                // The pixel offset of the northwest corner from the base point, plus one pixel
                // radius, gives the center relative to the shape.
                Point shiftVector = this.GetShift();
                Size pixelsSize = this.MapCanvas.GetPixelSize(this.Center, this.RadiusX, this.RadiusY);
                ellipseGeometry.Center = new Point(shiftVector.X + pixelsSize.Width, shiftVector.Y + pixelsSize.Height);
                // Radii that are NaN or infinite are skipped, so the last valid radius stays in
                // place.
                if (!double.IsNaN(pixelsSize.Width) && !double.IsInfinity(pixelsSize.Width))
                {
                    ellipseGeometry.RadiusX = pixelsSize.Width;
                }

                if (!double.IsNaN(pixelsSize.Height) && !double.IsInfinity(pixelsSize.Height))
                {
                    ellipseGeometry.RadiusY = pixelsSize.Height;
                }
            }
        }
    }
}
