/*
 * Empty obsolete alias of TimeBarIntervalContainerBase that inherits all its behavior unchanged.
 */
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar
{
    [System.Obsolete("This class is obsolete and will be removed. Use TimeBarIntervalContainerBase instead.")]
    public abstract class IntervalContainerBase : TimeBarIntervalContainerBase
    {
    }
}
