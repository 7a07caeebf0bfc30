/*
 * Contract for clustering raw data items: it creates ClusterItem objects, reads an item's location
 * either directly or as a WPF Binding, and tests cluster membership at a zoom level.
 */
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    public interface IClusterItemGenerator
    {
        ClusterItem CreateCluster(Location center, object item);

        Binding GetBindingForLocation(object dataItem);

        Location GetLocationFromItem(object dataItem);

        bool IsItemInClusterRegion(ClusterItem cluster, object dataItem, int zoomLevel);
    }
}
