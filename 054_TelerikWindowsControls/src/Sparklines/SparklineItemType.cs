/*
 * Sparkline item kinds; Marker is explicitly 0, so First through Negative take 1 to 5.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    internal enum SparklineItemType
    {
        Marker = 0,
        First,
        Last,
        High,
        Low,
        Negative
    }
}
