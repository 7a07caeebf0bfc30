using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Raised while a column is generated for a property; handlers may replace Column or cancel
    /// generation.
    /// </summary>
    public class GridViewAutoGeneratingColumnEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewAutoGeneratingColumnEventArgs" /> class.
        /// </summary>
        /// <param name="itemPropertyInfo">The item property info.</param>
        public GridViewAutoGeneratingColumnEventArgs(ItemPropertyInfo itemPropertyInfo)
        {
            // The property info is required, so handlers can always read it.
            if (itemPropertyInfo == null)
            {
                throw new ArgumentNullException("itemPropertyInfo");
            }

            this.ItemPropertyInfo = itemPropertyInfo;
        }

        /// <summary>
        /// Gets/sets the column configurator.
        /// </summary>
        public GridViewColumn Column { get; set; }

        /// <summary>
        /// Gets the item property info.
        /// </summary>
        public ItemPropertyInfo ItemPropertyInfo { get; private set; }
    }
}
