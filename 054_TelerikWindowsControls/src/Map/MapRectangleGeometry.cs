using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a rectangular geometry.
    /// </summary>    
    public class MapRectangleGeometry : MapGeometry
    {
        #region DependencyProperties

        /// <summary>
        /// Identifies the RadiusX dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty =
            DependencyProperty.Register("RadiusX", typeof(double), typeof(MapRectangleGeometry),
            new PropertyMetadata(0d, PropertyChangedHandler));

        /// <summary>
        /// Identifies the RadiusY dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusYProperty =
            DependencyProperty.Register("RadiusY", typeof(double), typeof(MapRectangleGeometry),
            new PropertyMetadata(0d, PropertyChangedHandler));

        /// <summary>
        /// Identifies the Rect dependency property.
        /// </summary>
        public static readonly DependencyProperty RectProperty =
            DependencyProperty.Register("Rect", typeof(LocationRect), typeof(MapRectangleGeometry),
            new PropertyMetadata(default(LocationRect), PropertyChangedHandler));

        #endregion

        /// <summary>
        /// Initializes a new instance of the MapRectangleGeometry class
        /// </summary>
        public MapRectangleGeometry()
        {
            this.Geometry = new System.Windows.Media.RectangleGeometry();
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the x-radius of the ellipse that is used to round the corners of the rectangle.
        /// </summary>
        public double RadiusX
        {
            get { return (double)this.GetValue(RadiusXProperty); }
            set { this.SetValue(RadiusXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the y-radius of the ellipse that is used to round the corners of the rectangle.
        /// </summary>
        public double RadiusY
        {
            get { return (double)this.GetValue(RadiusYProperty); }
            set { this.SetValue(RadiusYProperty, value); }
        }

        /// <summary>
        /// Gets or sets the location that represents northwest, dimensions or size of the geometry.
        /// </summary>
        public LocationRect Rect
        {
            get { return (LocationRect)this.GetValue(RectProperty); }
            set { this.SetValue(RectProperty, value); }
        }

        #endregion

        internal override void ShiftFromBase(Location shift)
        {
            // Only the corner moves; width and height are kept, and the map reference is carried
            // over to the new rectangle.
            LocationRect newRect = new LocationRect(this.Rect.North + shift.Latitude, this.Rect.West + shift.Longitude, this.Rect.Width, this.Rect.Height);
            newRect.MapControl = this.Rect.MapControl;
            this.Rect = newRect;
        }

        /// <summary>
        /// The bounds are read only with a map attached; LocationRect is given the map before
        /// Northwest and GeoSize are read from it.
        /// </summary>
        internal override void UpdateLocation()
        {
            if (this.MapControl != null)
            {
                LocationRect rect = this.Rect;
                rect.MapControl = this.MapControl;
                this.Northwest = rect.Northwest;
                this.GeoSize = rect.GeoSize;
            }
        }

        internal override void UpdateGeometry()
        {
            System.Windows.Media.RectangleGeometry rectangleGeometry = this.Geometry as System.Windows.Media.RectangleGeometry;
            if (rectangleGeometry != null && this.MapControl != null)
            {
                // The rectangle's top-left is placed at the shift from GetShift, and its size is
                // the geographic width and height converted to pixels at the rectangle's northwest
                // corner.
                Point shift = this.GetShift();

                Location mapLocation = this.Rect.Northwest;
                Point locationPoint = new Point(shift.X, shift.Y);
                LocationRect geoRect = this.Rect;
                geoRect.MapControl = this.MapControl;
                Size size = this.MapCanvas.GetPixelSize(mapLocation, geoRect.Width, geoRect.Height);

                rectangleGeometry.Rect = new Rect(locationPoint, size);
                // The radii are converted through the same location-based pixel scaling as the
                // rectangle size.
                size = this.MapCanvas.GetPixelSize(mapLocation, this.RadiusX, this.RadiusY);

                // A NaN or infinite result leaves the previous radius on the drawing geometry.
                if (!double.IsNaN(size.Width) && !double.IsInfinity(size.Width))
                {
                    rectangleGeometry.RadiusX = size.Width;
                }
                if (!double.IsNaN(size.Height) && !double.IsInfinity(size.Height))
                {
                    rectangleGeometry.RadiusY = size.Height;
                }
            }
        }
    }
}
