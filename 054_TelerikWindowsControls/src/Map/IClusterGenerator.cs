/*
 * Contract for clustering on a VisualizationLayer: it creates cluster data around a center
 * location, tests whether an item belongs to a cluster at a zoom level, and decides whether a
 * cluster must be regenerated.
 */
namespace Telerik.Windows.Controls.Map
{
    public interface IClusterGenerator
    {
        VisualizationLayer Layer
        {
            get;
            set;
        }

        ClusterData CreateCluster(Location center, object item);

        bool IsItemInClusterRegion(ClusterData cluster, MapObjectInfo info, int zoomLevel);

        bool RegenerationNeeded(ClusterData cluster, int zoomLevel);
    }
}
