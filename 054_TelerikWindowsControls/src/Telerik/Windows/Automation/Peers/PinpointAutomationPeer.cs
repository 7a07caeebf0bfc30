using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes the <see cref="Pinpoint"/> element to UI automation.
    /// </summary>
    public class PinpointAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PinpointAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner pinpoint.</param>
        public PinpointAutomationPeer(Pinpoint owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the class name of the owner.
        /// </summary>
        /// <returns>The class name.</returns>
        protected override string GetClassNameCore()
        {
            return "Pinpoint";
        }

        /// <summary>
        /// Gets the localized control type of the owner.
        /// </summary>
        /// <returns>The localized control type.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // Unlike the scale and gauge peers, this type name is a fixed lower-case phrase rather
            // than one built from the runtime type name.
            return "pin point";
        }

        /// <summary>
        /// Gets the automation control type of the owner.
        /// </summary>
        /// <returns>The automation control type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the help text of the owner.
        /// </summary>
        /// <returns>The help text.</returns>
        protected override string GetHelpTextCore()
        {
            return "Pinpoint";
        }

        /// <summary>
        /// Gets the item status of the owner.
        /// </summary>
        /// <returns>The serialized property values of the owner.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // Item status carries all of the owner's property values as one serialized string, so
            // automation clients can read them through a single property.
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();
            return PropertyValuePairExtensions.Serialize(properties);
        }

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            // The cast yields null when the owner is not a Pinpoint. The list helper is still
            // called with that result, and only the StrokeThickness entry depends on the null
            // check.
            Pinpoint pinpoint = this.Owner as Pinpoint;
            List<PropertyValuePair> properties = PropertyValuePairExtensions.ListControlProperties(pinpoint);
            if (pinpoint != null)
            {
                properties.Add(new PropertyValuePair("StrokeThickness", pinpoint.StrokeThickness));
            }

            return properties;
        }
    }
}
