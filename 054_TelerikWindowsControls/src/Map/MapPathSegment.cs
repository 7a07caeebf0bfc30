namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Describes a segment within a <see cref="MapPath"/> figure that has position, size, direction, shape and other properties.
    /// </summary>
    public abstract class MapPathSegment : DependencyObject
    {
        /// <summary>
        /// Stays Location.Empty until something outside this class assigns it; while it is empty
        /// the UpdateSegment overrides leave the WPF segment untouched.
        /// </summary>
        private Location shapeBasePoint = Location.Empty;
        private Location northwest = Location.Empty;
        private Size geoSize = Size.Empty;
        /// <summary>
        /// The map control and canvas are held weakly, so a segment never keeps either alive; both
        /// getters return null once the target has been collected.
        /// </summary>
        private WeakReference mapControl;
        private WeakReference mapCanvas;

        /// <summary>
        /// Occurs when the object that represents the segment has changed.
        /// </summary>
        internal event EventHandler SegmentBoundsChanged;

        /// <summary>
        /// Gets the ending point (battom-right corner) of that the segment has in geo coordinates.
        /// </summary>
        internal abstract Location EndPoint { get; }

        /// <summary>
        /// Gets or sets the real size of the segment in geo units.
        /// </summary>
        internal Size GeoSize
        {
            get
            {
                return this.geoSize;
            }

            set
            {
                // The event fires on every assignment, including an unchanged value, because this
                // class does no equality check.
                this.geoSize = value;
                this.RaiseSegmentBoundsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the map canvas that is currently representing the segment.
        /// </summary>
        internal MapCanvas MapCanvas
        {
            get
            {
                // IsAlive is checked before Target, so a collected canvas reads as null instead of
                // throwing.
                if (this.mapCanvas != null && this.mapCanvas.IsAlive)
                { 
                    return this.mapCanvas.Target as MapCanvas;
                }

                return null;
            }

            set
            {
                // Assigning null drops the reference entirely instead of wrapping a null target.
                this.mapCanvas = value != null ? new WeakReference(value) : null;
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
                this.mapControl = value != null ? new WeakReference(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the northwest point of the segment.
        /// The northwest point is calculated from the start point of the segment and the all the points contained
        /// in the already drawn segments. The northwest point has the maximum latitude 
        /// and the minimum longitude from the all the points.
        /// </summary>
        internal Location Northwest
        {
            get
            {
                return this.northwest;
            }

            set
            {
                // Like GeoSize, this always raises SegmentBoundsChanged, so UpdateLocation raises
                // the event twice per call when a handler is attached.
                this.northwest = value;
                this.RaiseSegmentBoundsChanged();
            }
        }

        /// <summary>
        /// Gets or sets an object that represents the shape of the on this segment.
        /// </summary>
        internal System.Windows.Media.PathSegment PathSegment { get; set; }

        /// <summary>
        /// Gets or sets the Geo location used to calculate the shape on this segment.
        /// </summary>
        internal Location ShapeBasePoint
        {
            get
            {
                return this.shapeBasePoint;
            }

            set
            {
                // Unlike Northwest and GeoSize, this raises no event; a new base point takes
                // effect only on the next UpdateSegment.
                this.shapeBasePoint = value;
            }
        }

        /// <summary>
        /// Gets or sets the start point of this segment.
        /// </summary>
        internal Location StartPoint { get; set; }

        /// <summary>
        /// Calculates the real geo-size of the segment.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal abstract void CalculateGeoSize(Location startPoint);

        /// <summary>
        /// Calculates the northwest of the segment.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal abstract void CalculateNorthwest(Location startPoint);

        /// <summary>
        /// Shifts the location from the base location.
        /// </summary>
        /// <param name="shift">
        /// The distance of the shift in geo coordinates.
        /// </param>
        internal abstract void ShiftFromBase(Location shift);

        /// <summary>
        /// Updates the size and the northwest.
        /// </summary>
        internal void UpdateLocation()
        {
            // Northwest is computed before GeoSize, so handlers of the first bounds event see the
            // old size next to the new northwest.
            CalculateNorthwest(this.StartPoint);
            this.CalculateGeoSize(this.StartPoint);
        }

        /// <summary>
        /// Updates the segment.
        /// </summary>
        internal virtual void UpdateSegment()
        {
        }

        /// <summary>
        /// Proeprties changed handler.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        protected static void PropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPathSegment segment = source as MapPathSegment;
            if (segment != null)
            {
                // Every dependency property change recomputes the geo bounds and then rebuilds the
                // screen segment, in that order.
                segment.OnSegmentChanged();
            }
        }

        /// <summary>
        /// Calculates the northwest form the specified collection.
        /// </summary>
        /// <param name="locationCollection">
        /// The location collection.
        /// </param>
        protected void CalculateNorthwest(IEnumerable<Location> locationCollection)
        {
            // With an empty sequence the result stays Location.Empty and is still assigned to
            // Northwest.
            Location northwest = Location.Empty;
            foreach (Location location in locationCollection)
            {
                if (northwest.IsEmpty)
                {
                    northwest = location;
                }
                else
                {
                    // Northwest means the highest latitude and the lowest longitude; for example
                    // (10, 5) and (12, 8) give (12, 5).
                    northwest = new Location(Math.Max(northwest.Latitude, location.Latitude), Math.Min(northwest.Longitude, location.Longitude));
                }
            }

            this.Northwest = northwest;
        }

        /// <summary>
        /// Called when the segment changed.
        /// </summary>
        protected void OnSegmentChanged()
        {
            // Bounds are refreshed first so that UpdateSegment works from current geo data.
            this.UpdateLocation();
            this.UpdateSegment();
        }

        /// <summary>
        /// Raises the segment Bounds Changed.
        /// </summary>
        private void RaiseSegmentBoundsChanged()
        {
            // The handler is read twice here, so a handler removed between the check and the call
            // on another thread could throw.
            if (this.SegmentBoundsChanged != null)
            {
                this.SegmentBoundsChanged(this, EventArgs.Empty);
            }
        }
    } 
}
