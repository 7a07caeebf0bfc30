/*
 * Base for segments of a map path. Each segment keeps a start location and reports its geographic
 * bounds as a Northwest corner and a GeoSize. Setting StartPoint or calling OnSegmentChanged
 * recomputes those bounds through the subclass's abstract methods and raises SegmentBoundsChanged.
 * Between BeginInit and EndInit this is skipped, and EndInit then recomputes once. Subclasses also
 * project their points to logical space and append their screen path data to a shared
 * StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public abstract class PathSegmentData : INotifyPropertyChanged
    {
        private Location startPoint;

        /// <summary>
        /// Gets the shape base point;
        /// </summary>
        internal Location ShapeBasePoint { get; set; } = Location.Empty;
        internal Location Northwest { get; set; } = Location.Empty;
        internal Size GeoSize { get; set; } = Size.Empty;
        
        internal abstract Location EndPoint { get; }
        internal Location StartPoint
        {
            get
            {
                return this.startPoint;
            }
            set
            {
                this.startPoint = value;
                // Every start point change recomputes bounds and raises SegmentBoundsChanged,
                // unless initialization is in progress.
                this.UpdateGeoBounds();
            }
        }

        protected bool InitStarted { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        internal event EventHandler SegmentBoundsChanged;

        internal abstract void CalculateGeoSize(Location point);

        internal abstract void CalculateNorthwest(Location point);

        internal abstract void ShiftFromBase(Location shift);

        internal abstract void CalculateLogicalCoordinates(ISpatialReference spatialReference);

        internal abstract void BuildScreenGeometry(StringBuilder builder, LogicalToScreenParameters logicalToScreenParameters, Point basePoint);

        public void BeginInit()
        {
            this.InitStarted = true;
        }

        public void EndInit()
        {
            // InitStarted is cleared first; UpdateGeoBounds is a no-op while it is set.
            this.InitStarted = false;
            this.UpdateGeoBounds();
        }

        protected void UpdateGeoBounds()
        {
            if (!this.InitStarted)
            {
                // Northwest and GeoSize are computed from the start point before listeners are
                // told the bounds changed.
                this.CalculateNorthwest(this.StartPoint);
                this.CalculateGeoSize(this.StartPoint);
                this.RaiseSegmentBoundsChanged();
            }
        }

        protected void CalculateNorthwest(IEnumerable<Location> locationCollection)
        {
            var northwest = Location.Empty;

            foreach (var point in locationCollection)
            {
                // The result takes the largest latitude and the smallest longitude. For example,
                // (10, 5) and (12, 7) give (12, 5), and an empty collection leaves Northwest
                // empty.
                if (northwest.IsEmpty)
                    northwest = point;
                else
                    northwest = new Location(Math.Max(northwest.Latitude, point.Latitude),
                                             Math.Min(northwest.Longitude, point.Longitude));
            }

            this.Northwest = northwest;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Subclasses call this after changing their own points, which runs the same bounds update
        /// as a StartPoint change.
        /// </summary>
        protected void OnSegmentChanged() 
        {
            this.UpdateGeoBounds();
        }

        private void RaiseSegmentBoundsChanged()
        {
            if (this.SegmentBoundsChanged != null)
            {
                this.SegmentBoundsChanged(this, EventArgs.Empty);
            }
        }
    }
}
