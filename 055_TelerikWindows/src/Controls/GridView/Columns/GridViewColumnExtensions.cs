/*
 * Extension predicates over a bound column's item type and item property info, used to decide how
 * the column's values are handled. Most of them return false for a null column.
 */
using System.ComponentModel;
using System.Dynamic;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView.Columns
{
    internal static class GridViewColumnExtensions
    {
        public static bool IsBoundPropertySimple(this GridViewBoundColumnBase dataColumn)
        {
            return dataColumn != null && dataColumn.ItemPropertyInfo.IsPropertySimple();
        }

        public static bool ItemTypeIsIDataErrorInfo(this GridViewBoundColumnBase dataColumn)
        {
            // IsAssignableFrom returns false when ItemType is null, so a column without an item
            // type is not treated as IDataErrorInfo.
            return typeof(IDataErrorInfo).IsAssignableFrom(dataColumn.ItemType);
        }

        public static bool IsBoundToDynamicType(this GridViewBoundColumnBase dataColumn)
        {
            if (dataColumn != null && (dataColumn.ItemType != null && dataColumn.ItemType.IsCompatibleWith(typeof(IDynamicMetaObjectProvider))))
            {
                return true;
            }

            return false;
        }

        public static bool IsBoundToProperty(this GridViewBoundColumnBase dataColumn, string propertyName)
        {
            // The comparison is ordinal and case-sensitive, and a column whose property info is
            // null never matches.
            return dataColumn != null && dataColumn.ItemPropertyInfo != null && dataColumn.ItemPropertyInfo.Name == propertyName;
        }
    }
}
