/*
 * Describes an ellipse on the map by a geographic center and two radii in degrees, and renders it
 * as two half-ellipse arcs in path markup. Each setter calls RefreshGeoBounds, which does nothing
 * between BeginInit and EndInit, and then raises PropertyChanged. CalculateLogicalCoordinates
 * projects the corners of the bounding box once. GetScreenGeometry turns those cached corners into
 * pixels for the current view.
 */
using System.Globalization;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the geometry data on an ellipse shape.
    /// </summary>
    public class EllipseGeometryData : GeometryData
    {
        #region Private members

        private Location center;
        private double radiusX;
        private double radiusY;
        /// <summary>
        /// Projected top-left and bottom-right corners, set by CalculateLogicalCoordinates and read
        /// by GetScreenGeometry.
        /// </summary>
        private Point topLeftLogicalPoint;
        private Point bottomRightLogicalPoint;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the center point of the ellipse.
        /// </summary>
        public Location Center
        {
            get
            {
                return this.center;
            }

            set
            {
                this.center = value;
                this.RefreshGeoBounds();
                this.OnPropertyChanged("Center");
            }
        }

        /// <summary>
        /// Gets or sets the ellipse's x-radius.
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
                this.RefreshGeoBounds();
                this.OnPropertyChanged("RadiusX");
            }
        }

        /// <summary>
        /// Gets or sets the ellipse's y-radius.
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
                this.RefreshGeoBounds();
                this.OnPropertyChanged("RadiusY");
            }
        }

        #endregion

        #region Internal methods

        internal static string GetEllipseGeometry(
            LogicalToScreenParameters logicalToScreenParameters, 
            Point topLeftPoint, 
            Point bottomRightPoint, 
            Point basePoint)
        {
            StringBuilder builder = new StringBuilder();

            // This LogicalToPixel overload takes the base point, so both corners come out relative
            // to the shape's base.
            topLeftPoint = MapMathHelper.LogicalToPixel(logicalToScreenParameters, topLeftPoint, basePoint);
            bottomRightPoint = MapMathHelper.LogicalToPixel(logicalToScreenParameters, bottomRightPoint, basePoint);
            // Half the pixel width and half the pixel height of the box serve as the two radii.
            // For example, corners (0,0) and (100,60) give radii 50 and 30 and a start at (50,0).
            // The first arc goes to (50,60) and the second comes back to (50,0).
            Size size = new Size((bottomRightPoint.X - topLeftPoint.X) / 2, (bottomRightPoint.Y - topLeftPoint.Y) / 2);
            Point sizeData = new Point(size.Width, size.Height);
            // The path starts at the top middle of the box.
            Point startPoint = new Point(topLeftPoint.X + size.Width, topLeftPoint.Y);

            builder.AppendFormat(
                "M{0} ",
                startPoint.ToString(CultureInfo.InvariantCulture));

            string sizeString = sizeData.ToString(CultureInfo.InvariantCulture);
            Point secondArcEndPoint = new Point(startPoint.X, bottomRightPoint.Y);
            // Both arcs have rotation 0, large-arc flag 0 and sweep flag 0. Each covers one half
            // between top middle and bottom middle, and together they close the ellipse.
            builder.AppendFormat(
                "A{0},0,0,0,{1} ",
                sizeString,
                secondArcEndPoint.ToString(CultureInfo.InvariantCulture));
            builder.AppendFormat(
                "A{0},0,0,0,{1}",
                sizeString,
                startPoint.ToString(CultureInfo.InvariantCulture));

            return builder.ToString();
        }

        #endregion

        #region Protected methods

        internal override void ShiftFromBase(Location shift)
        {
            // The new center goes through the Center setter, so bounds are refreshed and
            // PropertyChanged is raised.
            this.Center = new Location(
                this.Center.Latitude + shift.Latitude, 
                this.Center.Longitude + shift.Longitude);
        }

        internal override void UpdateGeoBounds()
        {
            // The north latitude is the center plus RadiusY and the west longitude is the center
            // minus RadiusX. The extent is twice each radius.
            this.Northwest = new Location(this.Center.Latitude + this.RadiusY, this.Center.Longitude - this.RadiusX);
            this.GeoSize = new Size(this.RadiusX * 2, this.RadiusY * 2);
        }

        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            // Uses the same corners as UpdateGeoBounds, so the projected box matches the
            // geographic bounds.
            Location topLeftPoint = this.center;
            topLeftPoint.Longitude -= this.radiusX;
            topLeftPoint.Latitude += this.radiusY;
            this.topLeftLogicalPoint = spatialReference.GeographicToLogical(topLeftPoint);

            Location bottomRightPoint = this.center;
            bottomRightPoint.Longitude += this.radiusX;
            bottomRightPoint.Latitude -= this.radiusY;
            this.bottomRightLogicalPoint = spatialReference.GeographicToLogical(bottomRightPoint);
        }

        internal override string GetScreenGeometry(
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint)
        {
            string data = GetEllipseGeometry(
                logicalToScreenParameters, 
                this.topLeftLogicalPoint, 
                this.bottomRightLogicalPoint, 
                basePoint);
            return data;
        }

        #endregion
    }
}
