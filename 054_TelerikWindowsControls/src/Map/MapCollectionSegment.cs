namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Windows;

    /// <summary>
    /// Defines a path segment from a collection of points.
    /// </summary>
    public abstract class MapCollectionSegment : MapPathSegment
    {
        /// <summary>
        /// The Points dependency property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(LocationCollection), typeof(MapCollectionSegment), new PropertyMetadata(PointsChangedHandler));

        /// <summary>
        /// Indicates whether the previous location shift was group composite operation.
        /// </summary>
        private bool groupOperation;

        /// <summary>
        /// Gets or sets the points collection.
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
        /// Gets the ending point (battom-right corner) of that the segment has in geo coordinates.
        /// </summary>
        internal override Location EndPoint
        {
            get
            {
                // A null or empty collection yields Location.Empty instead of throwing.
                if (this.Points != null && this.Points.Count > 0)
                {
                    return this.Points[this.Points.Count - 1];
                }
                else
                {
                    return Location.Empty;
                }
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
            if (this.Points != null && this.Points.Count > 0)
            {
                // The start point seeds the extremes, so it counts toward the bounding size as
                // well as toward the northwest.
                Location max = startPoint;
                Location min = startPoint;

                foreach (Location location in this.Points)
                {
                    max.Latitude = Math.Max(max.Latitude, location.Latitude);
                    max.Longitude = Math.Max(max.Longitude, location.Longitude);
                    min.Latitude = Math.Min(min.Latitude, location.Latitude);
                    min.Longitude = Math.Min(min.Longitude, location.Longitude);
                }

                this.GeoSize = new Size(Math.Abs(max.Longitude - min.Longitude), Math.Abs(max.Latitude - min.Latitude));
            }
            else
            {
                // With no points, GeoSize becomes Size.Empty, whose width and height are negative
                // infinity rather than zero.
                this.GeoSize = Size.Empty;
            }
        }

        /// <summary>
        /// Calculates the northwest of the segment.
        /// </summary>
        /// <param name="startPoint">
        /// The start point.
        /// </param>
        internal override void CalculateNorthwest(Location startPoint)
        {
            // With null Points, Northwest keeps its previous value; with an empty collection it
            // becomes the start point alone.
            if (this.Points != null)
            {
                // The points are copied first so that inserting the start point leaves the bound
                // collection unchanged.
                List<Location> locations = new List<Location>(this.Points);
                locations.Insert(0, startPoint);
                this.CalculateNorthwest(locations);
            }
        }

        /// <summary>
        /// Shifts the location from the base location.
        /// </summary>
        /// <param name="shift">
        /// The distance of the shift in geo coordinates.
        /// </param>
        internal override void ShiftFromBase(Location shift)
        {
            if (this.Points == null)
            {
                return;
            }

            this.groupOperation = true;
            // Each indexed assignment raises CollectionChanged, which the flag suppresses until
            // the loop ends.
            for (int i = 0; i < this.Points.Count; i++)
            {
                Location point = this.Points[i];
                Location newPoint = new Location(point.Latitude + shift.Latitude, this.Points[i].Longitude + shift.Longitude);
                this.Points[i] = newPoint;
            }

            this.groupOperation = false;
            // A single recalculation runs after every point has moved.
            this.OnSegmentChanged();
        }

        /// <summary>
        /// Points the changed handler.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        private static void PointsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapCollectionSegment segment = source as MapCollectionSegment;
            if (segment != null)
            {
                LocationCollection newLocationCollection = eventArgs.NewValue as LocationCollection;
                if (newLocationCollection != null)
                {
                    // The segment follows edits inside the collection as well as the replacement
                    // of the whole collection.
                    newLocationCollection.CollectionChanged += segment.PointsCollectionChanged;
                }

                LocationCollection oldLocationCollection = eventArgs.OldValue as LocationCollection;
                if (oldLocationCollection != null)
                {
                    // Unhooking the old collection stops it from keeping this segment alive and
                    // from triggering updates after it is replaced.
                    oldLocationCollection.CollectionChanged -= segment.PointsCollectionChanged;
                }

                // Replacing the collection counts as a segment change, so bounds and shape are
                // recalculated right away.
                PropertyChangedHandler(source, eventArgs);
            }
        }

        /// <summary>
        /// Points collection changed.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private void PointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // During ShiftFromBase the per-item notifications are ignored; ShiftFromBase makes one
            // update when it finishes.
            if (!this.groupOperation)
            {
                this.OnSegmentChanged();
            }
        }
    } 
}
