namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Represent metadata for one timeline group
    /// </summary>
    public class TimelineGroupData : GroupData
    {
        
    }
}
