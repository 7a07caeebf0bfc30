using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Automation.Peers
{
	/// <summary>
    /// Represents a Framework-level automation peer for TimeSpecialSlotContainer
	/// </summary>
	public class TimeSpecialSlotContainerAutomationPeer : ItemsControlAutomationPeer
	{
        /// <summary>
        /// Initializes a new instance of TimeSpecialSlotContainerAutomationPeer class.
        /// </summary>
        /// <param name="owner">The element associated with the automation peer to be initialized, in this case TimeSpecialSlotContainer</param>
		public TimeSpecialSlotContainerAutomationPeer(TimeSpecialSlotContainer owner) : base(owner)
		{
		}

        /// <summary>
        /// Gets the name of the class for the element associated with this automation peer.
        /// </summary>
        /// <returns>The name of the class.</returns>
		protected override string GetClassNameCore()
		{
			// Class name reported to UI Automation clients.
			return "TimeSpecialSlotContainer";
		}

        /// <summary>
        /// Gets an AutomationControlType value that identifies the kind of control that the associated automation peer corresponds to.
        /// </summary>
        /// <returns>An AutomationControlType value that represents the AutomationPeer.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			// Exposed as a List so special slots appear as list items.
			return AutomationControlType.List;
		}

        /// <summary>
        /// Gets the text label of the UIElement that is associated with this AutomationPeer.
        /// </summary>
        /// <returns>The localized control type string.</returns>
		protected override string GetLocalizedControlTypeCore()
		{
			return "special slot container";
		}

        /// <summary>
        /// Returns an object that is a reference to the data item that corresponds to the UIElement
        /// </summary>
        /// <param name="item">A defined object.</param>
        /// <returns>TimeSpecialSlotControlAutomationPeer</returns>
		protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
		{
			// Each special slot gets its own peer parented to this container.
			return new TimeSpecialSlotControlAutomationPeer(item, this);
		}

        /// <summary>
        /// Gets strings that differentiate the functionality of two different Help topics that share the same text for the precise control name.
        /// </summary>
        /// <returns> AutomationControlType.Custom</returns>
		protected override string GetHelpTextCore()
		{
			return "TimeSpecialSlotContainer";
		}

        /// <summary>
        /// Gets the localized status of an element that is represented in the UI when new status is defined 
        /// in a control pattern that is not defined as typical for that control type's base class.
        /// </summary>
        /// <returns>A concatenated string, containing localized control properties serialized with custom ones.</returns>
		protected sealed override string GetItemStatusCore()
		{
			List<PropertyValuePair> properties = GetCustomPropertyValuesCore();
			return PropertyValuePairExtensions.Serialize(properties);
		}

		private List<PropertyValuePair> GetCustomPropertyValuesCore()
		{
			TimeSpecialSlotContainer owner = this.Owner as TimeSpecialSlotContainer;
			// Only the standard items-control properties are reported; this container has no
			// selection of its own.
			List<PropertyValuePair> properties = owner.ListItemsControlProperties();

			return properties;
		}
	}
}
