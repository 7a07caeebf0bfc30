/*
 * Describes one quadratic Bezier curve on the map. It runs from the start point handed in by the
 * owning figure, through the control location Point1, to the end location Point2. The figure
 * chains segments through EndPoint and asks for bounds through CalculateNorthwest and
 * CalculateGeoSize. UpdateSegment converts both locations to pixels relative to the shape base
 * point, and ShiftFromBase moves both locations as one operation before reporting a single change.
 */
using System;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Draws a curve using a Point and control point.
    /// </summary>
    public class MapQuadraticBezierSegment : MapPathSegment
    {
        #region DependencyProperties

        /// <summary>
        /// Identifies the Point1 dependency property.
        /// </summary>
        public static readonly DependencyProperty Point1Property =
            DependencyProperty.Register("Point1", typeof(Location), typeof(MapQuadraticBezierSegment),
            new PropertyMetadata(PropertyChangedHandler));

        /// <summary>
        /// Identifies the Point2 dependency property.
        /// </summary>
        public static readonly DependencyProperty Point2Property =
            DependencyProperty.Register("Point2", typeof(Location), typeof(MapQuadraticBezierSegment),
            new PropertyMetadata(PropertyChangedHandler));
        #endregion     
      
        /// <summary>
        /// Initializes a new instance of the MapQuadraticBezierSegment class.
        /// </summary>
        public MapQuadraticBezierSegment()
        {
            this.PathSegment = new System.Windows.Media.QuadraticBezierSegment();
        }
   
        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating the control point of the generated curve.
        /// </summary>
        public Location Point1
        {
            get { return (Location)this.GetValue(Point1Property); }
            set { this.SetValue(Point1Property, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the end Location of the generated curve.
        /// </summary>
        public Location Point2
        {
            get { return (Location)this.GetValue(Point2Property); }
            set { this.SetValue(Point2Property, value); }
        }
        #endregion
        #region Overrides of MapPathSegment

        /// <summary>
        /// Point2 is where the next segment in the figure starts.
        /// </summary>
        internal override Location EndPoint
        {
            get
            {
                return this.Point2;
            }
        }

        /// <summary>
        /// The box spans the start point and both locations, including the control point, since a
        /// quadratic Bezier curve stays inside the triangle of its three points. Example: start
        /// (10, 20), Point1 (12, 25) and Point2 (8, 22) give a latitude range of 8 to 12 and a
        /// longitude range of 20 to 25, so GeoSize is 5 by 4.
        /// </summary>
        internal override void CalculateGeoSize(Location startPoint)
        {
            Location[] locations = { startPoint, Point1, Point2 };
            Location northwest = startPoint;
            Location southeast = startPoint;

            foreach (Location location in locations)
            {
                northwest.Latitude = System.Math.Max(northwest.Latitude, location.Latitude);
                northwest.Longitude = System.Math.Max(northwest.Longitude, location.Longitude);

                southeast.Latitude = System.Math.Min(southeast.Latitude, location.Latitude);
                southeast.Longitude = System.Math.Min(southeast.Longitude, location.Longitude);
            }

            this.GeoSize = new Size(System.Math.Abs(northwest.Longitude - southeast.Longitude), System.Math.Abs(northwest.Latitude - southeast.Latitude));
        }

        internal override void CalculateNorthwest(Location startPoint)
        {
            Location[] locations = { startPoint, Point1, Point2 };
            this.CalculateNorthwest(locations);
        }

        /// <summary>
        /// Set while ShiftFromBase assigns both points, so UpdateSegment does nothing until both
        /// have moved.
        /// </summary>
        private bool groupOperation;
        internal override void ShiftFromBase(Location shift)
        {
            this.groupOperation = true;
            this.Point1 = new Location(Point1.Latitude + shift.Latitude, Point1.Longitude + shift.Longitude);
            this.Point2 = new Location(Point2.Latitude + shift.Latitude, Point2.Longitude + shift.Longitude);
            this.groupOperation = false;
            // Reported once, after the flag is cleared, for both moved points.
            this.OnSegmentChanged();
        }

        internal override void UpdateSegment()
        {
            if (!this.groupOperation)
            {
                System.Windows.Media.QuadraticBezierSegment quadraticBezierSegment = this.PathSegment as System.Windows.Media.QuadraticBezierSegment;

                if (this.MapControl != null && quadraticBezierSegment != null)
                {
                    // Pixel positions are made relative to the base point's pixel position.
                    // Example: a base at (100, 50) and Point2 at (160, 90) give (60, 40). Without
                    // a map or a base point, the WPF segment keeps its previous points.
                    if (!this.ShapeBasePoint.IsEmpty)
                    {
                        Point shift = this.MapCanvas.GetPoint(this.ShapeBasePoint);

                        Point point1 = this.MapCanvas.GetPoint(this.Point1);
                        point1 = new Point(point1.X - shift.X, point1.Y - shift.Y);
                        quadraticBezierSegment.Point1 = point1;

                        Point point2 = this.MapCanvas.GetPoint(this.Point2);
                        point2 = new Point(point2.X - shift.X, point2.Y - shift.Y);
                        quadraticBezierSegment.Point2 = point2;
                    }
                }
            }
        }
        #endregion
    }
}
