/*
 * Shared base for path segments made of a list of geographic points. Each subclass supplies the
 * command letter through StartPrefix. Assigning Points moves the CollectionChanged subscription to
 * the new list and recomputes bounds, and later edits inside the list call OnSegmentChanged.
 * CalculateLogicalCoordinates projects every point into a cached list, and BuildScreenGeometry
 * turns that list into pixel markup; both take a lock on the cached list. ShiftFromBase moves all
 * points while holding back the per-item change notifications until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides a base class for PolyLineSegmentData, PolyQuadraticBezierSegmentData and PolyBezierSegmentData classes.
    /// </summary>
    public abstract class CollectionSegmentData : PathSegmentData
    {
        #region Private members
        private LocationCollection points;
        /// <summary>
        /// Projected copy of Points. It is created lazily, rebuilt as a whole on each
        /// CalculateLogicalCoordinates, and doubles as the lock object for both the writer and the
        /// reader.
        /// </summary>
        private Collection<Point> logicalPoints;
        /// <summary>
        /// True while ShiftFromBase rewrites the points, so PointsCollectionChanged ignores each
        /// single replacement.
        /// </summary>
        private bool groupOperation;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a collection of geographic coordinates of the segment.
        /// </summary>
        public LocationCollection Points
        {
            get
            {
                return this.points;
            }

            set
            {
                LocationCollection oldValue = this.points;
                // Reassigning the same instance does nothing, so the handler is not attached to it
                // a second time.
                if (oldValue != value)
                {
                    this.points = value;
                    this.OnPointsChanged(oldValue, this.points);
                    this.OnPropertyChanged("Points");
                }
            }
        }

        internal override Location EndPoint
        {
            get
            {
                // Null or empty Points yields Location.Empty rather than throwing.
                if (this.Points != null && this.Points.Count > 0)
                {
                    return this.Points[this.Points.Count - 1];
                }

                return Location.Empty;
            }
        }
        #endregion

        #region Internal methods
        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            if (this.Points != null)
            {
                Point p;
                // When Points is null, the cached list is left as it was.
                if (this.logicalPoints == null)
                {
                    this.logicalPoints = new Collection<Point>();
                }

                // Clearing and refilling under the lock keeps BuildScreenGeometry from reading a
                // half-built list.
                lock (this.logicalPoints)
                {
                    this.logicalPoints.Clear();
                    foreach (Location l in this.Points)
                    {
                        p = spatialReference.GeographicToLogical(l);
                        this.logicalPoints.Add(p);
                    }
                }
            }
        }

        internal override void BuildScreenGeometry(
            StringBuilder builder, 
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint)
        {
            // Nothing is written when there are no projected points, not even the command letter.
            if (this.logicalPoints != null && this.logicalPoints.Count > 0)
            {
                lock (this.logicalPoints)
                {
                    // The first point follows the command letter directly and is always written,
                    // with a space after it.
                    builder.Append(this.StartPrefix);
                    Point p = this.logicalPoints[0];
                    Point pixel = MapMathHelper.LogicalToPixel(logicalToScreenParameters, p);
                    pixel = new Point(pixel.X - basePoint.X, pixel.Y - basePoint.Y);
                    builder.Append(pixel.ToString(CultureInfo.InvariantCulture));
                    builder.Append(" ");

                    if (this.logicalPoints.Count > 1)
                    {
                        Point prevPixel = basePoint;
                        bool isFirstSkip = true;
                        for (int i = 1; i < this.logicalPoints.Count; i++)
                        {
                            p = this.logicalPoints[i];
                            pixel = MapMathHelper.LogicalToPixel(logicalToScreenParameters, p);
                            pixel = new Point(pixel.X - basePoint.X, pixel.Y - basePoint.Y);

                            // The point at index 1 is always written. After it, a point is written
                            // only if its rounded pixel differs from the last written one. For
                            // example, pixels (10.2, 5.4) then (10.4, 5.1) both round to (10, 5),
                            // so the second is dropped. No space follows the last point.
                            if (isFirstSkip)
                            {
                                isFirstSkip = false;
                                prevPixel = new Point(Math.Round(pixel.X), Math.Round(pixel.Y));
                                builder.Append(pixel.ToString(CultureInfo.InvariantCulture));
                            }
                            else if (Math.Round(pixel.X) != prevPixel.X || Math.Round(pixel.Y) != prevPixel.Y)
                            {
                                builder.Append(" ");
                                builder.Append(pixel.ToString(CultureInfo.InvariantCulture));
                                prevPixel = new Point(Math.Round(pixel.X), Math.Round(pixel.Y));
                            }
                        }
                    }
                }
            }
        }

        internal override void CalculateGeoSize(Location startPoint)
        {
            // Bounding box of the start point and every listed point. With no points, GeoSize
            // becomes Size.Empty instead.
            if (this.Points != null && this.Points.Count > 0)
            {
                Location max = startPoint;
                Location min = startPoint;
                foreach (Location point in this.Points)
                {
                    max.Latitude = Math.Max(max.Latitude, point.Latitude);
                    max.Longitude = Math.Max(max.Longitude, point.Longitude);
                    min.Latitude = Math.Min(min.Latitude, point.Latitude);
                    min.Longitude = Math.Min(min.Longitude, point.Longitude);
                }

                this.GeoSize = new Size(Math.Abs(max.Longitude - min.Longitude), Math.Abs(max.Latitude - min.Latitude));
            }
            else
            {
                this.GeoSize = Size.Empty;
            }
        }

        internal override void CalculateNorthwest(Location startPoint)
        {
            if (this.Points != null)
            {
                // A copy is made so the start point can be put first without changing Points.
                List<Location> locations = new List<Location>(this.Points);
                locations.Insert(0, startPoint);
                this.CalculateNorthwest(locations);
            }
        }

        internal override void ShiftFromBase(Location shift)
        {
            if (this.Points == null)
            {
                return;
            }

            // Each indexed write can raise CollectionChanged. The flag stops each write from
            // calling OnSegmentChanged, and a single call follows the loop.
            this.groupOperation = true;
            for (int pointIndex = 0; pointIndex < this.Points.Count; pointIndex++)
            {
                Location temp;
                Location currentLocation = this.Points[pointIndex];
                temp = new Location(
                    currentLocation.Latitude + shift.Latitude, 
                    this.Points[pointIndex].Longitude + shift.Longitude);
                this.Points[pointIndex] = temp;
            }

            this.groupOperation = false;
            this.OnSegmentChanged();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The handler comes off the old list before it goes on the new one, so a replaced list no
        /// longer reports changes here.
        /// </summary>
        private void OnPointsChanged(LocationCollection oldValue, LocationCollection newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= this.PointsCollectionChanged;
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += this.PointsCollectionChanged;
            }

            // Bounds are recomputed through UpdateGeoBounds directly, without the init and
            // re-entry checks of RefreshGeoBounds.
            this.UpdateGeoBounds();
        }

        private void PointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!this.groupOperation)
            {
                this.OnSegmentChanged();
            }
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Command letter written before the first point. PolyBezierSegmentData returns C and
        /// PolyQuadraticBezierSegmentData returns Q.
        /// </summary>
        internal abstract string StartPrefix { get; }
        #endregion
    }
}
