using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.TimeBar;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Obsolete base class of the timeline periods.
    /// </summary>
    [Obsolete("This class is obsolete and will be removed. Use TimeIntervalControlBase instead.", false)]
    public abstract class TimelinePeriodControlBase : Telerik.Windows.Controls.TimeBar.TimeIntervalControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimelinePeriodControlBase"/> class.
        /// </summary>
        protected TimelinePeriodControlBase() { }
    }
}
