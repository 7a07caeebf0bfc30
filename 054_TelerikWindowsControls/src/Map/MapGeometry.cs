namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Defines a geometrical presentation of a map shapes like <see cref="MapEllipseGeometry"/>, <see cref="MapGeometryGroup"/>.
    /// </summary>
    public class MapGeometry : Freezable
    {
        /// <summary>
        /// The Transform dependency property.
        /// </summary>
        public static readonly DependencyProperty TransformProperty =
            DependencyProperty.Register("Transform", typeof(Transform), typeof(MapGeometry), new PropertyMetadata(null, TransformChangedHandler));

        /// <summary>
        /// Stores the northwest.
        /// </summary>
        private Location northwest = Location.Empty;

        /// <summary>
        /// Stores the size.
        /// </summary>
        private Size geoSize = Size.Empty;

        /// <summary>
        /// Stores the shape.
        /// </summary>
        private Location shapeBasePoint = Location.Empty;

        /// <summary>
        /// Stores the weak reference to map control.
        /// </summary>
        private WeakReference mapControl;

        /// <summary>
        /// Stores the weak reference to canvas.
        /// </summary>
        private WeakReference mapCanvas;

        /// <summary>
        /// While this is true every assignment of Northwest or GeoSize raises the event even
        /// without a change; it becomes false the first time a handler actually receives the event.
        /// </summary>
        private bool forceGeometryBoundsChanged = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapGeometry" /> class.
        /// </summary>
        public MapGeometry()
        {
        }

        /// <summary>
        /// Occurs when the Geometry has changed.
        /// </summary>
        internal event EventHandler GeometryBoundsChanged;

        /// <summary>
        /// Gets or sets a Transform that is applied to this geometry before it is rendered or are used for hit testing.
        /// </summary>
        public Transform Transform
        {
            get
            {
                return (Transform)this.GetValue(TransformProperty);
            }

            set
            {
                this.SetValue(TransformProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets an object that represents the system geometry of the shape.
        /// </summary>
        internal Geometry Geometry { get; set; }

        /// <summary>
        /// Gets or sets the real size of the geometry in geo units.
        /// </summary>
        internal Size GeoSize
        {
            get
            {
                return this.geoSize;
            }

            set
            {
                Size oldGeoSize = this.geoSize;
                this.geoSize = value;
                // After the first delivered event only real changes are reported, so setting the
                // same size again is ignored.
                if (oldGeoSize != value || this.forceGeometryBoundsChanged == true)
                {
                    this.RaiseGeometryBoundsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the map canvas that is currently representing the geometry.
        /// </summary>
        internal MapCanvas MapCanvas
        {
            get
            {
                if (this.mapCanvas != null && this.mapCanvas.IsAlive)
                {
                    return this.mapCanvas.Target as MapCanvas;
                }

                return null;
            }

            set
            {
                this.mapCanvas = value != null ? new WeakReference(value) : null;
                // Clearing the canvas disposes the geometry, which in a group unhooks and clears
                // all of its children.
                if (value == null)
                {
                    this.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets or sets the map control.
        /// </summary>
        internal RadMap MapControl
        {
            get
            {
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    return this.mapControl.Target as RadMap;
                }

                return null;
            }

            set
            {
                // The previous map is read before it is overwritten, so the old and new maps can
                // be compared.
                RadMap mapControl = null;
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    mapControl = this.mapControl.Target as RadMap;
                }

                this.mapControl = value != null ? new WeakReference(value) : null;
                if (this.mapControl != null)
                {
                    // Bounds are recalculated only when the map actually changes, because ellipse
                    // bounds depend on the map's latitude and longitude conversion; assigning null
                    // never triggers it.
                    if (mapControl != this.mapControl.Target)
                    {
                        this.UpdateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the northwest of the geometry.
        /// The northwest is calculated from the all the points contained
        /// in the geometry. The northwest has the maximum latitude 
        /// and the minimum longitude from these points.
        /// </summary>
        internal Location Northwest
        {
            get
            {
                return this.northwest;
            }

            set
            {
                Location oldNortwest = this.northwest;
                this.northwest = value;
                // An unchanged northwest is ignored once a handler has already received a bounds
                // event.
                if (oldNortwest != value || this.forceGeometryBoundsChanged == true)
                {
                    this.RaiseGeometryBoundsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Geo location used to calculate the shape of the geometry.
        /// </summary>
        internal Location ShapeBasePoint
        {
            get
            {
                return this.shapeBasePoint;
            }

            set
            {
                this.shapeBasePoint = value;
                // Derived types pass the base point on, for example a group passing it to its
                // children.
                this.OnShapeBasePointChanged();
            }
        }

        /// <summary>
        /// Disposes the geometry.
        /// </summary>
        internal virtual void Dispose()
        {
        }

        /// <summary>
        /// Moves to the specified location.
        /// </summary>
        /// <param name="location">
        /// The location that needs to be projected.
        /// </param>
        internal void MoveTo(Location location)
        {
            // Without a base point the northwest corner is used as the anchor, so MoveTo places
            // that corner at the target location.
            Location basePoint = this.ShapeBasePoint.IsEmpty ? this.Northwest : this.ShapeBasePoint;
            // For example, moving from a base of (10, 5) to (12, 3) gives a shift of (2, -2),
            // which is added to every point.
            Location shift = new Location(location.Latitude - basePoint.Latitude, location.Longitude - basePoint.Longitude);
            this.ShiftFromBase(shift);
        }

        /// <summary>
        /// Shifts the location from base.
        /// </summary>
        /// <param name="shift">
        /// The shift.
        /// </param>
        internal virtual void ShiftFromBase(Location shift)
        {
        }

        /// <summary>
        /// Updates the geometry.
        /// </summary>
        internal virtual void UpdateGeometry()
        {
        }

        /// <summary>
        /// Updates the location.
        /// </summary>
        internal virtual void UpdateLocation()
        {
        }

        /// <summary>
        /// Geometry changed handler.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        protected static void PropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapGeometry geometry = source as MapGeometry;
            if (geometry != null)
            {
                geometry.OnGeometryChanged();
            }
        }

        /// <summary>
        /// Creates a new Freezable instance.
        /// </summary>
        /// <returns>A newly created freezable. The value of its IsFrozen property is false.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new MapGeometry();
        }

        /// <summary>
        /// Gets the shift.
        /// </summary>
        /// <returns>
        /// The shift.
        /// </returns>
        protected Point GetShift()
        {
            Point shiftVector = new Point(0, 0);

            // A zero shift is returned when no base point is set; otherwise this is the pixel
            // offset from the base point to the northwest corner.
            if (!this.ShapeBasePoint.IsEmpty)
            {
                // This requires MapCanvas to be non-null whenever ShapeBasePoint is set.
                Point nwPoint = this.MapCanvas.GetPoint(this.Northwest);
                Point basePoint = this.MapCanvas.GetPoint(this.ShapeBasePoint);
                shiftVector = new Point(nwPoint.X - basePoint.X, nwPoint.Y - basePoint.Y);
            }

            return shiftVector;
        }

        /// <summary>
        /// Called when the geometry has changed.
        /// </summary>
        protected virtual void OnGeometryChanged()
        {
            // Bounds are updated before the geometry is rebuilt, so the drawing uses the current
            // northwest.
            this.UpdateLocation();
            this.UpdateGeometry();
        }

        /// <summary>
        /// Called when the shape base point has changed.
        /// </summary>
        protected virtual void OnShapeBasePointChanged()
        {
        }

        /// <summary>
        /// Called when the transform has changed.
        /// </summary>
        protected virtual void OnTransformChanged()
        {
            if (this.Geometry != null)
            {
                // Geometry can be null in the base class, so the transform is only applied once a
                // derived type has created one.
                this.Geometry.Transform = this.Transform;
            }
        }

        /// <summary>
        /// Transform changed handler.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        private static void TransformChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapGeometry geometry = source as MapGeometry;
            if (geometry != null)
            {
                geometry.OnTransformChanged();
            }
        }

        /// <summary>
        /// Raises the geometry bounds changed.
        /// </summary>
        private void RaiseGeometryBoundsChanged()
        {
            if (this.GeometryBoundsChanged != null)
            {
                // The force flag is cleared only when a handler exists, so a geometry without
                // listeners reports its first bounds to the first listener that attaches.
                this.forceGeometryBoundsChanged = false;
                this.GeometryBoundsChanged(this, EventArgs.Empty);
            }
        }
    }
}
