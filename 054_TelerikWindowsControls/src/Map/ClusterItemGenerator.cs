using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Allows you to control the behavior of the ClusteredDataSource
    /// </summary>
    public class ClusterItemGenerator : IClusterItemGenerator
    {
        private readonly DataMappingCollection dataMappings = new DataMappingCollection();
        /// <summary>
        /// Threshold in degrees for each zoom level; zoom level N reads index N - 1, so the 25
        /// entries cover zoom levels 1 to 25. Each entry is half the one before it. For example,
        /// zoom 1 allows 20 degrees, zoom 3 allows 5 and zoom 10 allows 0.037.
        /// </summary>
        private double[] closeDistance = new double[] { 20, 10, 5, 2.5, 1.25, 0.6, 0.3, 0.15, 0.075, 0.037, 0.018, 0.009, 0.0045, 0.0022, 0.0011, 0.00055, 0.00027, 0.000135, 0.0000670, 0.0000330, 0.0000160, 0.0000080, 0.0000040, 0.0000020, 0.0000010};

        /// <summary>
        /// Initializes a new instance of the ClusterItemGenerator class.
        /// </summary>
        public ClusterItemGenerator()
        {
            // Defaults copied into every cluster that CreateCluster builds; they match the
            // defaults stated on the properties.
            this.AutoExpandWhenSingle = true;
            this.DeleteWhenEmpty = true;
            this.ExpandRadius = 70;
            this.HideExpanded = true;            
        }

        /// <summary>
        /// Gets or sets a value indicating whether to auto expand the cluster if it has only one item.
        /// </summary>
        /// <value>If True, the cluster will be expanded in the foreground, otherwise it will be expanded according to ExpandDirection.</value>
        /// <default>True</default>
        public bool AutoExpandWhenSingle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the distance in degrees between two points, where each marker is considered unique. Please note that a grid of 25 zoom levels is available. 
        /// </summary>
        /// <value>The close distance for each zoom level, starting at zoom level 1.</value>
        public double[] CloseDistance
        {
            get
            {
                return this.closeDistance;
            }

            set
            {
                // The array is stored as given, with no length or null check.
                // IsItemInClusterRegion indexes it by zoomLevel - 1, so an array shorter than the
                // highest zoom level in use throws IndexOutOfRangeException there.
                this.closeDistance = value;               
            }
        }

        /// <summary>
        /// Gets the mapping colleciton.
        /// </summary>
        /// <value>The mapping collection.</value>
        public DataMappingCollection DataMappings
        {
            get
            {
                return this.dataMappings;
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether to delete a cluster if it has no items in it.
        /// </summary>
        /// <value>If True, empty clusters will be removed when collapsing ClusterItems.</value>
        /// <default>True</default>		
        public bool DeleteWhenEmpty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the radius to use when expanding ClusterItems.
        /// </summary>
        /// <value>The radius is relative to screen size (DIPs). Default value is 70</value>
        public double ExpandRadius
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a flag indicating whether to hide an expanded ClusterItem.
        /// </summary>
        /// <value>If True, expaned clusters will be hidden.</value>
        /// <default>True</default>			
        public bool HideExpanded
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a cluster item based on the specified item.
        /// </summary>
        /// <param name="center">The center location of the cluster.</param>
        /// <param name="item">The item to create a cluster based on. You can override this method to create a custom ClusterItem based on special logic.</param>
        /// <returns>The newly created cluster item.</returns>
        public virtual ClusterItem CreateCluster(Location center, object item)
        {
            // The item argument is not used here; it is there for overrides. The settings are
            // value types copied at creation, so changing them on the generator later does not
            // affect clusters already built.
            ClusterItem result = new ClusterItem(null)
            {
                AutoExpandWhenSingle = this.AutoExpandWhenSingle,
                Center = center,
                DeleteWhenEmpty = this.DeleteWhenEmpty,
                ExpandRadius = this.ExpandRadius,
                HideExpanded = this.HideExpanded
            };

            return result;
        }

        /// <summary>
        /// Gets the binding that will provide the location.
        /// </summary>
        /// <param name="dataItem">The item to get the location for.</param>
        /// <returns>The binding to use to retrieve the location.</returns>
        public virtual Binding GetBindingForLocation(object dataItem)
        {
            Binding result = null;
            if (this.dataMappings.Count > 0)
            {
                // Only the first mapping with ValueMember Location is used. Latitude or Longitude
                // mappings alone give no binding, so the method returns null.
                foreach (DataMapping mapping in this.dataMappings)
                {
                    if (mapping.ValueMember == DataMember.Location)
                    {
                        result = new Binding(mapping.FieldName);
                        result.Source = dataItem;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the location from an item.
        /// </summary>
        /// <param name="dataItem">The item to retreive the location from.</param>
        /// <returns>The location of the item.</returns>
        public virtual Location GetLocationFromItem(object dataItem)
        {
            Location loc = Location.Empty;
            
            // determine how to get the location
            if (this.dataMappings.Count > 0)
            {
                // Each matching mapping receives the location built by the mappings before it.
                foreach (DataMapping mapping in this.dataMappings)
                {
                    // latitude & longitude separately or together
                    if (mapping.ValueMember == DataMember.Location || mapping.ValueMember == DataMember.Latitude || mapping.ValueMember == DataMember.Longitude)
                    {
                        loc = InformationLayer.MapDataToLocation(dataItem, loc, mapping);
                    }
                }
            }

            // no mapping, check passed item is location or location can be converted
            if (loc.IsEmpty)
            {
                if (dataItem is Location)
                {
                    loc = (Location)dataItem;
                }
                else
                {
                    LocationConverter converter = new LocationConverter();
                    // A null dataItem that reaches this point throws NullReferenceException from
                    // GetType.
                    if (converter.CanConvertFrom(null, dataItem.GetType()))
                    {
                        loc = (Location)converter.ConvertFrom(dataItem);
                    }
                    else if (dataItem is DependencyObject)
                    {
                        loc = MapLayer.GetLocation(dataItem as DependencyObject);
                    }
                }
            }

            // This can still be Location.Empty if no source produced a location.
            return loc;
        }

        /// <summary>
        /// Determines if an item's location is within the region of a cluster.
        /// </summary>
        /// <param name="cluster">The cluster to check.</param>
        /// <param name="dataItem">The dataItem to check against.</param>
        /// <param name="zoomLevel">The current zoom level. This value can be used to determine the radius of a cluster based on zoom level.</param>
        /// <returns>True if the item is within the cluster, else false.</returns>
        public virtual bool IsItemInClusterRegion(ClusterItem cluster, object dataItem, int zoomLevel)
        {
            Location loc = this.GetLocationFromItem(dataItem);
            // The box spans from the cluster center to the item, so its GeoSize is the latitude
            // and longitude offset in degrees.
            LocationRect borderRect = new LocationRect(cluster.Center, loc);
            bool result = false;

            // A zoom level of zero or below never matches, so the item joins no cluster.
            if (zoomLevel > 0)
            {
                Size size = borderRect.GeoSize;
                // Both sides must be strictly below the threshold, so the region is a square box
                // and not a circle. For example, at zoom 3 (threshold 5) an item offset 4 degrees
                // by 6 degrees is outside the cluster.
                result = (size.Width < this.closeDistance[zoomLevel - 1] && borderRect.GeoSize.Height < this.closeDistance[zoomLevel - 1]);
            }

            return result;
        }
    }
}
