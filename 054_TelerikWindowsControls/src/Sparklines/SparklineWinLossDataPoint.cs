namespace Telerik.Windows.Controls.Sparklines
{
    using System.Windows.Markup;

    /// <summary>
    /// Represents the data point used when setting <see cref="RadSparkline.ItemStyle"/> when a WinLoss type is used.
    /// </summary>
    [ContentProperty("Style")]
    public class SparklineWinLossDataPoint : WinLossDataPoint
    {
    }
}
