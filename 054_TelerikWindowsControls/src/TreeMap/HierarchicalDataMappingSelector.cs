namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents a class that implements the logic for deciding which data-driven mapping takes precedence.
    /// </summary>
    public sealed class HierarchicalDataMappingSelector : DataMappingSelector
    {
        /// <summary>
        /// Validates if the mapping can be applied to the specified item.
        /// </summary>
        /// <param name="mapping">The mapping that is going to be verified.</param>
        /// <param name="item">The item that is going to be used as reference.</param>
        /// <returns>Indicates whether the mapping can be applied.</returns>
        public override bool IsDataMappingEligible(MappingBase mapping, RadTreeMapItem item)
        {
            if (item == null || mapping == null)
            {
                return false;
            }
            
            TreeMapData treeMapData = item.DataContext as TreeMapData;
            NodeMarker marker = mapping.Marker as NodeMarker;
            // A missing item or DataItem compares as string.Empty, so it matches only a marker
            // whose TypeName is empty.
            string dataItemTypeName = treeMapData != null && treeMapData.DataItem != null ?
                                        treeMapData.DataItem.GetType().Name :
                                        string.Empty;
            // The marker is assumed to be a NodeMarker. The comparison uses the short type name,
            // as the template table does.
            return marker.TypeName == dataItemTypeName;
        }
    }
}
