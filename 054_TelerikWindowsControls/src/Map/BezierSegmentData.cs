/*
 * Holds a cubic Bezier piece of a map path as three geographic points and renders it as a
 * path-markup "C" command. Setters store the value, call OnSegmentChanged and raise
 * PropertyChanged. Bounds cover the start point given by the caller plus all three points, control
 * points included. BuildScreenGeometry reads the logical points cached by
 * CalculateLogicalCoordinates, so that call has to come first after any point changes.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for a cubic Bezier curve segment of a data path.
    /// </summary>
    public class BezierSegmentData : PathSegmentData
    {
        #region Private members

        private Location point1;
        private Location point2;
        private Location point3;
        /// <summary>
        /// Projections of the three points, filled by CalculateLogicalCoordinates and read by
        /// BuildScreenGeometry.
        /// </summary>
        private Point logicalPoint1;
        private Point logicalPoint2;
        private Point logicalPoint3;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the first control point of the Bezier segment.
        /// </summary>
        public Location Point1
        {
            get
            {
                return this.point1;
            }

            set
            {
                this.point1 = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("Point1");
            }
        }

        /// <summary>
        /// Gets or sets the second control point of the Bezier segment.
        /// </summary>
        public Location Point2
        {
            get
            {
                return this.point2;
            }

            set
            {
                this.point2 = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("Point2");
            }
        }

        /// <summary>
        /// Gets or sets the end point of the Bezier segment.
        /// </summary>
        public Location Point3
        {
            get
            {
                return this.point3;
            }

            set
            {
                this.point3 = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("Point3");
            }
        }

        internal override Location EndPoint
        {
            get
            {
                return this.Point3;
            }
        }

        #endregion

        #region Methods

        internal override void CalculateGeoSize(Location startPoint)
        {
            // The bounding box spans the start point and all three points. For example, a start at
            // (0,0), Point1 at lat 5 lon -3, Point2 at lat 2 lon 4 and Point3 at lat 1 lon 1 give
            // latitudes 0 to 5 and longitudes -3 to 4, so GeoSize is 7 wide by 5 high.
            Location[] points = { startPoint, this.Point1, this.Point2, this.Point3 };
            Location max = startPoint;
            Location min = startPoint;
            foreach (Location point in points)
            {
                max.Latitude = Math.Max(max.Latitude, point.Latitude);
                max.Longitude = Math.Max(max.Longitude, point.Longitude);
                min.Latitude = Math.Min(min.Latitude, point.Latitude);
                min.Longitude = Math.Min(min.Longitude, point.Longitude);
            }

            this.GeoSize = new Size(Math.Abs(max.Longitude - min.Longitude), Math.Abs(max.Latitude - min.Latitude));
        }

        internal override void CalculateNorthwest(Location startPoint)
        {
            // The inherited list overload finds the corner over all four points, with the start
            // point first.
            Location[] points = { startPoint, this.Point1, this.Point2, this.Point3 };
            this.CalculateNorthwest(points);
        }

        internal override void ShiftFromBase(Location shift)
        {
            // Each setter assignment already raises its own change notifications. The final
            // OnSegmentChanged adds one more after all three points have moved.
            this.Point1 = new Location(
                this.Point1.Latitude + shift.Latitude, 
                this.Point1.Longitude + shift.Longitude);
            this.Point2 = new Location(
                this.Point2.Latitude + shift.Latitude, 
                this.Point2.Longitude + shift.Longitude);
            this.Point3 = new Location(
                this.Point3.Latitude + shift.Latitude, 
                this.Point3.Longitude + shift.Longitude);
            this.OnSegmentChanged();
        }

        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            this.logicalPoint1 = spatialReference.GeographicToLogical(this.Point1);
            this.logicalPoint2 = spatialReference.GeographicToLogical(this.Point2);
            this.logicalPoint3 = spatialReference.GeographicToLogical(this.Point3);
        }

        internal override void BuildScreenGeometry(
            System.Text.StringBuilder builder, 
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint)
        {
            // This LogicalToPixel overload takes the base point, so the pixels come out relative
            // to the shape's base.
            Point pixelPoint1 = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalPoint1, basePoint);
            Point pixelPoint2 = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalPoint2, basePoint);
            Point pixelPoint3 = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalPoint3, basePoint);

            // Emits C followed by the three x,y pairs joined by commas. The trailing space
            // separates this command from whatever is appended next.
            builder.AppendFormat(
                "C{0},{1},{2} ",
                pixelPoint1.ToString(CultureInfo.InvariantCulture),
                pixelPoint2.ToString(CultureInfo.InvariantCulture),
                pixelPoint3.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
