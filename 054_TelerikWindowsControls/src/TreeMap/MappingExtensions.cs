/*
 * Reads a mapping's numeric value for a tree map item, taking it from the item's data object by
 * path when a path is set.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    internal static class MappingExtensions
    {
        public static double GetValueFromItem(this ISupportValuePath mapping, RadTreeMapItem item)
        {
            // Without a path or a DataContext, the item's own Value is used.
            if (string.IsNullOrEmpty(mapping.ValuePath) || item.DataContext == null)
            {
                return item.Value;
            }

            TreeMapData contentContainer = item.DataContext as TreeMapData;
            object content = contentContainer.DataItem;
            return Convert.ToDouble(DataHelper.GetValue(content, content.GetType(), mapping.ValuePath));
        }
    }
}
