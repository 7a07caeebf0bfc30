namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Represents the data related to a cluster of objects.
    /// </summary>
    public class ClusterData : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private Location location = Location.Empty;
        private ClusterState clusterState;
        private HotSpot hotspot;
        /// <summary>
        /// ZIndex starts at int.MinValue, the same value DefaultPropertyAccessor returns when an
        /// item has no ZIndex.
        /// </summary>
        private int order = int.MinValue;
        private WeakReference visualizationLayer;
        private object data;
        private bool groupProcess;

        /// <summary>
        /// Keys use reference equality, so distinct data items that compare equal are still hosted
        /// separately.
        /// </summary>
        private Dictionary<object, MapObjectInfo> hostedItems = new Dictionary<object, MapObjectInfo>(new ReferenceEqualityComparer());

        /// <summary>
        /// Creates a new instance of the <see cref="ClusterData"/> class.
        /// </summary>
        public ClusterData()
        {
        }

        /// <summary>
        /// Gets or sets whether to expand a cluster when it has one item.
        /// </summary>
        public bool AutoExpandWhenSingle { get; set; }

        /// <summary>
        /// Gets or sets whether to recalculate the bounds of a cluster when an item is added/removed.
        /// </summary>
        public bool AutoCalculateBounds { get; set; }

        /// <summary>
        /// Gets the bounds of this cluster.
        /// </summary>
        public LocationRect Bounds { get; set; }

        /// <summary>
        /// Gets the items in this cluster.
        /// </summary>
        public IEnumerable<object> Children
        {
            get
            {
                return from item in this.hostedItems.Keys
                       select item;
            }
        }

        /// <summary>
        /// Gets or sets the current state of the cluster.
        /// </summary>
        public ClusterState ClusterState
        {
            get
            {
                return this.clusterState;
            }
            // Assigning a state always triggers Collapse/Expand on the layer, even when the state
            // has not changed. Layer is held weakly and may be null.
            set
            {
                this.clusterState = value;
                this.OnClusterStateChanged();
                this.OnPropertyChanged("ClusterState");
            }
        }

        /// <summary>
        /// Gets the number of items in this cluster.
        /// </summary>
        public int Count
        {
            get
            {
                return this.hostedItems.Count;
            }
        }

        /// <summary>
        /// Gets or sets the content related to this cluster.
        /// </summary>
        public object Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
                this.OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// Gets or sets whether the cluster will be removed when there are no items in it.
        /// </summary>
        public bool DeleteWhenEmpty { get; set; }

        /// <summary>
        /// Gets or sets the screen radius where the cluster is suddenly expanded. 
        /// If set to zero, the cluster will never be expanded upon map center change.
        /// </summary>
        public double ExpandRadius { get; set; }

        /// <summary>
        /// Gets or sets whether to hide the items in the cluster (when expanded) or not.
        /// </summary>
        public bool HideExpanded { get; set; }

        /// <summary>
        /// Gets or sets the hotspot for this cluster.
        /// </summary>
        public HotSpot Hotspot
        {
            get
            {
                return this.hotspot;
            }
            set
            {
                this.hotspot = value;
                this.OnPropertyChanged("Hotspot");
            }
        }

        /// <summary>
        /// Gets or sets the location of this cluster.
        /// </summary>
        public Location Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
                this.OnPropertyChanged("Location");
            }
        }

        /// <summary>
        /// Gets or sets the index of this cluster.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return this.order;
            }
            set
            {
                this.order = value;
                this.OnPropertyChanged("ZIndex");
            }
        }

        /// <summary>
        /// Gets the current items.
        /// </summary>
        internal Dictionary<object, MapObjectInfo> Items
        {
            get
            {
                return this.hostedItems;
            }
        }

        /// <summary>
        /// Gets or sets the layer hosting the cluster.
        /// </summary>
        internal VisualizationLayer Layer
        {
            get
            {
                if (this.visualizationLayer != null && this.visualizationLayer.IsAlive)
                {
                    return this.visualizationLayer.Target as VisualizationLayer;
                }
                return null;
            }
            set
            {
                // A weak reference, so a cluster does not keep its layer alive.
                this.visualizationLayer = value != null ? new WeakReference(value) : null;
            }
        }

        /// <summary>
        /// Adds a new item in the cluster.
        /// </summary>
        /// <param name="info">The item to add.</param>
        internal void Add(MapObjectInfo info)
        {
            // While grouping is in progress, bounds are not grown here; EndGroupProcessing
            // recalculates them once instead.
            if (this.AutoCalculateBounds && this.Layer != null && !this.groupProcess)
            {
                var location = this.Layer.GetLocationFromInfo(info);
                if (!location.IsEmpty)
                {
                    if (this.Bounds.IsEmpty)
                    {
                        // A single point gets a tiny box (±1e-7 degrees) so the bounds are not
                        // empty or zero-sized.
                        const double dif = 0.0000001;
                        this.Bounds = new LocationRect(new Location(location.Latitude + dif, location.Longitude - dif), new Location(location.Latitude - dif, location.Longitude + dif));
                    }
                    else
                    {
                        if (!this.Bounds.Contains(location))
                        {
                            // Grows the box to include the new point: north and east take the
                            // maximum, west and south the minimum. Longitude wrap-around is not
                            // taken into account.
                            var north = System.Math.Max(this.Bounds.North, location.Latitude);
                            var west = System.Math.Min(this.Bounds.West, location.Longitude);
                            var south = System.Math.Min(this.Bounds.South, location.Latitude);
                            var east = System.Math.Max(this.Bounds.East, location.Longitude);
                            this.Bounds = new LocationRect(new Location(north, west), new Location(south, east));
                        }
                    }
                }
            }

            // Dictionary.Add throws if the same Item object is added twice.
            this.hostedItems.Add(info.Item, info);
            if (!this.groupProcess)
            {
                this.OnPropertyChanged("Count");
            }
        }

        /// <summary>
        /// Disposes this cluster.
        /// </summary>
        internal void Dispose()
        {
            // Detaches every hosted item from this cluster before clearing, so no item still
            // points at a disposed cluster.
            foreach (var item in this.hostedItems.Values)
            {
                item.Cluster = null;
            }
            this.hostedItems.Clear();
            this.Layer = null;
        }

        /// <summary>
        /// Ends grouping processing of the cluster. Actions like bounds update will be performed.
        /// </summary>
        internal void EndGroupProcessing()
        {
            this.groupProcess = false;
            if (this.AutoCalculateBounds)
            {
                this.CalculateBounds();
            }

            // Raised unconditionally, so listeners see a single Count change after a batch.
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Removes an item from the cluster.
        /// </summary>
        /// <param name="info">The item to remove.</param>
        internal void Remove(MapObjectInfo info)
        {
            if (this.hostedItems.Keys.Contains(info.Item))
            {
                this.hostedItems.Remove(info.Item);
                if (!this.groupProcess)
                {
                    if (this.AutoCalculateBounds)
                    {
                        this.CalculateBounds();
                    }

                    this.OnPropertyChanged("Count");
                }
            }
        }

        /// <summary>
        /// Starts grouping processing of the cluster. No actions like bounds update will be performed.
        /// </summary>
        internal void StartGroupProcessing()
        {
            this.groupProcess = true;
        }

        /// <summary>
        /// Recomputes bounds from scratch over all items. No items give an empty rect, and a single
        /// distinct point gets the ±1e-7 degree box. Requires Layer to be non-null.
        /// </summary>
        private void CalculateBounds()
        {
            Location upperLeft = Location.Empty;
            Location lowerRight = Location.Empty;

            foreach (var mapInfo in this.hostedItems.Values)
            {
                var location = this.Layer.GetLocationFromInfo(mapInfo);
                if (upperLeft.IsEmpty)
                {
                    upperLeft = location;
                }
                else
                {
                    upperLeft = new Location(System.Math.Max(upperLeft.Latitude, location.Latitude), System.Math.Min(upperLeft.Longitude, location.Longitude));
                }

                if (lowerRight.IsEmpty)
                {
                    lowerRight = location;
                }
                else
                {
                    lowerRight = new Location(System.Math.Min(lowerRight.Latitude, location.Latitude), System.Math.Max(lowerRight.Longitude, location.Longitude));
                }
            }

            if (upperLeft.IsEmpty && lowerRight.IsEmpty)
            {
                this.Bounds = new LocationRect();
            }
            else if (upperLeft == lowerRight)
            {
                const double dif = 0.0000001;
                this.Bounds = new LocationRect(new Location(upperLeft.Latitude + dif, upperLeft.Longitude - dif), new Location(upperLeft.Latitude - dif, upperLeft.Longitude + dif));
            }
            else
            {
                this.Bounds = new LocationRect(upperLeft, lowerRight);
            }
        }

        private void OnClusterStateChanged()
        {
            var layer = this.Layer;
            if (layer == null)
            {
                return;
            }

            switch (this.ClusterState)
            {
                case ClusterState.Collapsed:
                    layer.Collapse(this);
                    break;
                case ClusterState.Expanded:
                    layer.Expand(this, false);
                    break;
                case ClusterState.ExpandedToPolygon:
                    layer.Expand(this, true);
                    break;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
