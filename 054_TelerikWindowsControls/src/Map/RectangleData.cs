/*
 * Describes a rectangle on the map, possibly with rounded corners, whose Location is its
 * north-west corner and whose Width and Height are offsets in longitude and latitude. Each setter
 * calls UpdateShape and raises PropertyChanged without comparing the old and new values.
 * CalculateLogicalCoordinates does nothing without a SpatialReference; when one is set, it fills
 * the bottom-right and radius points in logical space. GetScreenGeometry reads those fields, so
 * until that runs they are still default points.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// A <see cref="MapShapeData"/> that represents a Rectangle.
    /// </summary>
    public class RectangleData : MapShapeData
    {
        #region Fields

        private double width;
        private double height;
        private double radiusX;
        private double radiusY;

        /// <summary>
        /// Logical positions of the south-east corner and of the clamped end of the corner radius;
        /// only CalculateLogicalCoordinates sets them.
        /// </summary>
        private Point bottomRightLogicalPoint;
        private Point logicalRadiusPoint;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="Rectangle"/> height.
        /// </summary>
        public double Height
        {
            get { return this.height; }
            set { this.height = value; this.UpdateShape(); this.OnPropertyChanged("Height"); }
        }

        /// <summary>
        /// Gets or sets the <see cref="Rectangle"/> width.
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
                this.UpdateShape();
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Rectangle"/> horizontal rounded corner radius.
        /// </summary>
        public double RadiusX
        {
            get
            {
                return this.radiusX;
            }
            set
            {
                this.radiusX = value;
                this.UpdateShape();
                this.OnPropertyChanged("RadiusX");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Rectangle"/> vertical rounded corner radius.
        /// </summary>
        public double RadiusY
        {
            get
            {
                return this.radiusY;
            }
            set
            {
                this.radiusY = value;
                this.UpdateShape();
                this.OnPropertyChanged("RadiusY");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Calculates visualization logical coordinates based on location.
        /// </summary>
        protected override void CalculateLogicalCoordinates()
        {
            if (this.SpatialReference != null)
            {
                base.CalculateLogicalCoordinates();

                var locationB = this.Location;
                // The opposite corner lies Height degrees south and Width degrees east: Location
                // (50, 10) with Width 4 and Height 2 gives (48, 14).
                locationB = new Location(locationB.Latitude - this.Height, this.Location.Longitude + this.Width);

                var logicalBottomRight = this.SpatialReference.GeographicToLogical(locationB);
                this.bottomRightLogicalPoint = logicalBottomRight;

                // Midpoint of the two projected corners, used only to cap the corner radius.
                var logicalCenter = new Point(this.BaseLogicalPoint.X + (logicalBottomRight.X - this.BaseLogicalPoint.X) / 2d, 
                    this.BaseLogicalPoint.Y + (logicalBottomRight.Y - this.BaseLogicalPoint.Y) / 2d);
                
                this.SetLogicalRadiusPoint(logicalCenter);
            }
        }

        /// <summary>
        /// Updates the GeoBounds.
        /// </summary>
        protected override void UpdateGeoBounds()
        {
            // Width and Height are used directly as the geographic size, so they share the units
            // of Location.
            this.GeoSize = new Size(this.Width, this.Height);
        }

        /// <summary>
        /// Gets the screen <see cref="Geometry"/> for specific <paramref name="zoomLevel"/>.
        /// </summary>
        /// <param name="zoomLevel">The zoom level of the visualization.</param>
        /// <returns>The screen geometry as string.</returns>
        protected override string GetScreenGeometry(int zoomLevel)
        {
            string geometry = string.Empty;

            if (this.SpatialReference != null)
            {
                var logicalPixelPoint = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.BaseLogicalPoint);
                // The rectangle stays in logical units; RectangleGeometryData does the screen
                // conversion with the same parameters and base pixel point.
                var rect = new Rect(this.BaseLogicalPoint, this.bottomRightLogicalPoint);
                geometry = RectangleGeometryData.GetRectangleGeometry(this.ToScreenParameters, rect, this.logicalRadiusPoint, logicalPixelPoint);
            }

            return geometry;
        }

        private void SetLogicalRadiusPoint(Point center)
        {
            var locationRadiusPoint = this.Location;
            // A separate Location is built so that shifting it below leaves the shape's own
            // Location unchanged.
            locationRadiusPoint = new Location(locationRadiusPoint.Latitude, this.Location.Longitude);

            // The radius end sits radiusX degrees east and radiusY degrees south of the corner.
            locationRadiusPoint.Longitude += this.radiusX;
            locationRadiusPoint.Latitude -= this.radiusY;

            var radiusEndLogical = this.SpatialReference.GeographicToLogical(locationRadiusPoint);
            // Clamping to the center keeps each radius at most half the rectangle's logical width
            // or height. With X growing eastward, a radiusX of 3 on a rectangle 4 degrees wide
            // ends past the center and is cut back to it.
            if (radiusEndLogical.X > center.X)
            {
                radiusEndLogical.X = center.X;
            }

            if (radiusEndLogical.Y > center.Y)
            {
                radiusEndLogical.Y = center.Y;
            }

            this.logicalRadiusPoint = radiusEndLogical;
        }

        #endregion
    }
}
