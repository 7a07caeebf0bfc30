namespace Telerik.Windows.Controls.Gauge
{
    using System.ComponentModel;
    using Telerik.Windows.Data;

    /// <summary>
    /// Holds the list of IndicatorValueMapping items that constitute the data mappings for a indicator's value source.
    /// </summary>
    [Description("Holds the list of IndicatorValueMapping items that constitute the data mappings for a indicator's value source.")]
    public class IndicatorValueMappingCollection : RadObservableCollection<IndicatorValueMapping>
    {
		/// <summary>
        /// Initializes a new instance of the <see cref="IndicatorValueMappingCollection" /> class.
        /// </summary>
		public IndicatorValueMappingCollection()
		{
		}
    }
}
