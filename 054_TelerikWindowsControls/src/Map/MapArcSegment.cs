namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents a map path segment that is an arc.
    /// </summary>
    public class MapArcSegment : MapPathSegment
    {
        /// <summary>
        /// The IsLargeArc dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLargeArcProperty =
            DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(MapArcSegment), new PropertyMetadata(true, PropertyChangedHandler));

        /// <summary>
        /// The Point dependency property.
        /// </summary>
        public static readonly DependencyProperty PointProperty =
            DependencyProperty.Register("Point", typeof(Location), typeof(MapArcSegment), new PropertyMetadata(PropertyChangedHandler));

        /// <summary>
        /// The RotationAngle dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationAngleProperty =
            DependencyProperty.Register("RotationAngle", typeof(double), typeof(MapArcSegment), new PropertyMetadata(0.0, PropertyChangedHandler));

        /// <summary>
        /// The Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(Size), typeof(MapArcSegment), new PropertyMetadata(Size.Empty, PropertyChangedHandler));

        /// <summary>
        /// The SweepDirection dependency property.
        /// </summary>
        public static readonly DependencyProperty SweepDirectionProperty =
            DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(MapArcSegment), new PropertyMetadata(SweepDirection.Clockwise, PropertyChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapArcSegment" /> class.
        /// </summary>
        public MapArcSegment()
        {
            // The WPF ArcSegment is created once and then mutated in place, so any PathFigure
            // holding it sees every update.
            this.PathSegment = new ArcSegment();
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the arc segment should be greater than 180 degrees.
        /// </summary>
        public bool IsLargeArc
        {
            get
            {
                return (bool)this.GetValue(IsLargeArcProperty);
            }

            set
            {
                this.SetValue(IsLargeArcProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the endpoint of the arc segment.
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
        /// Gets or sets value indicating the rotation of the ellipse, in degrees, that defines the arc segment.
        /// </summary>
        public double RotationAngle
        {
            get
            {
                return (double)this.GetValue(RotationAngleProperty);
            }

            set
            {
                this.SetValue(RotationAngleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets x- and y- radius of the ellipse that defines the arc segment.
        /// </summary>
        public Size Size
        {
            get
            {
                return (Size)this.GetValue(SizeProperty);
            }

            set
            {
                this.SetValue(SizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the StopPoint of the arc segment.
        /// </summary>
        public SweepDirection SweepDirection
        {
            get
            {
                return (SweepDirection)this.GetValue(SweepDirectionProperty);
            }

            set
            {
                this.SetValue(SweepDirectionProperty, value);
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
        /// Calculates the real geo-size of the segment.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal override void CalculateGeoSize(Location startPoint)
        {
            // Width is the longitude span and height the latitude span between the start and end
            // points only; the bulge of the arc is not included. From (10, 5) to (12, 8) the size
            // is 3 by 2.
            this.GeoSize = new Size(
                Math.Abs(this.Point.Longitude - startPoint.Longitude),
                Math.Abs(this.Point.Latitude - startPoint.Latitude));
        }

        /// <summary>
        /// Calculates the northwest of the segment.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal override void CalculateNorthwest(Location startPoint)
        {
            // Only the two end points are used, so an arc that bulges north or west of them
            // extends past this northwest.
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
            // Assigning Point runs PropertyChangedHandler, so every shift also recomputes the
            // bounds and rebuilds the screen segment.
            this.Point = new Location(this.Point.Latitude + shift.Latitude, this.Point.Longitude + shift.Longitude);
        }

        /// <summary>
        /// Updates the segment.
        /// </summary>
        internal override void UpdateSegment()
        {
            ArcSegment arcSegment = this.PathSegment as ArcSegment;
            if (this.MapControl != null && arcSegment != null)
            {
                // Until a base point is assigned the ArcSegment keeps its previous values.
                if (!this.ShapeBasePoint.IsEmpty)
                {
                    arcSegment.IsLargeArc = this.IsLargeArc;
                    Point arcSegmentPoint = this.MapCanvas.GetPoint(this.Point);
                    Point shapeBasePoint = this.MapCanvas.GetPoint(this.ShapeBasePoint);
                    // Screen points are made relative to the shape base point, so the figure is
                    // drawn in coordinates local to the shape.
                    arcSegmentPoint = new Point(arcSegmentPoint.X - shapeBasePoint.X, arcSegmentPoint.Y - shapeBasePoint.Y);
                    arcSegment.Point = arcSegmentPoint;
                    arcSegment.RotationAngle = this.RotationAngle;
                    // A zero, negative or empty Size (the default) leaves the ArcSegment's
                    // previous radii unchanged instead of applying them.
                    if (this.Size.Width > 0 && this.Size.Height > 0)
                    {
                        // Radii are converted to pixels at the arc's end location, so the pixel
                        // size can depend on where the arc sits.
                        Size pixelsSize = this.MapCanvas.GetPixelSize(this.Point, this.Size.Width, this.Size.Height);
                        arcSegment.Size = pixelsSize;
                    }

                    arcSegment.SweepDirection = this.SweepDirection;
                }
            }
        }
    }
}
