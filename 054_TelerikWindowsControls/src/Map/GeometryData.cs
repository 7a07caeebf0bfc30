using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for a Geometry object.
    /// </summary>
    public abstract class GeometryData : INotifyPropertyChanged
    {
        #region Private members

        private Location northwest = Location.Empty;
        private Size geoSize = Size.Empty;
        private Location shapeBasePoint = Location.Empty;
        private bool refreshingGeoBounds;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the GeometryData class.
        /// </summary>
        protected GeometryData()
        {
            // This is true at construction, so the first GeoSize or Northwest assignment raises
            // GeometryBoundsChanged even when the value is equal to the default.
            this.ForceGeometryBoundsChanged = true;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        internal event EventHandler GeometryBoundsChanged;

        #endregion

        #region Properties

        internal Size GeoSize
        {
            get
            {
                return this.geoSize;
            }

            set
            {
                Size oldValue = this.geoSize;
                this.geoSize = value;
                // The event is raised when the value changes, or once on request through
                // ForceGeometryBoundsChanged.
                if (oldValue != value || this.ForceGeometryBoundsChanged)
                {
                    this.RaiseGeometryBoundsChanged();
                }

                this.OnPropertyChanged("GeoSize");
            }
        }

        internal Location Northwest
        {
            get
            {
                return this.northwest;
            }

            set
            {
                Location oldValue = this.northwest;
                this.northwest = value;
                if (oldValue != value || this.ForceGeometryBoundsChanged)
                {
                    this.RaiseGeometryBoundsChanged();
                }
            }
        }

        internal Location ShapeBasePoint
        {
            get
            {
                return this.shapeBasePoint;
            }

            set
            {
                this.shapeBasePoint = value;
                this.OnShapeBasePointChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if a GeometryBoundsChanged event should be raised when next setting the
        /// GeoSize or Northwest properties. This is raised automatically when either property is set to a new value.
        /// </summary>
        protected bool ForceGeometryBoundsChanged { get; set; }

        /// <summary>
        /// Gets if the BeginInit method is called.
        /// </summary>
        protected bool InitStarted { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initiates initialization block of code.
        /// </summary>
        public void BeginInit()
        {
            this.InitStarted = true;
        }

        /// <summary>
        /// Completes initialization block of code.
        /// </summary>
        public void EndInit()
        {
            this.InitStarted = false;
            this.UpdateGeoBounds();
        }

        #endregion

        #region Internal Methods

        internal virtual void Dispose()
        {
        }

        internal void MoveTo(Location location)
        {
            // The shape moves relative to ShapeBasePoint when it is set and relative to Northwest
            // otherwise. For example, a base of (10, 20) moved to (12, 25) shifts by (2, 5).
            var oldBasePoint = (this.ShapeBasePoint.IsEmpty) ? this.Northwest : this.ShapeBasePoint;
            var shift = new Location(
                location.Latitude - oldBasePoint.Latitude, 
                location.Longitude - oldBasePoint.Longitude);
            this.ShiftFromBase(shift);
        }

        internal virtual void ShiftFromBase(Location shift)
        {
        }

        internal abstract void CalculateLogicalCoordinates(ISpatialReference spatialReference);

        internal abstract void UpdateGeoBounds();

        /// <summary>
        /// This is skipped between BeginInit and EndInit, and a guard flag blocks re-entry while
        /// bounds changes recompute parents or children.
        /// </summary>
        internal void RefreshGeoBounds()
        {
            if (!this.InitStarted && !this.refreshingGeoBounds)
            {
                this.refreshingGeoBounds = true;
                this.UpdateGeoBounds();
                this.refreshingGeoBounds = false;
            }
        }

        internal abstract string GetScreenGeometry(
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when a property that marks the geometry as changed is changed.
        /// </summary>
        protected virtual void OnGeometryChanged()
        {
            this.RefreshGeoBounds();
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Called when the ShapeBasePoint is changed.
        /// </summary>
        protected virtual void OnShapeBasePointChanged()
        {
        }

        #endregion

        #region Private Methods

        private void RaiseGeometryBoundsChanged()
        {
            if (this.GeometryBoundsChanged != null)
            {
                // The force flag is cleared only when a handler exists, so a forced raise waits
                // until something subscribes.
                this.ForceGeometryBoundsChanged = false;
                this.GeometryBoundsChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
