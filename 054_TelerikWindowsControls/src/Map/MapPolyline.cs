/*
 * Draws a sequence of map locations as a WPF Polyline; CreateShape lets a derived class supply
 * another shape, and Polygon is handled next to Polyline by type checks. When Points is replaced,
 * the CollectionChanged subscription moves to the new collection. Any change then marks
 * NeedUpdateLocation and recomputes the bounding box, giving GeoSize and a northwest
 * ShapeBasePoint. SetScreenCoordinates then converts the locations into pixel points relative to
 * that base point. During MoveTo, groupOperation suppresses the notification for each point, and a
 * single refresh runs at the end. FillRule changes are copied onto the underlying shape.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a geographical <see cref="MapShape">Shape</see> in the shape of a polyline.
    /// </summary>
    public class MapPolyline : MapShape
    {
        /// <summary>
        /// Identifies the FillRule dependency property.
        /// </summary>
        public static readonly DependencyProperty FillRuleProperty;

        /// <summary>
        /// Identifies the Points dependency property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty;

        /// <summary>
        /// True while MoveTo rewrites the points; Points_CollectionChanged ignores changes while it
        /// is set.
        /// </summary>
        private bool groupOperation = false;

        static MapPolyline()
        {
            FillRuleProperty = DependencyProperty.Register("FillRule", typeof(FillRule), typeof(MapPolyline), new PropertyMetadata(new PropertyChangedCallback(FillRuleChangedHandler)));
            PointsProperty = DependencyProperty.Register("Points", typeof(LocationCollection), typeof(MapPolyline), new PropertyMetadata(new PropertyChangedCallback(PointsChangedHandler)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapPolyline), new FrameworkPropertyMetadata(typeof(MapPolyline)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolyline"/> class.
        /// </summary>
        public MapPolyline()
        {
            // CreateShape is virtual and called from this constructor, so a derived override runs
            // before the derived class's constructor body.
            this.CreateShape();
            this.SetupEvents();
        }

        /// <summary>
        /// Gets or sets a value that determines how the interior fill of the shape is determined.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return (FillRule)this.GetValue(FillRuleProperty);
            }

            set
            {
                this.SetValue(FillRuleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a collection of locations that define the line.
        /// </summary>
        public LocationCollection Points
        {
            get
            {
                return (LocationCollection)this.GetValue(PointsProperty);
            }

            set
            {
                this.SetValue(PointsProperty, value);
            }
        }

        /// <summary>
        /// Gets a rectangle that represents the bounds of the shape in screen coordinates.
        /// </summary>
        public override Rect ScreenBounds
        {
            get
            {
                if (this.Points != null && this.Points.Count > 0)
                {
                    LocationRect bounds = this.GeographicalBounds;
                    bounds.MapControl = this.MapControl;
                    Point p1 = this.MapCanvas.GetPoint(bounds.Northwest);
                    Point p2 = this.MapCanvas.GetPoint(bounds.Southeast);
                    return new Rect(p1, p2);
                }
                else
                {
                    // A null or empty point list gives a zero-sized rectangle at the origin, so
                    // PrepareShape reports 0x0.
                    return new Rect(new Point(), new Size());
                }
            }
        }

        /// <summary>
        /// Moves the <see cref="MapShape"/> to the specified location.
        /// </summary>
        /// <param name="location">The new location of the map shape.</param>
        public override void MoveTo(Location location)
        {
            // Nothing moves when the target is empty or there are no points.
            if (!location.IsEmpty && this.Points != null && this.Points.Count > 0)
            {
                this.groupOperation = true;
                // The offset is measured from the northwest base point, so that corner lands on
                // the target: base (50,10) and location (48,15) give diff (-2,5), moving (45,12)
                // to (43,17).
                Location diff = new Location(location.Latitude - this.ShapeBasePoint.Latitude, location.Longitude - this.ShapeBasePoint.Longitude);
                for (int i = 0; i < this.Points.Count; i++)
                {
                    Location p = new Location(this.Points[i].Latitude + diff.Latitude, this.Points[i].Longitude + diff.Longitude);
                    // Each indexed assignment raises CollectionChanged; the groupOperation flag
                    // keeps each one from triggering a recompute.
                    this.Points[i] = p;
                }

                this.groupOperation = false;
                // One refresh after all points have moved; the handler does not read the event
                // arguments, so null is passed.
                this.Points_CollectionChanged(this.Points, null);
            }
        }

        internal override void UpdateLocation()
        {
            Location northwest = Location.Empty;
            if (this.Points != null && this.Points.Count > 0)
            {
                // The bounding box is cached; it is recomputed only when OnPointsChanged has
                // marked it stale.
                if (this.NeedUpdateLocation)
                {
                    Location northeast = Location.Empty;
                    Location southwest = Location.Empty;
                    foreach (Location p in this.Points)
                    {
                        if (northwest.IsEmpty)
                        {
                            northwest = p;
                        }
                        else
                        {
                            // Northwest takes the largest latitude and the smallest longitude:
                            // points (10,20), (30,5), (20,40) give northwest (30,5), northeast
                            // (30,40) and southwest (10,5).
                            northwest = new Location(Math.Max(northwest.Latitude, p.Latitude), Math.Min(northwest.Longitude, p.Longitude));
                        }

                        if (northeast.IsEmpty)
                        {
                            northeast = p;
                        }
                        else
                        {
                            northeast.Latitude = Math.Max(northeast.Latitude, p.Latitude);
                            northeast.Longitude = Math.Max(northeast.Longitude, p.Longitude);
                        }

                        if (southwest.IsEmpty)
                        {
                            southwest = p;
                        }
                        else
                        {
                            southwest.Latitude = Math.Min(southwest.Latitude, p.Latitude);
                            southwest.Longitude = Math.Min(southwest.Longitude, p.Longitude);
                        }
                    }

                    // The northeast and southwest corners span the whole box, and their
                    // LocationRect supplies the geographic size.
                    LocationRect rect = new LocationRect(northeast, southwest);
                    this.GeoSize = rect.GeoSize;
                    this.ShapeBasePoint = northwest;
                    // The cache flag is cleared only once the shape sits on a canvas with a layer,
                    // so the box is recomputed on every call until then.
                    if (this.MapCanvas != null && this.MapCanvas.Layer != null)
                    {
                        this.NeedUpdateLocation = false;
                    }
                }
            }
            else
            {
                // With no points the size becomes Size.Empty and the previous base point stays as
                // it was.
                this.GeoSize = Size.Empty;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void CreateShape()
        {
            this.Shape = new Polyline();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnPointsChanged()
        {
            // Marks the cache stale first, so UpdateLocation recomputes even if a box was computed
            // before.
            this.NeedUpdateLocation = true;
            this.UpdateLocation();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Size PrepareShape()
        {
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
            StyleManager.SetDefaultStyleKey(this, typeof(MapPolyline));
        }

        private static void FillRuleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPolyline poly = source as MapPolyline;
            if (poly != null && poly.Shape != null)
            {
                // Polyline and Polygon are separate types that both expose FillRule, so each is
                // checked.
                Polyline polylineShape = poly.Shape as Polyline;
                if (polylineShape != null)
                {
                    polylineShape.FillRule = (FillRule)eventArgs.NewValue;
                }
                else
                {
                    Polygon polygonShape = poly.Shape as Polygon;
                    if (polygonShape != null)
                    {
                        polygonShape.FillRule = (FillRule)eventArgs.NewValue;
                    }
                }
            }
        }

        private static void PointsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPolyline poly = source as MapPolyline;
            if (poly != null)
            {
                LocationCollection newCoolection = eventArgs.NewValue as LocationCollection;
                if (newCoolection != null)
                {
                    // Listens to the new collection and stops listening to the old one, so edits
                    // to a replaced collection no longer affect this shape.
                    newCoolection.CollectionChanged += poly.Points_CollectionChanged;
                }

                LocationCollection oldCollection = eventArgs.OldValue as LocationCollection;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= poly.Points_CollectionChanged;
                }

                // Replacing the collection refreshes the bounding box before the screen points,
                // which are measured from the new base point.
                poly.OnPointsChanged();
                poly.SetScreenCoordinates();
            }
        }

        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!this.groupOperation)
            {
                this.OnPointsChanged();
                this.SetScreenCoordinates();
            }
        }

        private void SetScreenCoordinates()
        {
            if (this.MapCanvas != null && this.MapControl != null)
            {
                PointCollection geoPoints = null;
                if (this.Points != null)
                {
                    // Points are converted relative to ShapeBasePoint, so pixel coordinates are
                    // offsets from the northwest corner. A null Points clears the shape's points.
                    geoPoints = this.Points.ToPointCollection(this.MapCanvas, this.ShapeBasePoint);
                }

                Polyline polyline = this.Shape as Polyline;
                if (polyline != null)
                {
                    polyline.Points = geoPoints;
                }
                else
                {
                    Polygon polygon = this.Shape as Polygon;
                    if (polygon != null)
                    {
                        polygon.Points = geoPoints;
                    }
                }
            }
        }
    }
}
