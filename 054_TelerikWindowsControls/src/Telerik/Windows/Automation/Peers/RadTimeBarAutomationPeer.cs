using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Automation.Peers
{
	/// <summary>
    /// Represents a Framework-level automation peer for RadTimeBar
	/// </summary>
	public class RadTimeBarAutomationPeer : FrameworkElementAutomationPeer
	{
        /// <summary>
        /// Initializes a new instance of RadTimeBarAutomationPeer class.
        /// </summary>
        /// <param name="owner">The element associated with the automation peer to be initialized, in this case RadTimeBar</param>
        public RadTimeBarAutomationPeer(RadTimeBar owner)
            : base(owner)
        { 
        }

        /// <summary>
        /// Gets the name of the class for the element associated with this automation peer.
        /// </summary>
        /// <returns>The name of the class.</returns>
		protected override string GetClassNameCore()
		{
			// Class name reported to UI Automation clients.
			return "RadTimeBar";
		}

        /// <summary>
        /// Gets the text label of the UIElement that is associated with this AutomationPeer.
        /// </summary>
        /// <returns>The localized control type string.</returns>
		protected override string GetLocalizedControlTypeCore()
		{
			return "time bar";
		}

        /// <summary>
        /// Gets an AutomationControlType value that identifies the kind of control that the associated automation peer corresponds to.
        /// </summary>
        /// <returns>An AutomationControlType value that represents the AutomationPeer.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			// The time bar fits no standard control type, so it is reported as Custom.
			return AutomationControlType.Custom;
		}

        /// <summary>
        /// Gets strings that differentiate the functionality of two different Help topics that share the same text for the precise control name.
        /// </summary>
        /// <returns> AutomationControlType.Custom</returns>
		protected override string GetHelpTextCore()
		{
			return "RadTimeBar";
		}

        /// <summary>
        /// Gets the localized status of an element that is represented in the UI when new status is defined 
        /// in a control pattern that is not defined as typical for that control type's base class.
        /// </summary>
        /// <returns>A concatenated string, containing localized control properties serialized with custom ones.</returns>
		protected sealed override string GetItemStatusCore()
		{
			// The time bar exposes its state through item status as one serialized string of
			// name/value pairs.
			List<PropertyValuePair> properties = GetCustomPropertyValuesCore();
			return PropertyValuePairExtensions.Serialize(properties);
		}

		private List<PropertyValuePair> GetCustomPropertyValuesCore()
		{
			RadTimeBar owner = this.Owner as RadTimeBar;
			// Starts from the standard content-control properties, then appends period, zoom,
			// scroll and selection state in a fixed order that clients may rely on.
			List<PropertyValuePair> properties = owner.ListContentControlProperties();
			if (owner != null)
			{
				properties.Add(new PropertyValuePair("ActualVisiblePeriodRange", owner.ActualVisiblePeriodRange));
				properties.Add(new PropertyValuePair("ActualMinZoomRange", owner.ActualMinZoomRange));
				properties.Add(new PropertyValuePair("PeriodEnd", owner.PeriodEnd));
				properties.Add(new PropertyValuePair("PeriodStart", owner.PeriodStart));
				properties.Add(new PropertyValuePair("VisiblePeriodEnd", owner.VisiblePeriodEnd));
				properties.Add(new PropertyValuePair("VisiblePeriodStart", owner.VisiblePeriodStart));
				properties.Add(new PropertyValuePair("LargeChange", owner.LargeChange));
				properties.Add(new PropertyValuePair("SmallChange", owner.SmallChange));
				properties.Add(new PropertyValuePair("MinZoomRange", owner.MinZoomRange));
				properties.Add(new PropertyValuePair("MaxZoomRange", owner.MaxZoomRange));
				properties.Add(new PropertyValuePair("ScrollMode", owner.ScrollMode));
				properties.Add(new PropertyValuePair("HoveredPeriod", owner.HoveredPeriod));
				properties.Add(new PropertyValuePair("ActualSelectionStart", owner.ActualSelectionStart));
				properties.Add(new PropertyValuePair("ActualSelectionEnd", owner.ActualSelectionEnd));
				properties.Add(new PropertyValuePair("SelectionEnd", owner.SelectionEnd));
				properties.Add(new PropertyValuePair("SelectionStart", owner.SelectionStart));
				properties.Add(new PropertyValuePair("MinSelectionRange", owner.MinSelectionRange));
				properties.Add(new PropertyValuePair("MaxSelectionRange", owner.MaxSelectionRange));
				properties.Add(new PropertyValuePair("SelectionTitleFormatString", owner.SelectionTitleFormatString));
				properties.Add(new PropertyValuePair("LeftSelectionIndicatorVisibility", owner.LeftSelectionIndicatorVisibility));
				properties.Add(new PropertyValuePair("RightSelectionIndicatorVisibility", owner.RightSelectionIndicatorVisibility));
				properties.Add(new PropertyValuePair("IsSnapToIntervalEnabled", owner.IsSnapToIntervalEnabled));
				properties.Add(new PropertyValuePair("EnableSparklineVirtualization", owner.EnableSparklineVirtualization));
			}

			return properties;
		}
	}
}
