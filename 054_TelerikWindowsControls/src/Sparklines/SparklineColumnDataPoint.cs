namespace Telerik.Windows.Controls.Sparklines
{
    using System.Windows.Markup;

    /// <summary>
    /// Represents the data point used when setting <see cref="RadSparkline.ItemStyle"/> when a bar, column, winloss type is used.
    /// </summary>
    [ContentProperty("Style")]
    public class SparklineColumnDataPoint : ColumnDataPoint
    {
    }
}
