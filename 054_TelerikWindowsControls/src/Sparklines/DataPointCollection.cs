namespace Telerik.Windows.Controls.Sparklines
{
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents an observable collection of <see cref="SparkDataPoint"/> items.
    /// </summary>
    public class DataPointCollection : ObservableItemCollection<SparkDataPoint>
    {
    }
}
