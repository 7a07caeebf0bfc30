namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a cluster in the map environment.
    /// </summary>
    public class Cluster : MapObjectInfo
    {
        /// <summary>
        /// Creates a new instance of the <see cref="Cluster"/> class.
        /// </summary>
        /// <param name="item">The data for the cluster.</param>
        /// <param name="container">The container that holds the cluster.</param>
        public Cluster(ClusterData item, System.Windows.DependencyObject container)
            : base(item, container)
        {
        }

        /// <summary>
        /// Disposes this cluster.
        /// </summary>
        public override void Dispose()
        {
            // Releases the cluster's data first, which detaches every hosted item from this
            // cluster.
            ClusterData data = this.Item as ClusterData;
            if (data != null)
            {
                data.Dispose();
            }
            base.Dispose();
        }
    }
}
