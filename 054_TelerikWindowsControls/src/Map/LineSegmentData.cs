/*
 * Holds a straight-line piece of a map path as its geographic end point and renders it as a
 * path-markup "L" command. Setting Point calls OnSegmentChanged and raises PropertyChanged. Bounds
 * are the box between the caller's start point and Point. The pixel output uses the logical point
 * cached by CalculateLogicalCoordinates, so that call must come first.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for a line segment of a data path.
    /// </summary>
    public class LineSegmentData : PathSegmentData
    {
        #region Private members

        private Location point;
        private Point logicalPoint;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the end Point of the line segment.
        /// </summary>
        public Location Point
        {
            get
            {
                return this.point;
            }

            set
            {
                this.point = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("Point");
            }
        }

        internal override Location EndPoint
        {
            get
            {
                return this.Point;
            }
        }

        #endregion

        #region Internal methods

        internal override void CalculateGeoSize(Location startPoint)
        {
            // Absolute differences make the extent the same whichever way the line runs.
            this.GeoSize = new Size(
                Math.Abs(this.Point.Longitude - startPoint.Longitude), 
                Math.Abs(this.Point.Latitude - startPoint.Latitude));
        }

        internal override void CalculateNorthwest(Location startPoint)
        {
            // The north-west corner takes the larger latitude and the smaller longitude of the two
            // points.
            this.Northwest = new Location(
                Math.Max(this.Point.Latitude, startPoint.Latitude), 
                Math.Min(this.Point.Longitude, startPoint.Longitude));
        }

        internal override void ShiftFromBase(Location shift)
        {
            // The new location goes through the Point setter, so its notifications fire once.
            this.Point = new Location(
                this.Point.Latitude + shift.Latitude, 
                this.Point.Longitude + shift.Longitude);
        }

        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            this.logicalPoint = spatialReference.GeographicToLogical(this.point);
        }

        internal override void BuildScreenGeometry(
            System.Text.StringBuilder builder, 
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint)
        {
            // Pixels come out relative to basePoint. The trailing space separates this command
            // from the next.
            Point pixelPoint = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalPoint, basePoint);
            builder.AppendFormat("L{0} ", pixelPoint.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
