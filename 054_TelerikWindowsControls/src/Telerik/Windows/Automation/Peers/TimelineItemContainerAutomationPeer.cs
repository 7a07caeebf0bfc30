using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents an automation peer for the TimelineItemContainer.
    /// </summary>
    /// <seealso cref="System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />
    public class TimelineItemContainerAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the TimelineItemContainerAutomationPeer class.
        /// </summary>
        /// <param name="owner">The control hosting the Automation tree.</param>
        public TimelineItemContainerAutomationPeer(TimelineItemContainer owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the Telerik.Windows.Controls.Timeline.TimelineItemContainer class.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "TimelineItemContainer";
        }

        /// <summary>
        /// Gets a value that represents the type of element that is associated
        /// with the TimelineItemContainerAutomationPeer.
        /// </summary>
        /// <returns>A human readable string that contains the type of element.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // This is the control type name that screen readers speak for the item container.
            return "item container";
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Peers.AutomationControlType for the
        /// Telerik.Windows.Controls.Timeline.TimelineItemContainer.
        /// </summary>
        /// <returns>
        /// An enumeration value that contains the type of element that is associated
        /// with the TimelineItemContainerAutomationPeer.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as List, and its children are the item group peers built in
            // GetChildrenCore.
            return AutomationControlType.List;
        }

        /// <summary>
        /// Gets the collection of child elements of the
        /// System.Windows.Automation.Peers.FrameworkElementAutomationPeer.
        /// </summary>
        /// <returns>The collection of child elements.</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> list = new List<AutomationPeer>();

            // Only TimelineItemGroupControl descendants become children, so other elements inside
            // the container are not exposed here.
            var children = this.Owner.ChildrenOfType<TimelineItemGroupControl>();
            foreach (TimelineItemGroupControl child in children)
            {
                var peer = UIElementAutomationPeer.FromElement(child);
                if (null == peer)
                {
                    // Creates the peer when none exists yet, so groups that were never queried
                    // still appear in the tree.
                    peer = UIElementAutomationPeer.CreatePeerForElement(child);
                }
                list.Add(peer);
            }

            return list;
        }

        /// <summary>
        /// Gets a string that describes the owner.
        /// </summary>
        /// <returns>The help text, usually from the System.Windows.Automation.AutomationProperties.HelpText property.</returns>
        protected override string GetHelpTextCore()
        {
            return "TimelineItemContainer";
        }

        /// <summary>
        /// Gets a string that describes the position of an automation peer object
        /// within pattern container. This is a protected override method.
        /// </summary>
        /// <returns>The position of an automation peer within the pattern container..</returns>
        protected sealed override string GetItemStatusCore()
        {
            var properties = GetCustomPropertyValuesCore();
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
            TimelineItemContainer owner = this.Owner as TimelineItemContainer;
            // Listing starts from the owner before the null check, so the check below guards only
            // the GroupExpandMode entry.
            var properties = owner.ListItemsControlProperties();

            if (null != owner)
            {
                properties.Add(new PropertyValuePair("GroupExpandMode", owner.GroupExpandMode));
            }

            return properties;
        }
    }
}
