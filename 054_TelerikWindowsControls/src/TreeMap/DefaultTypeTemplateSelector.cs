using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents a class which contains logic for changing the <see cref="DataTemplate"/> 
    /// that is going to be applied on the data visualization item.
    /// It applies <see cref="DefaultTemplate"/> if there is no template
    /// in the <see cref="TemplateTable"/> found.
    /// Element type name is used as key to search for template, and
    /// if record is found appropriate template is returned.
    /// </summary>
    public sealed class DefaultTypeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultTypeTemplateSelector"/> class.
        /// </summary>
        public DefaultTypeTemplateSelector()
        {
            // Keys are short type names without namespace, so types with the same name in
            // different namespaces share one entry.
            this.TemplateTable = new Dictionary<string, System.Windows.DataTemplate>();
        }

        /// <summary>
        /// Gets the templates table for types.
        /// </summary>
        public Dictionary<string, DataTemplate> TemplateTable { get; private set; }

        /// <summary>
        /// Gets or sets <see cref="DataTemplate"/> for elements whose type name
        /// doesn't not exist in the <see cref="TemplateTable"/>.
        /// </summary>
        public DataTemplate DefaultTemplate { get; set; }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TreeMapData data = item as TreeMapData;
            if (data == null)
            {
                return base.SelectTemplate(item, container);
            }

            // DataItem is dereferenced without a check, so a TreeMapData with no DataItem throws
            // here.
            string typeName = data.DataItem.GetType().Name;

            // Lookups are exact and case-sensitive. A base-class name does not match a derived
            // type.
            if (this.TemplateTable.ContainsKey(typeName))
            {
                return this.TemplateTable[typeName];
            }

            return this.DefaultTemplate;
        }
    }
}
