namespace Telerik.Windows.Controls.Gauge
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A collection of custom items that represents the content of the gauge.
    /// </summary>
    public class GaugeCustomItemCollection : FreezableCollection<DependencyObject>, ITemplatedCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeCustomItemCollection"/> class.
        /// </summary>
        public GaugeCustomItemCollection()
        {
        }

        /// <summary>
        /// Gets or sets the data template for each item in the panel.
        /// </summary>
        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template selector for each item in the panel.
        /// </summary>
        public DataTemplateSelector ItemTemplateSelector { get; set; }
    }
}
