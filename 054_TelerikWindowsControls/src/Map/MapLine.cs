/*
 * Draws a straight line between two map locations. Point1 and Point2 share one change callback,
 * which runs UpdateLocation to set GeoSize and ShapeBasePoint from the rectangle spanning both
 * points, then SetScreenCoordinates to turn both points into pixel positions relative to that base
 * point and write them into the WPF Line. PrepareShape repeats the pixel conversion, applies the
 * transformation and fill/stroke, and reports the pixel size of ScreenBounds. MoveTo shifts both
 * points by the same latitude/longitude offset, so the line keeps its length and direction. Pixel
 * conversion does nothing until a MapCanvas is present.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a geographical <see cref="MapShape">Shape</see> in the shape of a Line.
    /// </summary>
    public class MapLine : MapShape
    {
        /// <summary>
        /// Identifies the Point1 dependency property.
        /// </summary>
        public static readonly DependencyProperty Point1Property;

        /// <summary>
        /// Identifies the Point2 dependency property.
        /// </summary>
        public static readonly DependencyProperty Point2Property;

        static MapLine()
        {
            // Both points use the same callback, so changing either one recomputes the geographic
            // size, the base point and the screen coordinates.
            Point1Property = DependencyProperty.Register("Point1", typeof(Location), typeof(MapLine), new PropertyMetadata(new PropertyChangedCallback(PointChangedHandler)));
            Point2Property = DependencyProperty.Register("Point2", typeof(Location), typeof(MapLine), new PropertyMetadata(new PropertyChangedCallback(PointChangedHandler)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapLine), new FrameworkPropertyMetadata(typeof(MapLine)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLine"/> class.
        /// </summary>
        public MapLine()
        {
            // SetScreenCoordinates casts Shape back to Line; any other shape type would leave the
            // endpoints unset.
            Shape = new Line();
            this.SetupEvents();
        }

        /// <summary>
        /// Gets or sets the start point of the line.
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
        /// Gets or sets the end point of the line.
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
        /// Gets a rectangle that represents the bounds of the shape in screen coordinates.
        /// </summary>
        public override Rect ScreenBounds
        {
            get
            {
                Point point1 = this.Point1.GetPoint(this.MapControl);
                Point point2 = this.Point2.GetPoint(this.MapControl);
                // Rect built from two corner points spans them in any order: pixels (100,50) and
                // (40,80) give X=40, Y=50, width 60, height 30.
                return new Rect(point1, point2);
            }
        }

        /// <summary>
        /// Moves the <see cref="MapShape"/> to the specified location.
        /// </summary>
        /// <param name="location">The new location of the map shape.</param>
        public override void MoveTo(Location location)
        {
            // Nothing moves when the target is empty or Point1 is empty, because the offset is
            // measured from Point1.
            if (!location.IsEmpty)
            {
                Location diff;
                if (!this.Point1.IsEmpty)
                {
                    // Offset from the old start to the target: Point1 (10,20) and location (12,25)
                    // give diff (2,5), so Point2 (15,30) becomes (17,35).
                    diff = new Location(location.Latitude - this.Point1.Latitude, location.Longitude - this.Point1.Longitude);
                    // Each assignment fires PointChangedHandler, so the shape is recomputed twice;
                    // in between, Point2 has moved and Point1 has not.
                    this.Point2 = new Location(this.Point2.Latitude + diff.Latitude, this.Point2.Longitude + diff.Longitude);
                    this.Point1 = location;
                }
            }
        }

        internal override void UpdateLocation()
        {
            // The rectangle's Northwest corner becomes the base point that SetScreenCoordinates
            // measures pixel offsets from.
            LocationRect rect = new LocationRect(this.Point1, this.Point2);
            this.GeoSize = rect.GeoSize;
            this.ShapeBasePoint = rect.Northwest;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Size PrepareShape()
        {
            // Screen coordinates are refreshed before the transformation and fill/stroke, and the
            // returned size comes from the current ScreenBounds.
            this.SetScreenCoordinates();
            this.PreprocessTransformation();
            this.SetShapeFillStroke();
            Rect bounds = this.ScreenBounds;
            return new Size(bounds.Width, bounds.Height);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(MapLine));
        }

        private static void PointChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapLine line = source as MapLine;
            if (line != null)
            {
                // Forwards to the instance; the cast guards against a source of another type.
                line.OnPointChanged();
            }
        }

        private void OnPointChanged()
        {
            this.UpdateLocation();
            this.SetScreenCoordinates();
        }

        private void SetScreenCoordinates()
        {
            if (this.MapCanvas != null)
            {
                // Subtracting the base point's pixel position makes the endpoints local to the
                // shape: base (200,100) and Point1 at (230,140) give X1=30, Y1=40.
                Point basePoint = this.MapCanvas.GetPoint(this.ShapeBasePoint);
                Point geoPoint1 = this.MapCanvas.GetPoint(this.Point1);
                Point geoPoint2 = this.MapCanvas.GetPoint(this.Point2);
                geoPoint1 = new Point(geoPoint1.X - basePoint.X, geoPoint1.Y - basePoint.Y);
                geoPoint2 = new Point(geoPoint2.X - basePoint.X, geoPoint2.Y - basePoint.Y);
                Line stLine = this.Shape as Line;
                // If any converted coordinate is NaN or infinite, the Line keeps its previous
                // endpoints.
                if (stLine != null &&
                    !double.IsNaN(geoPoint1.X) && !double.IsInfinity(geoPoint1.X) &&
                    !double.IsNaN(geoPoint1.Y) && !double.IsInfinity(geoPoint1.Y) &&
                    !double.IsNaN(geoPoint2.X) && !double.IsInfinity(geoPoint2.X) &&
                    !double.IsNaN(geoPoint2.Y) && !double.IsInfinity(geoPoint2.Y))
                {
                    stLine.X1 = geoPoint1.X;
                    stLine.Y1 = geoPoint1.Y;
                    stLine.X2 = geoPoint2.X;
                    stLine.Y2 = geoPoint2.Y;
                }
            }
        }
    }
}
