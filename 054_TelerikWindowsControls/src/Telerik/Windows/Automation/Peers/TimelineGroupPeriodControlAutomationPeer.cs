using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents an automation peer for the TimelineGroupPeriodControl.
    /// </summary>
    /// <seealso cref="System.Windows.Automation.Peers.ItemAutomationPeer" />
    public class TimelineGroupPeriodControlAutomationPeer : ItemAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the TimelineGroupPeriodControlAutomationPeer
        /// class.
        /// </summary>
        /// <param name="item">The content of an item.</param>
        /// <param name="itemsControlAutomationPeer">
        /// The automation peer for the parent
        /// System.Windows.Controls.ItemsControl.
        /// </param>
        public TimelineGroupPeriodControlAutomationPeer(
            object item,
            ItemsControlAutomationPeer itemsControlAutomationPeer)
            : base(item, itemsControlAutomationPeer)
        {
        }

        /// <summary>
        /// Gets the name of the Telerik.Windows.Controls.Timeline.TimelineGroupPeriodControl class.
        /// </summary>
        protected override string GetClassNameCore()
        {
            // A fixed class name, so automation clients see the same value for every group period
            // item.
            return "TimelineGroupPeriodControl";
        }

        /// <summary>
        /// Gets a value that represents the type of element that is associated
        /// with the TimelineGroupPeriodControlAutomationPeer.
        /// </summary>
        /// <returns>A human readable string that contains the type of element.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // This is the control type name that screen readers speak for each group period.
            return "group period";
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Peers.AutomationControlType for the
        /// Telerik.Windows.Controls.Timeline.TimelineGroupPeriodControl.
        /// </summary>
        /// <returns>
        /// An enumeration value that contains the type of element that is associated
        /// with the TimelineGroupPeriodControlAutomationPeer.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // ListItem pairs with the List type of the parent group period container peer.
            return AutomationControlType.ListItem;
        }
    }
}
