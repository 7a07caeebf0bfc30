namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Three traffic usage choices; None is zero and the default.
    /// </summary>
    public enum TrafficUsage
    {
        None,
        TrafficBasedRouteAndTime,
        TrafficBasedTime
    }
}
