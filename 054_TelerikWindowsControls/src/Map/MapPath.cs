/*
 * Displays a MapGeometry as a WPF Path on the map. Setting Data moves the GeometryBoundsChanged
 * subscription from the old geometry to the new one, asks the geometry to update its location, and
 * rebuilds the screen geometry. SetScreenCoordinates gives the geometry this path's MapCanvas and
 * MapControl, has it rebuild, and assigns the result to the Path's Data. It needs all three of
 * Data, MapControl and MapCanvas. UpdateLocation copies the geometry's GeoSize and Northwest into
 * this shape and pushes that base point back to the geometry. PrepareShape reports a zero size
 * when there is no map control or the bounds are empty.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a geographical shape in the form of a path.
    /// </summary>
    public class MapPath : MapShape
    {
        /// <summary>
        /// Identifies the <see cref="Data"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty;

        static MapPath()
        {
            // The default is null, so a new path shows nothing and ScreenBounds is Rect.Empty
            // until Data is assigned.
            DataProperty = DependencyProperty.Register("Data", typeof(MapGeometry), typeof(MapPath), new PropertyMetadata(null, new PropertyChangedCallback(GeometryChangedHandler)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapPath), new FrameworkPropertyMetadata(typeof(MapPath)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPath"/> class.
        /// </summary>
        public MapPath()
        {
            Shape = new System.Windows.Shapes.Path();
            this.SetupEvents();
        }

        /// <summary>
        /// Gets or sets a collection of <see cref="MapGeometry">Map Geometry</see> objects.
        /// Combined together they form the geographical shape.
        /// </summary>
        public MapGeometry Data
        {
            get
            {
                return (MapGeometry)this.GetValue(DataProperty);
            }

            set
            {
                this.SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// Gets a rectangle that represents the bounds of the shape in screen coordinates.
        /// </summary>
        public override Rect ScreenBounds
        {
            get
            {
                // Both Data and its built Geometry are required; otherwise Rect.Empty is returned,
                // which PrepareShape turns into a zero size.
                if (this.Data != null && this.Data.Geometry != null)
                {
                    LocationRect bounds = this.GeographicalBounds;
                    // The map control is attached to the bounds before its Northwest and Southeast
                    // corners are converted to pixels.
                    bounds.MapControl = this.MapControl;
                    Point p1 = this.MapCanvas.GetPoint(bounds.Northwest);
                    Point p2 = this.MapCanvas.GetPoint(bounds.Southeast);
                    return new Rect(p1, p2);
                }

                return Rect.Empty;
            }
        }

        /// <summary>
        /// Moves the <see cref="MapShape"/> to the specified location.
        /// </summary>
        /// <param name="location">The new location of the map shape.</param>
        public override void MoveTo(Location location)
        {
            // The geometry moves itself; UpdateLocation then copies its new size and northwest
            // corner into this shape.
            this.Data.MoveTo(location);
            this.UpdateLocation();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal override void Dispose()
        {
            if (this.Data != null)
            {
                this.Data.Dispose();
                // Unsubscribing stops the released geometry from calling GeoGeometryBoundsChanged
                // on this path.
                this.Data.GeometryBoundsChanged -= this.GeoGeometryBoundsChanged;
            }
        }

        internal override void UpdateLocation()
        {
            if (this.Data != null)
            {
                this.GeoSize = this.Data.GeoSize;
                this.ShapeBasePoint = this.Data.Northwest;
                // Keeps the geometry's base point equal to the shape's, so both refer to the same
                // northwest corner.
                this.Data.ShapeBasePoint = this.ShapeBasePoint;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(MapPath));
        }

        /// <summary>
        /// Handles map changed notifications.
        /// </summary>
        /// <param name="oldMap">The old map.</param>
        /// <param name="newMap">The new map.</param>
        protected override void OnMapControlChanged(RadMap oldMap, RadMap newMap)
        {
            base.OnMapControlChanged(oldMap, newMap);
            // The geometry recomputes its location only when the path moves to a different,
            // non-null map and has data.
            if (oldMap != newMap && newMap != null && this.Data != null)
            {
                this.Data.UpdateLocation();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Size PrepareShape()
        {
            // SetScreenCoordinates runs before the MapControl check but does nothing itself when
            // the map control or canvas is missing.
            this.SetScreenCoordinates();
            this.PreprocessTransformation();
            if (this.MapControl != null)
            {
                this.SetShapeFillStroke();
                Rect bounds = this.ScreenBounds;
                if (!bounds.IsEmpty)
                {
                    return new Size(bounds.Width, bounds.Height);
                }
                else
                {
                    return new Size(0, 0);
                }
            }
            else
            {
                return new Size(0, 0);
            }
        }

        private static void GeometryChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPath path = source as MapPath;
            if (path != null)
            {
                MapGeometry oldGeometry = eventArgs.OldValue as MapGeometry;
                // The old geometry is detached first, so a replaced geometry no longer drives this
                // path's bounds.
                if (oldGeometry != null)
                {
                    // remove the geo bounds change event
                    oldGeometry.GeometryBoundsChanged -= path.GeoGeometryBoundsChanged;
                }

                MapGeometry newGeometry = eventArgs.NewValue as MapGeometry;
                if (newGeometry != null)
                {
                    // Update the shape bounds when geometry bounds are changed.
                    newGeometry.GeometryBoundsChanged += path.GeoGeometryBoundsChanged;
                }

                // Runs for every change, including a change to null, but OnGeometryChanged does
                // nothing without data.
                path.OnGeometryChanged();
            }
        }

        private void GeoGeometryBoundsChanged(object sender, EventArgs e)
        {
            // Only the geographic size and base point are refreshed here; the screen geometry is
            // rebuilt on the next PrepareShape or Data change.
            this.UpdateLocation();
        }

        private void OnGeometryChanged()
        {
            if (this.Data != null)
            {
                this.Data.UpdateLocation();
                this.SetScreenCoordinates();
            }
        }

        private void SetScreenCoordinates()
        {
            if (this.Data != null && this.MapControl != null && this.MapCanvas != null)
            {
                // Canvas and control are handed to the geometry before UpdateGeometry, which
                // builds the screen Geometry assigned below.
                this.Data.MapCanvas = this.MapCanvas;
                this.Data.MapControl = this.MapControl;
                this.Data.UpdateGeometry();
                System.Windows.Shapes.Path path = this.Shape as System.Windows.Shapes.Path;
                if (path != null)
                {
                    path.Data = this.Data.Geometry;
                }
            }
        }
    }
}
