using System;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents an <see cref="ClusterItem"/> object which has expanded state.
    /// </summary>
    public class ClusterItem : ClusterDataItem, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the <see cref="AutoCalculateBounds"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoCalculateBoundsProperty =
            DependencyProperty.Register("AutoCalculateBounds", typeof(bool), typeof(ClusterItem), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="Bounds"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BoundsProperty =
           DependencyPropertyExtensions.Register("Bounds", typeof(LocationRect), typeof(ClusterItem), new PropertyMetadata(default(LocationRect)));

        /// <summary>
        /// Identifies the <see cref="Center"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyPropertyExtensions.Register("Center", typeof(Location), typeof(ClusterItem), new PropertyMetadata(default(Location)));

        /// <summary>
        /// Identifies the <see cref="ClusterState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusterStateProperty =
            DependencyProperty.Register("ClusterState", typeof(ClusterState), typeof(ClusterItem), new PropertyMetadata(ClusterState.Collapsed, OnClusterStateChanged));

        private System.Collections.ObjectModel.ObservableCollection<ClusteredItem> items = new System.Collections.ObjectModel.ObservableCollection<ClusteredItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterItem"/> class.
        /// </summary>
        /// <param name="clusterData">The cluster data.</param>
        public ClusterItem(object clusterData)
            : base(clusterData)
        {
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a value indicating whether to expand the cluster automatically, if it has only one item.
        /// </summary>
        public bool AutoExpandWhenSingle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the behavior of <see cref="Bounds"/> property.
        /// If set to true, the bounds will be calculated automatically depening on 
        /// <see cref="ClusteredDataSource.ClusterItemGenerator"/>.
        /// If set to falls the Bounds property can be set manually by the user.
        /// </summary>
        public bool AutoCalculateBounds
        {
            get
            {
                return (bool)this.GetValue(AutoCalculateBoundsProperty);
            }
            set
            {
                this.SetValue(AutoCalculateBoundsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the bounds that shuould be covered by the cluster when expanded.
        /// </summary>
        public LocationRect Bounds
        {
            get
            {
                return (LocationRect)this.GetValue(BoundsProperty);
            }

            set
            {
                this.SetValue(BoundsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Location"/> that represents the center 
        /// of this <see cref="ClusterItem"/>.
        /// </summary>
        public Location Center
        {
            get
            {
                return (Location)this.GetValue(CenterProperty);
            }

            set
            {
                this.SetValue(CenterProperty, value);
            }
        }

        /// <summary>
        /// Gets the childred of the current <see cref="ClusterItem"/>.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> Children
        {
            get
            {
                // Projected lazily, so it reflects the current children each time it is
                // enumerated.
                return System.Linq.Enumerable.Select(this.Items, (item) => item.Data);
            }
        }

        /// <summary>
        /// Gets or sets the value that determines if the current <see cref="ClusterItem"/> is expanded or not.
        /// </summary>
        public ClusterState ClusterState
        {
            get
            {
                return (ClusterState)this.GetValue(ClusterStateProperty);
            }

            set
            {
                this.SetValue(ClusterStateProperty, value);
            }
        }

        /// <summary>
        /// Gets the items count in current <see cref="ClusterItem"/>.
        /// </summary>
        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to delete the current clusteritem if it becomes empty.
        /// </summary>
        public bool DeleteWhenEmpty { get; set; }

        /// <summary>
        /// Gets or sets the radius when expanded as polygon.
        /// </summary>
        public double ExpandRadius { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to hide itself when expanded.
        /// </summary>
        public bool HideExpanded { get; set; }

        /// <summary>
        /// Gets the children of this cluster.
        /// </summary>
        internal System.Collections.ObjectModel.ObservableCollection<ClusteredItem> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// Determines whether the specified data item contains in this cluster.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        public bool Contains(object dataItem)
        {
            var item = this.GetClusteredItem(dataItem);
            return item != null;
        }

        /// <summary>
        /// Add a clustered data item.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        internal void Add(ClusteredItem dataItem)
        {
            // Bounds only grow on Add. A location that is already inside them leaves them
            // unchanged.
            if (this.AutoCalculateBounds)
            {
                var location = this.DataSource.ClusterItemGenerator.GetLocationFromItem(dataItem.Data);
                if (!location.IsEmpty)
                {
                    var bounds = this.Bounds;
                    if (bounds.IsEmpty)
                    {
                        // A single point gets a tiny box around it, so the bounds are never
                        // zero-sized.
                        var padding = 0.0000001;
                        this.Bounds = new LocationRect(new Location(location.Latitude + padding, location.Longitude - padding), new Location(location.Latitude - padding, location.Longitude + padding));
                    }
                    else
                    {
                        if (!bounds.Contains(location))
                        {
                            // The box is widened to take in the new point. Example: north 10 plus
                            // a point at latitude 12 gives north 12.
                            var nextNorth = Math.Max(bounds.North, location.Latitude);
                            var nextWest = Math.Min(bounds.West, location.Longitude);
                            var nextSouth = Math.Min(bounds.South, location.Latitude);
                            var nextEast = Math.Max(bounds.East, location.Longitude);
                            this.Bounds = new LocationRect(new Location(nextNorth, nextWest), new Location(nextSouth, nextEast));
                        }
                    }
                }
            }

            this.items.Add(dataItem);
            this.OnPropertyChanged("Count");
        }

        /// <summary>
        /// Gets the clustered item containing the specified data item.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        internal ClusteredItem GetClusteredItem(object dataItem)
        {
            // Items are matched by reference, so equal but distinct data objects are not found.
            ClusteredItem item = this.items.Where(candidate => candidate != null && candidate.Data == dataItem).FirstOrDefault();
            return item;
        }

        /// <summary>
        /// Removes the specified data item.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        internal void Remove(object dataItem)
        {
            ClusteredItem item = this.GetClusteredItem(dataItem);
            if (item != null)
            {
                this.items.Remove(item);
                // Removing a point cannot shrink the bounds step by step, so they are computed
                // again from all remaining items.
                if (this.AutoCalculateBounds)
                {
                    this.CalculateBounds();
                }

                this.OnPropertyChanged("Count");
            }
        }

        private static void OnClusterStateChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            ClusterItem clusterItem = source as ClusterItem;
            if (clusterItem != null)
            {
                clusterItem.OnClusterStateChanged();
            }
        }

        private void CalculateBounds()
        {
            // nextNorth holds the running north-west corner and nextSouth the south-east corner.
            var nextNorth = Location.Empty;
            var nextSouth = Location.Empty;
            foreach (var item in this.items)
            {
                var location = this.DataSource.ClusterItemGenerator.GetLocationFromItem(item.Data);
                if (nextNorth.IsEmpty)
                {
                    nextNorth = location;
                }
                else
                {
                    nextNorth = new Location(Math.Max(nextNorth.Latitude, location.Latitude), Math.Min(nextNorth.Longitude, location.Longitude));
                }

                if (nextSouth.IsEmpty)
                {
                    nextSouth = location;
                }
                else
                {
                    nextSouth = new Location(Math.Min(nextSouth.Latitude, location.Latitude), Math.Max(nextSouth.Longitude, location.Longitude));
                }
            }

            // With no items, the bounds go back to the default empty rectangle.
            if (nextNorth.IsEmpty && nextSouth.IsEmpty)
            {
                this.Bounds = default(LocationRect);
            }
            else if (nextNorth == nextSouth)
            {
                var padding = 0.0000001;
                this.Bounds = new LocationRect(new Location(nextNorth.Latitude + padding, nextNorth.Longitude - padding), new Location(nextNorth.Latitude - padding, nextNorth.Longitude + padding));
            }
            else
            {
                this.Bounds = new LocationRect(nextNorth, nextSouth);
            }
        }

        private void OnClusterStateChanged()
        {
            var dataSource = this.DataSource;
            if (dataSource == null)
            {
                return;
            }

            if (this.ClusterState == ClusterState.Collapsed)
            {
                // Any state other than Collapsed counts as an expand. Only ExpandedToPolygon
                // places the children on a ring.
                dataSource.Collapse(this, false);
            }
            else
            {
                var expandToPolygon = this.ClusterState == ClusterState.ExpandedToPolygon;
                dataSource.Expand(this, false, expandToPolygon);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
