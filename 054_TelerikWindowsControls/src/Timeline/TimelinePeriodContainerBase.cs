using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Obsolete base class of the container that displays the timeline periods.
    /// </summary>
    [Obsolete("This class is obsolete and will be removed. Use TimeIntervalContainerBase instead.", false)]
    public abstract class TimelinePeriodContainerBase : Telerik.Windows.Controls.TimeBar.TimeIntervalContainerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimelinePeriodContainerBase"/> class.
        /// </summary>
        protected TimelinePeriodContainerBase() { }
    }
}
