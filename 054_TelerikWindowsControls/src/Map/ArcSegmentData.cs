/*
 * Holds one elliptical arc of a map path in geographic terms and turns it into a path-markup "A"
 * command in screen pixels. Each public setter stores the value, calls OnSegmentChanged and then
 * raises PropertyChanged. Bounds come from two points: the segment's start point, which the caller
 * passes in, and the arc's end point. CalculateLogicalCoordinates must run before
 * BuildScreenGeometry, because BuildScreenGeometry reads only the cached logical points that
 * CalculateLogicalCoordinates leaves behind.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for an arc segment of a data path.
    /// </summary>
    public class ArcSegmentData : PathSegmentData
    {
        #region Private members

        private bool isLargeArc;
        private Location point;
        private double rotationAngle;
        private Size size;
        private SweepDirection sweepDirection;
        /// <summary>
        /// Cached projection of the end point, set by CalculateLogicalCoordinates and read by
        /// BuildScreenGeometry.
        /// </summary>
        private Point logicalPoint;
        /// <summary>
        /// Projection of the end point moved by Size, used only to measure the radii in pixels.
        /// </summary>
        private Point logicalShiftPoint;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates whether the arc should be greater than 
        /// or equal to 180 degrees.
        /// </summary>
        public bool IsLargeArc
        {
            get
            {
                return this.isLargeArc;
            }

            set
            {
                this.isLargeArc = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("IsLargeArc");
            }
        }

        /// <summary>
        /// Gets or sets the end point of the arc.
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

        /// <summary>
        /// Gets or sets rotation angle of the arc.
        /// </summary>
        public double RotationAngle
        {
            get
            {
                return this.rotationAngle;
            }

            set
            {
                this.rotationAngle = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("RotationAngle");
            }
        }

        /// <summary>
        /// Gets or sets the size of the arc.
        /// </summary>
        public Size Size
        {
            get
            {
                return this.size;
            }

            set
            {
                this.size = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("Size");
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether the arc is drawn in the clockwise 
        /// or the counterclockwise direction.
        /// </summary>
        public SweepDirection SweepDirection
        {
            get
            {
                return this.sweepDirection;
            }

            set
            {
                this.sweepDirection = value;
                this.OnSegmentChanged();
                this.OnPropertyChanged("SweepDirection");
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

        #region Methods

        internal override void CalculateGeoSize(Location startPoint)
        {
            // The extent uses the start and end points only. The absolute differences keep it from
            // going negative, whichever way the arc runs.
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
            // The new location goes through the Point setter, so one segment-changed call and one
            // PropertyChanged follow.
            this.Point = new Location(
                this.Point.Latitude + shift.Latitude, 
                this.Point.Longitude + shift.Longitude);
        }

        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            this.logicalPoint = spatialReference.GeographicToLogical(this.point);
            // Size is in degrees, so projecting a point offset by it lets BuildScreenGeometry read
            // the radii off as a pixel distance. For example, an end at lat 10, lon 20 with a Size
            // of 2 wide by 1 high gives a shifted point at lat 9, lon 22.
            Location shiftedGeographicPoint = this.point;
            shiftedGeographicPoint.Longitude += this.size.Width;
            shiftedGeographicPoint.Latitude -= this.size.Height;
            this.logicalShiftPoint = spatialReference.GeographicToLogical(shiftedGeographicPoint);
        }

        internal override void BuildScreenGeometry(
            System.Text.StringBuilder builder, 
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint)
        {
            Point endPointScreen = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalPoint);
            Point shiftPointScreen = MapMathHelper.LogicalToPixel(logicalToScreenParameters, this.logicalShiftPoint);

            // The radii are the absolute pixel differences between the two projected points, so
            // they stay positive whatever the direction of the map's axes.
            Size screenSize = new Size(
                Math.Abs(endPointScreen.X - shiftPointScreen.X), 
                Math.Abs(endPointScreen.Y - shiftPointScreen.Y));
            Point arcSize = new Point(screenSize.Width, screenSize.Height);
            // This overload of LogicalToPixel takes no base point, so the offset is taken off here
            // to make the end point relative to the shape's base.
            endPointScreen = new Point(endPointScreen.X - basePoint.X, endPointScreen.Y - basePoint.Y);
            // Writes A rx,ry,angle,largeArcFlag,sweepFlag,x,y. Invariant culture keeps the decimal
            // point, so the commas between numbers stay unambiguous in locales that use a comma
            // for decimals.
            builder.AppendFormat(
                "A{0},{1},{2},{3},{4}",
                arcSize.ToString(CultureInfo.InvariantCulture),
                this.rotationAngle.ToString(CultureInfo.InvariantCulture),
                this.isLargeArc ? "1" : "0",
                this.sweepDirection == SweepDirection.Clockwise ? "1" : "0",
                endPointScreen.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
