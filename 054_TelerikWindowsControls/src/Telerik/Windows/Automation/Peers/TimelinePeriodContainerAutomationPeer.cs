using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents an automation peer for the TimelinePeriodContainer.
    /// </summary>
    /// <seealso cref="System.Windows.Automation.Peers.ItemsControlAutomationPeer" />
    public class TimelinePeriodContainerAutomationPeer : ItemsControlAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the TimelinePeriodContainerAutomationPeer
        /// class.
        /// </summary>
        /// <param name="owner">The control hosting the Automation tree.</param>
        public TimelinePeriodContainerAutomationPeer(TimelinePeriodContainer owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the Telerik.Windows.Controls.Timeline.TimelinePeriodContainer class.
        /// </summary>
        /// <returns>The name of the Telerik.Windows.Controls.Timeline.TimelinePeriodContainer class.</returns>
        protected override string GetClassNameCore()
        {
            return "TimelinePeriodContainer";
        }

        /// <summary>
        /// Gets a value that represents the type of element that is associated
        /// with the TimelinePeriodContainerAutomationPeer.
        /// </summary>
        /// <returns>A human readable string that contains the type of element.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "period container";
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Peers.AutomationControlType for the
        /// Telerik.Windows.Controls.Timeline.TimelinePeriodContainer.
        /// </summary>
        /// <returns>
        /// An enumeration value that contains the type of element that is associated
        /// with the TimelinePeriodContainerAutomationPeer.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as List, and its items are exposed as TimelinePeriodControlAutomationPeer
            // ListItems.
            return AutomationControlType.List;
        }

        /// <summary>
        /// Creates an System.Windows.Automation.Peers.ItemAutomationPeer for the
        /// specified System.Windows.Controls.ItemsControl.
        /// </summary>
        /// <param name="item">The item for which to create automation.</param>
        /// <returns>The newly created automation peer.</returns>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // One peer per data item, with this peer as parent, so the periods appear as children
            // of this container.
            return new TimelinePeriodControlAutomationPeer(item, this);
        }
    }
}
