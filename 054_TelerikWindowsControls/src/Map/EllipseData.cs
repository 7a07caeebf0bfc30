/*
 * Describes an ellipse by its top-left Location and a Width and Height in degrees, and turns it
 * into screen path data for the map. Changing Width or Height runs the base UpdateShape, which
 * refreshes GeoSize through UpdateGeoBounds. Once a spatial reference is set, UpdateShape also
 * recomputes both logical corners through CalculateLogicalCoordinates. GetScreenGeometry then
 * passes those two corners to EllipseGeometryData to build the path string for one zoom level.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines the ellipse to draw.
    /// </summary>
    public class EllipseData : MapShapeData
    {
        /// <summary>
        /// Extent in degrees, longitude for width and latitude for height, measured from the
        /// top-left Location.
        /// </summary>
        private double width;
        private double height;

        /// <summary>
        /// Logical-space position of the opposite corner; it is only refreshed while a spatial
        /// reference is set.
        /// </summary>
        private Point bottomRightLogicalPoint;

        /// <summary>
        /// Gets the center <see cref="T:Telerik.Windows.Controls.Map.Location"/> of the ellipse.
        /// </summary>
        public Location Center
        {
            get
            {
                Location center = this.Location;

                // The center is half the size away from the top-left corner, southward and
                // eastward: Location (50, 10) with Width 4 and Height 2 gives (49, 12).
                Location result = new Location(center.Latitude - this.Height / 2.0, this.Location.Longitude + this.Width / 2.0);
                
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the width of the ellipse.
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
                // UpdateShape runs before the notification, so listeners already see the new
                // bounds and the cleared geometry caches.
                this.UpdateShape();
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the height of the ellipse.
        /// </summary>
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
                this.UpdateShape();
                this.OnPropertyChanged("Height");
            }
        }

        protected override void CalculateLogicalCoordinates()
        {
            if (this.SpatialReference != null)
            {
                // The base call sets BaseLogicalPoint from Location, which serves as the top-left
                // corner passed to the geometry builder.
                base.CalculateLogicalCoordinates();

                // Width is added to longitude and Height is subtracted from latitude to reach the
                // bottom-right corner of the bounding box.
                var bottomRight = this.Location;
                bottomRight.Longitude += this.Width;
                bottomRight.Latitude -= this.Height;

                this.bottomRightLogicalPoint = this.SpatialReference.GeographicToLogical(bottomRight);
            }
        }

        protected override void UpdateGeoBounds()
        {
            // GeoSize holds the extent in degrees; the base GeoBounds subtracts its height from
            // latitude and adds its width to longitude.
            this.GeoSize = new Size(this.Width, this.Height);
        }

        protected override string GetScreenGeometry(int zoomLevel)
        {
            // Without a spatial reference the logical corners were never computed, so an empty
            // string is returned, and the base Geometry getter does not convert empty strings.
            string screenData = string.Empty;

            if (this.SpatialReference != null)
            {
                // Converts the top-left logical point to pixels with the current screen
                // parameters. Callers hold ToScreenParametersSynchronizer and have already set
                // LogicalWidth for this zoom level.
                var centerPixelPoint = MapMathHelper.LogicalToPixel(this.ToScreenParameters, this.BaseLogicalPoint);

                screenData = EllipseGeometryData.GetEllipseGeometry(
                    this.ToScreenParameters,
                    this.BaseLogicalPoint,
                    this.bottomRightLogicalPoint,
                    centerPixelPoint);
            }

            return screenData;
        }
    }
}
