using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes the <see cref="ScaleBase"/> element to UI automation.
    /// </summary>
    public class ScaleBaseAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleBaseAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner scale.</param>
        public ScaleBaseAutomationPeer(ScaleBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the class name of the owner.
        /// </summary>
        /// <returns>The class name.</returns>
        protected override string GetClassNameCore()
        {
            // Uses the runtime type so that derived scales report their own class names.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the localized control type of the owner.
        /// </summary>
        /// <returns>The localized control type.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            string typeName = this.Owner.GetType().Name;
            // Puts a space before each capital that follows a lower-case letter or precedes one.
            // For example, "LinearScale" becomes " Linear Scale", and a capital run like
            // "ABCScale" becomes " ABC Scale".
            typeName = Regex.Replace(typeName, "((?<=[a-z])[A-Z]|[A-Z](?=[a-z]))", " $1");
            // Trim removes the leading space that the regex adds when the name starts with a
            // capital, giving "linear scale".
            return typeName.Trim().ToLower();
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
            return "ScaleBase";
        }

        /// <summary>
        /// Gets the item status of the owner.
        /// </summary>
        /// <returns>The serialized property values of the owner.</returns>
        protected sealed override string GetItemStatusCore()
        {
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();
            return PropertyValuePairExtensions.Serialize(properties);
        }

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            ScaleBase scale = this.Owner as ScaleBase;
            // The base control properties are always listed. The four scale values below are added
            // only when the cast succeeds.
            List<PropertyValuePair> properties = PropertyValuePairExtensions.ListItemsControlProperties(scale);
            if (scale != null)
            {
                properties.Add(new PropertyValuePair("CellSize", scale.CellSize));
                properties.Add(new PropertyValuePair("Max", scale.Max));
                properties.Add(new PropertyValuePair("Min", scale.Min));
                properties.Add(new PropertyValuePair("Multiplier", scale.Multiplier));
            }

            return properties;
        }
    }
}
