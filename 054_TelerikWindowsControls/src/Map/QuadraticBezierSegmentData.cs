/*
 * Holds a quadratic Bezier piece of a map path as one control point and an end point, and renders
 * it as a path-markup "Q" command. Setters store the value, call OnSegmentChanged and raise
 * PropertyChanged. Bounds cover the caller's start point and both points. Screen output depends on
 * the logical points cached by CalculateLogicalCoordinates.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for a quadratic Bezier curve segment of a data path.
    /// </summary>
    public class QuadraticBezierSegmentData : PathSegmentData
    {
        #region Private members

        private Location point1;
        private Location point2;
        /// <summary>
        /// Projections of the control point and end point, filled by CalculateLogicalCoordinates
        /// and read by BuildScreenGeometry.
        /// </summary>
        private Point logicalPoint1;
        private Point logicalPoint2;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the first geographical control point of the Quadratic segment.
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
        /// Gets or sets the geographical end point of the Quadratic segment.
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

        internal override Location EndPoint
        {
            get
            {
                return this.Point2;
            }
        }

        #endregion

        #region Methods

        internal override void CalculateGeoSize(Location startPoint)
        {
            // The bounding box spans the start point and both points, control point included. For
            // example, a start at (0,0), Point1 at lat 4 lon 2 and Point2 at lat 1 lon 6 give
            // latitudes 0 to 4 and longitudes 0 to 6, so GeoSize is 6 wide by 4 high.
            Location[] points = { startPoint, this.Point1, this.Point2 };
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
            // The inherited list overload finds the corner over all three points, with the start
            // point first.
            Location[] points = { startPoint, this.Point1, this.Point2 };
            this.CalculateNorthwest(points);
        }

        internal override void ShiftFromBase(Location shift)
        {
            // Each setter already raises its own notifications. The final OnSegmentChanged adds
            // one more after both points have moved.
            this.Point1 = new Location(
                this.Point1.Latitude + shift.Latitude, 
                this.Point1.Longitude + shift.Longitude);
            this.Point2 = new Location(
                this.Point2.Latitude + shift.Latitude, 
                this.Point2.Longitude + shift.Longitude);
            this.OnSegmentChanged();
        }

        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            this.logicalPoint1 = spatialReference.GeographicToLogical(this.Point1);
            this.logicalPoint2 = spatialReference.GeographicToLogical(this.Point2);
        }

        internal override void BuildScreenGeometry(
            System.Text.StringBuilder builder, 
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint)
        {
            // This LogicalToPixel overload takes the base point, so both pixels are relative to
            // the shape's base.
            Point pixelPoint1 = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalPoint1, basePoint);
            Point pixelPoint2 = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalPoint2, basePoint);

            // Writes Q followed by the control point and then the end point as comma-separated x,y
            // pairs, with a trailing space as the separator.
            builder.AppendFormat(
                "Q{0},{1} ",
                pixelPoint1.ToString(CultureInfo.InvariantCulture),
                pixelPoint2.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
