using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a selector for templates attached to <see cref="PropertyDefinition"/> or <see cref="GroupDefinition"/>.
    /// </summary>
    public class FlatRenderingItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the template that associated with the <see cref="PropertyDefinition"/>.
        /// </summary>
        public DataTemplate FieldTemplate { get; set; }
        /// <summary>
        /// Gets or sets the template that associated with <see cref="GroupDefinition"/>.
        /// </summary>
        public DataTemplate GroupTemplate { get; set; }

        /// <summary>
        /// Method for template select by item type
        /// </summary>
        /// <param name="item">Item type</param>
        /// <param name="container">The container of the item type</param>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Anything that is not a PropertyDefinition, including null, gets the group template.
            return item is PropertyDefinition ? this.FieldTemplate : this.GroupTemplate;
        }
    }
}
