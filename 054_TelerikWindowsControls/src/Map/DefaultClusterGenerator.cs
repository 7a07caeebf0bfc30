namespace Telerik.Windows.Controls.Map
{
    using System;

    /// <summary>
    /// Represents the default cluster generator for the map.
    /// </summary>
    public class DefaultClusterGenerator : IClusterGenerator
    {
        private WeakReference visualizationLayer;

        /// <summary>
        /// Index n-1 gives the maximum latitude/longitude difference, in degrees, for grouping at
        /// zoom level n. Each step roughly halves the previous one, matching how the map scale
        /// doubles per zoom level.
        /// </summary>
        private double[] closeDistance = new double[]
            {
                20,
                10,
                5,
                2.5,
                1.25,
                0.6,
                0.3,
                0.15,
                0.075,
                0.037,
                0.018,
                0.009,
                0.0045,
                0.0022,
                0.0011,
                0.00055,
                0.00027,
                0.000135,
                0.000067,
                0.000033,
                0.000016,
                0.000008,
                0.000004,
                0.000002,
                0.000001
            };

        /// <summary>
        /// Creates a new instance of the <see cref="DefaultClusterGenerator"/> class.
        /// </summary>
        public DefaultClusterGenerator()
        {
            this.AutoExpandWhenSingle = true;
            this.DeleteWhenEmpty = true;
            // The default radius is 70 screen units; per the property docs, 0 turns off expansion
            // when the map center changes.
            this.ExpandRadius = 70;
            this.HideExpanded = true;
        }

        /// <summary>
        /// Gets or sets whether to expand a cluster when it has one item.
        /// </summary>
        public bool AutoExpandWhenSingle { get; set; }

        /// <summary>
        /// Gets or sets the predefined distances for zoom levels.
        /// </summary>
        public double[] CloseDistance
        {
            get
            {
                return this.closeDistance;
            }
            set
            {
                this.closeDistance = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the cluster will be removed when it is empty.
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
        /// Gets the layer with which this object is associated.
        /// </summary>
        public VisualizationLayer Layer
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
                this.visualizationLayer = value != null ? new WeakReference(value) : null;
            }
        }

        /// <summary>
        /// Creates a new cluster.
        /// </summary>
        /// <param name="center">The center location of the new cluster.</param>
        /// <param name="item">The item.</param>
        /// <returns>The new cluster.</returns>
        public virtual ClusterData CreateCluster(Location center, object item)
        {
            // Each new cluster copies the generator's current settings; changing the generator
            // later does not affect clusters already created.
            return new ClusterData
            {
                AutoExpandWhenSingle = this.AutoExpandWhenSingle,
                DeleteWhenEmpty = this.DeleteWhenEmpty,
                ExpandRadius = this.ExpandRadius,
                HideExpanded = this.HideExpanded,
                Layer = this.Layer,
                Location = center,
            };
        }

        /// <summary>
        /// Determines whether an item can be placed in the specified cluster.
        /// </summary>
        /// <param name="cluster">The other cluster to compare.</param>
        /// <param name="info">The item to check.</param>
        /// <param name="zoomLevel">The map zoom level.</param>
        /// <returns>True - if the item can be part of the other cluster, otherwise False.</returns>
        public virtual bool IsItemInClusterRegion(ClusterData cluster, MapObjectInfo info, int zoomLevel)
        {
            var location = this.Layer.GetLocationFromInfo(info);

            bool inRegion = false;
            // Zoom level 0 or below never groups anything. Levels beyond the CloseDistance length
            // throw IndexOutOfRangeException.
            if (zoomLevel > 0)
            {
                var distanceLng = System.Math.Abs(cluster.Location.Longitude - location.Longitude);
                var distanceLat = System.Math.Abs(cluster.Location.Latitude - location.Latitude);

                // The region is a square in degrees rather than a true distance. For example, at
                // zoom 3 an item 4 degrees away in both directions is within 5 and joins the
                // cluster.
                inRegion = distanceLng < this.closeDistance[zoomLevel - 1] && distanceLat < this.closeDistance[zoomLevel - 1];
            }

            return inRegion;
        }

        /// <summary>
        /// Determines whether a cluster needs to be checked if it should become separate clusters during cluster generation.
        /// </summary>
        /// <param name="cluster">The cluster to check.</param>
        /// <param name="zoomLevel">The map zoom level.</param>
        /// <returns>True - if generation is needed, otherwise False.</returns>
        public virtual bool RegenerationNeeded(ClusterData cluster, int zoomLevel)
        {
            return true;
        }
    }
}
