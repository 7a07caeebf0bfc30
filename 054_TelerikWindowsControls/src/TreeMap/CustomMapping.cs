/*
 * Lets a derived mapping style a tree map item using its underlying data object: the internal
 * Apply and Clear look up that object and pass it with the item to the abstract overloads.
 */
namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    ///     Describes mapping of custom brush to the background of a card.
    /// </summary>
    public abstract class CustomMapping : ObjectMappingBase
    {
        #region Protected methods
        
        protected abstract void Apply(RadTreeMapItem treemapItem, object dataItem);

        protected abstract void Clear(RadTreeMapItem treemapItem, object dataItem);
        #endregion

        /// <summary>
        /// Unconditionally valid, unlike StyleMapping, which needs a style.
        /// </summary>
        internal override bool IsValid
        {
            get 
            {
                return true;
            }
        }

        internal override void Apply(RadTreeMapItem item)
        {
            object dataItem = GetDataItem(item);
            Apply(item, dataItem);
        }

        internal override void Clear(RadTreeMapItem item)
        {
            object dataItem = GetDataItem(item);
            Clear(item, dataItem);
        }

        #region Helpers

        /// <summary>
        /// Returns null when the item's DataContext is not a TreeMapData, so overrides must accept
        /// a null data item.
        /// </summary>
        private static object GetDataItem(RadTreeMapItem item)
        {
            TreeMapData container = item.DataContext as TreeMapData;
            object value = container != null ? container.DataItem : null;
            return value;
        }

        #endregion
    }
}
