using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents a class that implements the logic for deciding which data-driven mapping takes precedence.
    /// </summary>
    public sealed class GroupDataMappingSelector : DataMappingSelector
    {
        /// <summary>
        /// Validates if the mapping can be applied to the specified item.
        /// </summary>
        /// <param name="mapping">The mapping that is going to be verified.</param>
        /// <param name="item">The item that is going to be used as reference.</param>
        /// <returns>Indicates whether the mapping can be applied.</returns>
        public override bool IsDataMappingEligible(MappingBase mapping, RadTreeMapItem item)
        {
            if (item != null && mapping != null)
            {
                // The marker is assumed to be a GroupMarker and is used without a null check.
                GroupMarker marker = mapping.Marker as GroupMarker;

                PivotMapGroupData data = item.DataContext as PivotMapGroupData;
                if (data != null)
                {
                    object dataItem = data.DataItem;

                    // For a group, the marker's level must be set and equal the group's level. For
                    // example, level 1 matches only groups at depth 1.
                    if (dataItem is IGroup)
                    {
                        int groupLevel = data.GroupLevel;
                        return marker.IsGroupLevelSet && marker.GroupLevel == groupLevel;
                    }
                    else if (dataItem != null && marker.GroupLevel == -1)
                    {
                        return true;
                    }
                }
                else
                {
                    // Items whose DataContext is not group data match only level-0 markers.
                    if (marker.GroupLevel == 0)
                    {
                        return true;
                    }
                }   
            }

            return false;
        }
    }
}
