using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Automation.Peers
{
	/// <summary>
    /// Represents a Framework-level automation peer for TimeSpecialSlotControl
	/// </summary>
	public class TimeSpecialSlotControlAutomationPeer : ItemAutomationPeer
	{
        /// <summary>
        /// Initializes a new instance of <see cref="TimeSpecialSlotControlAutomationPeer"/> class.
        /// </summary>
        /// <param name="item">A defined item object.</param>
        /// <param name="itemsControlAutomationPeer">The automation peer for the parent of the element associated with this automation peer.</param>
		public TimeSpecialSlotControlAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
		{
		}

        /// <summary>
        /// Gets the name of the class for the element associated with this automation peer.
        /// </summary>
        /// <returns>The name of the class.</returns>
		protected override string GetClassNameCore()
		{
			// Class name reported to UI Automation clients for each special slot.
			return "TimeSpecialSlotControl";
		}

        /// <summary>
        /// Gets the text label of the UIElement that is associated with this AutomationPeer.
        /// </summary>
        /// <returns>The localized control type string.</returns>
		protected override string GetLocalizedControlTypeCore()
		{
			return "special slot";
		}

        /// <summary>
        /// Gets an AutomationControlType value that identifies the kind of control that the associated automation peer corresponds to.
        /// </summary>
        /// <returns>An AutomationControlType value that represents the AutomationPeer.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			// Reported as ListItem to match the List type of its parent container peer.
			return AutomationControlType.ListItem;
		}
	}
}
