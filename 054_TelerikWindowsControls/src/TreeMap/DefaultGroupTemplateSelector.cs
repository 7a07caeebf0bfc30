using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents a class that contains logic for changing the <see cref="DataTemplate"/>
    /// that is going to be applied on the data visualization item.
    /// It applies <see cref="LeafTemplate"/> on leaf nodes, which do not have children and 
    /// <see cref="GroupTemplate"/> on branch nodes.
    /// </summary>
    public sealed class DefaultGroupTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets <see cref="DataTemplate"/> for branch nodes.
        /// </summary>
        public HierarchicalDataTemplate GroupTemplate { get; set; }

        /// <summary>
        /// Gets or sets <see cref="DataTemplate"/> for leaf nodes.
        /// </summary>
        public DataTemplate LeafTemplate { get; set; }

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
            // Anything other than a TreeMapData gets the base result.
            TreeMapData hierarchicalData = item as TreeMapData;

            if (hierarchicalData == null)
            {
                return base.SelectTemplate(item, container);
            }

            // Leaf or branch depends only on HasChildren. Either template may be null when it has
            // not been set.
            if (hierarchicalData.HasChildren)
            {
                return this.GroupTemplate;
            }
            else
            {
                return this.LeafTemplate;
            }
        }
    }
}
