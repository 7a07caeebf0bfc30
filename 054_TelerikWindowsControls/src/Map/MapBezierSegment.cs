namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents a map path segment that is a Bezier curve
    /// </summary>
    public class MapBezierSegment : MapPathSegment
    {
        /// <summary>
        /// The Point1 dependency property.
        /// </summary>
        public static readonly DependencyProperty Point1Property =
            DependencyProperty.Register("Point1", typeof(Location), typeof(MapBezierSegment), new PropertyMetadata(PropertyChangedHandler));

        /// <summary>
        /// The Point2 dependency property.
        /// </summary>
        public static readonly DependencyProperty Point2Property =
            DependencyProperty.Register("Point2", typeof(Location), typeof(MapBezierSegment), new PropertyMetadata(PropertyChangedHandler));

        /// <summary>
        /// The Point3 dependency property.
        /// </summary>
        public static readonly DependencyProperty Point3Property =
            DependencyProperty.Register("Point3", typeof(Location), typeof(MapBezierSegment), new PropertyMetadata(PropertyChangedHandler));

        /// <summary>
        /// Indicates whether the previous location shift was group composite operation.
        /// </summary>
        private bool groupOperation;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapBezierSegment" /> class.
        /// </summary>
        public MapBezierSegment()
        {
            // The WPF BezierSegment is created once and then updated in place.
            this.PathSegment = new BezierSegment();
        }

        /// <summary>
        /// Gets or sets the information needed to construct the first curve defined by this Bezier curve segment.
        /// </summary>
        public Location Point1
        {
            get
            {
                return (Location)this.GetValue(Point1Property);
            }

            set
            {
                this.SetValue(Point1Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the information needed to construct the second curve defined by this Bezier curve segment.
        /// </summary>
        public Location Point2
        {
            get
            {
                return (Location)this.GetValue(Point2Property);
            }

            set
            {
                this.SetValue(Point2Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the information needed to construct the endpoint of this BezierSegment
        /// </summary>
        public Location Point3
        {
            get
            {
                return (Location)this.GetValue(Point3Property);
            }

            set
            {
                this.SetValue(Point3Property, value);
            }
        }

        /// <summary>
        /// Gets The ending point (battom-right corner) of that the segment has in geo coordinates.
        /// </summary>
        internal override Location EndPoint
        {
            get
            {
                return this.Point3;
            }
        }

        /// <summary>
        /// Calculates the real geo-size of the segment.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal override void CalculateGeoSize(Location startPoint)
        {
            // Both control points count toward the box, so it covers the whole control polygon and
            // can be larger than the curve itself.
            Location[] locations =
            {
                startPoint, this.Point1, this.Point2, this.Point3
            };

            // Seeding max and min with the start point makes each extreme at least as wide as that
            // point, so four equal points give a size of 0 by 0.
            Location max = startPoint;
            Location min = startPoint;

            foreach (Location location in locations)
            {
                max.Latitude = Math.Max(max.Latitude, location.Latitude);
                max.Longitude = Math.Max(max.Longitude, location.Longitude);
                min.Latitude = Math.Min(min.Latitude, location.Latitude);
                min.Longitude = Math.Min(min.Longitude, location.Longitude);
            }

            // For example a start of (0, 0) and points (2, -1), (3, 4), (1, 1) give latitudes 0 to
            // 3 and longitudes -1 to 4, so a size of 5 by 3.
            this.GeoSize = new Size(Math.Abs(max.Longitude - min.Longitude), Math.Abs(max.Latitude - min.Latitude));
        }

        /// <summary>
        /// Calculates the northwest of the segment.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal override void CalculateNorthwest(Location startPoint)
        {
            Location[] locations =
            {
                startPoint, this.Point1, this.Point2, this.Point3
            };

            this.CalculateNorthwest(locations);
        }

        /// <summary>
        /// Shifts the location from the base location.
        /// </summary>
        /// <param name="shift">
        /// The distance of the shift in geo coordinates.
        /// </param>
        internal override void ShiftFromBase(Location shift)
        {
            // Each of the three assignments triggers OnSegmentChanged; the flag makes
            // UpdateSegment skip the screen work for those intermediate states.
            this.groupOperation = true;
            this.Point1 = new Location(this.Point1.Latitude + shift.Latitude, this.Point1.Longitude + shift.Longitude);
            this.Point2 = new Location(this.Point2.Latitude + shift.Latitude, this.Point2.Longitude + shift.Longitude);
            this.Point3 = new Location(this.Point3.Latitude + shift.Latitude, this.Point3.Longitude + shift.Longitude);
            this.groupOperation = false;
            // One full update runs after all three points have moved, so the drawn curve is never
            // built from half-shifted points.
            this.OnSegmentChanged();
        }

        /// <summary>
        /// Updates the segment.
        /// </summary>
        internal override void UpdateSegment()
        {
            // While a shift is in progress only the geo bounds are updated and the WPF curve stays
            // as it was.
            if (!this.groupOperation)
            {
                BezierSegment bezierSegment = this.PathSegment as BezierSegment;
                if (this.MapControl != null && bezierSegment != null)
                {
                    if (!this.ShapeBasePoint.IsEmpty)
                    {
                        // All three control points are expressed relative to the same projected
                        // base point.
                        Point shapeBasePoint = this.MapCanvas.GetPoint(this.ShapeBasePoint);
                        Point bezierSegmentPoint = this.MapCanvas.GetPoint(this.Point1);
                        bezierSegmentPoint = new Point(bezierSegmentPoint.X - shapeBasePoint.X, bezierSegmentPoint.Y - shapeBasePoint.Y);
                        bezierSegment.Point1 = bezierSegmentPoint;

                        bezierSegmentPoint = this.MapCanvas.GetPoint(this.Point2);
                        bezierSegmentPoint = new Point(bezierSegmentPoint.X - shapeBasePoint.X, bezierSegmentPoint.Y - shapeBasePoint.Y);
                        bezierSegment.Point2 = bezierSegmentPoint;

                        bezierSegmentPoint = this.MapCanvas.GetPoint(this.Point3);
                        bezierSegmentPoint = new Point(bezierSegmentPoint.X - shapeBasePoint.X, bezierSegmentPoint.Y - shapeBasePoint.Y);
                        bezierSegment.Point3 = bezierSegmentPoint;
                    }
                }
            }
        }
    }
}
