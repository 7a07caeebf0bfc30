using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Automation.Peers
{
	/// <summary>
    /// Represents a Framework-level automation peer for ItemContainer
	/// </summary>
	public class ItemContainerAutomationPeer : ItemsControlAutomationPeer
	{
        /// <summary>
        /// Initializes a new instance of ItemContainerAutomationPeer class.
        /// </summary>
        /// <param name="owner">The element associated with the automation peer to be initialized, in this case ItemContainer</param>
		public ItemContainerAutomationPeer(ItemContainer owner) : base(owner)
		{
		}

        /// <summary>
        /// Gets the name of the class for the element associated with this automation peer.
        /// </summary>
        /// <returns>The name of the class.</returns>
		protected override string GetClassNameCore()
		{
			// Class name reported to UI Automation clients.
			return "ItemContainer";
		}

        /// <summary>
        /// Gets an AutomationControlType value that identifies the kind of control that the associated automation peer corresponds to.
        /// </summary>
        /// <returns>An AutomationControlType value that represents the AutomationPeer.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			// Exposed as a List so its children appear as list items.
			return AutomationControlType.List;
		}

        /// <summary>
        /// Returns an object that is a reference to the data item that corresponds to the UIElement 
        /// that an instance of AutomationPeer is connected to.
        /// </summary>
        /// <param name="item">A defined object.</param>
        /// <returns>An object that is a reference to the data item. If the Items collection was 
        /// constructed manually, rather than as a data-bound collection, the item parameter is just identical to 
        /// the parameter for the method.</returns>
		protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
		{
			// Each item gets an item control peer parented to this container.
			return new ItemControlAutomationPeer(item, this);
		}

        /// <summary>
        /// Gets the text label of the UIElement that is associated with this AutomationPeer.
        /// </summary>
        /// <returns>The localized control type string.</returns>
		protected override string GetLocalizedControlTypeCore()
		{
			return "item container";
		}

        /// <summary>
        /// Gets strings that differentiate the functionality of two different Help topics that share the same text for the precise control name.
        /// </summary>
        /// <returns> AutomationControlType.Custom</returns>
		protected override string GetHelpTextCore()
		{
			return "ItemContainer";
		}

        /// <summary>
        /// Gets the localized status of an element that is represented in the UI when new status is defined 
        /// in a control pattern that is not defined as typical for that control type's base class.
        /// </summary>
        /// <returns>A concatenated string, containing localized control properties serialized with custom ones.</returns>
		protected sealed override string GetItemStatusCore()
		{
			// Item status carries the serialized properties, including the selection bounds.
			List<PropertyValuePair> properties = GetCustomPropertyValuesCore();
			return PropertyValuePairExtensions.Serialize(properties);
		}

		private List<PropertyValuePair> GetCustomPropertyValuesCore()
		{
			ItemContainer owner = this.Owner as ItemContainer;
			// Starts from the standard control properties and adds the selection bounds.
			List<PropertyValuePair> properties = owner.ListControlProperties();
			if (owner != null)
			{
				properties.Add(new PropertyValuePair("SelectionEnd", owner.SelectionEnd));
				properties.Add(new PropertyValuePair("SelectionStart", owner.SelectionStart));
			}
			return properties;
		}
	}
}
