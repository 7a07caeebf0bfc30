using System.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Filtering.Editors;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// Provides information about the <see cref="DataFilter.AutoGeneratingItemPropertyDefinition"/> event.
    /// </summary>
    public sealed class DataFilterAutoGeneratingItemPropertyDefinitionEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The definition is stored as given; a null value is not rejected here.
        /// </summary>
        private readonly ItemPropertyDefinition itemPropertyDefinition;

        /// <summary>
        /// Gets the property definition for which the filter is generated.
        /// </summary>
        public ItemPropertyDefinition ItemPropertyDefinition
        {
            get
            {
                return this.itemPropertyDefinition;
            }
        }

        /// <summary>
        /// The constructor is internal, so only this component raises the event. Setting Cancel to
        /// true presumably skips this property.
        /// </summary>
        internal DataFilterAutoGeneratingItemPropertyDefinitionEventArgs(ItemPropertyDefinition itemPropertyDefinition)
        {
            this.itemPropertyDefinition = itemPropertyDefinition;
        }
    }
}
