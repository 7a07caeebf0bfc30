/*
 * Empty obsolete alias of TimeBarIntervalControlBase; all its behavior comes from that base.
 */
namespace Telerik.Windows.Controls.TimeBar
{
    [System.Obsolete("This class is obsolete and will be removed. Use TimeBarIntervalControlBase instead.")]
    public abstract class IntervalControlBase : TimeBarIntervalControlBase
    {
    }
}
