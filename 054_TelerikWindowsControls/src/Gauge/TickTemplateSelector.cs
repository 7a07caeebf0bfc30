using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Provides ability to select the template shown for a <see cref="T:Telerik.Windows.Controls.Gauge.TickMark" />.
    /// </summary>
    internal class TickTemplateSelector : DataTemplateSelector
    {
        private GraphicScale scale;

        /// <summary>
        /// Initializes a new instance of the TickTemplateSelector class.
        /// </summary>
        /// <param name="scale">
        /// The scale to search for templates in.
        /// </param>
        public TickTemplateSelector(GraphicScale scale)
        {
            this.scale = scale;
        }

        /// <summary>
        /// Gets the appropriate tick template of the scale for a given item in a particular container.
        /// </summary>
        /// <param name="item">The item to be presented with visual representation.</param>
        /// <param name="container">The container that will host the visual.</param>
        /// <returns>The appropriate tick template for the specific item.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {            
            // Returns null for a null item, for anything that is not a TickMark, when no scale is
            // set, and for any other type value, which leaves WPF's default template lookup.
            if (item != null) {
                TickMark tickMark = item as TickMark;
                if (tickMark != null && this.scale != null) {
                    switch (tickMark.Type) {
                        case TickType.Major:
                            // Reads the template from the scale at the time of each call, so the
                            // scale's current template is used.
                            return this.scale.MajorTickTemplate;
                        case TickType.Middle:
                            return this.scale.MiddleTickTemplate;
                        case TickType.Minor:
                            return this.scale.MinorTickTemplate;
                    }
                }
            }                        
            return null;
        }
    }
}
