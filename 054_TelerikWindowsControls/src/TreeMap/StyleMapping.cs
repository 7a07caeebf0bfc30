/*
 * Applies one style to tree map items and removes it again; it counts as valid only when a style
 * is set.
 */
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    ///     Describes mapping of style.
    /// </summary>
    internal class StyleMapping : ObjectMappingBase
    {
        internal override bool IsValid
        {
            get 
            {
                return this.ItemStyle != null;
            }
        }

        internal Style ItemStyle
        {
            get;
            set;
        }

        internal override void Apply(RadTreeMapItem item)
        {
            item.Style = this.ItemStyle;
        }

        /// <summary>
        /// ClearValue, unlike assigning null, lets the item fall back to a style coming from any
        /// other source.
        /// </summary>
        internal override void Clear(RadTreeMapItem item)
        {
            item.ClearValue(FrameworkElement.StyleProperty);
        }
    }
}
