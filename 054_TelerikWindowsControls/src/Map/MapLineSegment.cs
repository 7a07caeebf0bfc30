namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents a map path segment that is a straight line.
    /// </summary>
    public class MapLineSegment : MapPathSegment
    {
        /// <summary>
        /// The Point dependency property.
        /// </summary>
        public static readonly DependencyProperty PointProperty =
            DependencyProperty.Register("Point", typeof(Location), typeof(MapLineSegment), new PropertyMetadata(PropertyChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLineSegment" /> class.
        /// </summary>
        public MapLineSegment()
        {
            // The WPF LineSegment is created once and then updated in place.
            this.PathSegment = new LineSegment();
        }

        /// <summary>
        /// Gets or sets the end location of this MapLineSegment.
        /// </summary>
        public Location Point
        {
            get
            {
                return (Location)this.GetValue(PointProperty);
            }

            set
            {
                this.SetValue(PointProperty, value);
            }
        }

        /// <summary>
        /// Gets the ending point (battom-right corner) of that the segment has in geo coordinates.
        /// </summary>
        internal override Location EndPoint
        {
            get
            {
                return this.Point;
            }
        }

        /// <summary>
        /// Calculates the size.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal override void CalculateGeoSize(Location startPoint)
        {
            // Width is the longitude span and height the latitude span between the start and end
            // points; from (10, 5) to (12, 8) the size is 3 by 2.
            this.GeoSize = new Size(
                Math.Abs(this.Point.Longitude - startPoint.Longitude),
                Math.Abs(this.Point.Latitude - startPoint.Latitude));
        }

        /// <summary>
        /// Calculates the northwest.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal override void CalculateNorthwest(Location startPoint)
        {
            this.Northwest = new Location(
                Math.Max(this.Point.Latitude, startPoint.Latitude),
                Math.Min(this.Point.Longitude, startPoint.Longitude));
        }

        /// <summary>
        /// Shifts the location from the base location.
        /// </summary>
        /// <param name="shift">
        /// The distance of the shift in geo coordinates.
        /// </param>
        internal override void ShiftFromBase(Location shift)
        {
            // The assignment runs the property changed handler, so bounds and the screen segment
            // follow the shift.
            this.Point = new Location(this.Point.Latitude + shift.Latitude, this.Point.Longitude + shift.Longitude);
        }

        /// <summary>
        /// Updates the segment.
        /// </summary>
        internal override void UpdateSegment()
        {
            LineSegment lineSegment = this.PathSegment as LineSegment;
            if (this.MapControl != null && lineSegment != null)
            {
                if (!this.ShapeBasePoint.IsEmpty)
                {
                    // The end point is projected to pixels and then offset by the projected base
                    // point, so the line is drawn relative to its shape.
                    Point lineSegmentPoint = this.MapCanvas.GetPoint(this.Point);
                    Point shapeBasePoint = this.MapCanvas.GetPoint(this.ShapeBasePoint);
                    lineSegmentPoint = new Point(lineSegmentPoint.X - shapeBasePoint.X, lineSegmentPoint.Y - shapeBasePoint.Y);
                    lineSegment.Point = lineSegmentPoint;
                }
            }
        }
    }
}
