using System.ComponentModel;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Provides data for the PropertyGrid.AutoGeneratingPropertyDefinition event
    /// </summary>
    public class AutoGeneratingPropertyDefinitionEventArgs : CancelEventArgs
    {
        /// <summary>
        /// PropertyDefinition.
        /// </summary>
        public PropertyDefinition PropertyDefinition { get; set; }
    }
}
