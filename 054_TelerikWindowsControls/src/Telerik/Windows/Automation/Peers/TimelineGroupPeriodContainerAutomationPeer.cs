using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents an automation peer for the TimelineGroupPeriodContainer.
    /// </summary>
    /// <seealso cref="System.Windows.Automation.Peers.ItemsControlAutomationPeer" />
    public class TimelineGroupPeriodContainerAutomationPeer : ItemsControlAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the TimelineGroupPeriodContainerAutomationPeer
        /// class.
        /// </summary>
        /// <param name="owner">The control hosting the Automation tree.</param>
        public TimelineGroupPeriodContainerAutomationPeer(TimelineGroupPeriodContainer owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the Telerik.Windows.Controls.Timeline.TimelineGroupPeriodContainer class.
        /// </summary>
        /// <returns>The name of the Telerik.Windows.Controls.Timeline.TimelineGroupPeriodContainer class.</returns>
        protected override string GetClassNameCore()
        {
            return "TimelineGroupPeriodContainer";
        }

        /// <summary>
        /// Gets a value that represents the type of element that is associated
        /// with the TimelineGroupPeriodContainerAutomationPeer.
        /// </summary>
        /// <returns>A human readable string that contains the type of element.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "group period container";
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Peers.AutomationControlType for the
        /// Telerik.Windows.Controls.Timeline.TimelineGroupPeriodContainer.
        /// </summary>
        /// <returns>
        /// An enumeration value that contains the type of element that is associated
        /// with the TimelineGroupPeriodContainerAutomationPeer.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as List because its items are exposed as ListItem peers by
            // TimelineGroupPeriodControlAutomationPeer.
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
            // One peer per data item, with this peer as parent, so the items appear as children of
            // this container.
            return new TimelineGroupPeriodControlAutomationPeer(item, this);
        }


        /// <summary>
        /// Gets a string that describes the owner.
        /// </summary>
        /// <returns>The help text, usually from the System.Windows.Automation.AutomationProperties.HelpText property.</returns>
        protected override string GetHelpTextCore()
        {
            return "TimelineGroupPeriodContainer";
        }

        /// <summary>
        /// Gets a string that describes the position of an automation peer object
        /// within pattern container. This is a protected override method.
        /// </summary>
        /// <returns>The position of an automation peer within the pattern container..</returns>
        protected sealed override string GetItemStatusCore()
        {
            var properties = GetCustomPropertyValuesCore();
            // The serialized base property list is exposed as ItemStatus for UI test tools.
            string serializedProperties = properties.Serialize();
            return serializedProperties;
        }

        /// <summary>
        /// Gets the list of custom properties and values that represent the state
        /// of the dependency properties of the owning control.
        /// </summary>
        /// <returns>A list of all dependency property names and their corresponding values.</returns>
        private System.Collections.Generic.List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            TimelineGroupPeriodContainer owner = this.Owner as TimelineGroupPeriodContainer;
            // Only the base items-control properties are listed; this container adds none of its
            // own.
            var properties = owner.ListItemsControlProperties();

            return properties;
        }
    }
}
