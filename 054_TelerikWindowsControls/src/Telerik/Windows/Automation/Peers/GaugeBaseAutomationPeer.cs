using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes the <see cref="GaugeBase"/> control to UI automation.
    /// </summary>
    public class GaugeBaseAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeBaseAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner gauge.</param>
        public GaugeBaseAutomationPeer(GaugeBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the class name of the owner.
        /// </summary>
        /// <returns>The class name.</returns>
        protected override string GetClassNameCore()
        {
            // Uses the runtime type so that each concrete gauge reports its own class name.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the localized control type of the owner.
        /// </summary>
        /// <returns>The localized control type.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            string typeName = this.Owner.GetType().Name;
            // The "Rad" prefix is removed first; otherwise the regex would split it off as its own
            // word. For example, "RadCircularGauge" becomes "circular gauge".
            typeName = Regex.Replace(typeName, "^Rad", string.Empty);
            typeName = Regex.Replace(typeName, "((?<=[a-z])[A-Z]|[A-Z](?=[a-z]))", " $1");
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
            return "GaugeBase";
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
            GaugeBase gauge = this.Owner as GaugeBase;
            List<PropertyValuePair> properties = PropertyValuePairExtensions.ListItemsControlProperties(gauge);
            if (gauge != null)
            {
                properties.Add(new PropertyValuePair("CellHeight", gauge.CellHeight));
                properties.Add(new PropertyValuePair("CellSize", gauge.CellSize));
                properties.Add(new PropertyValuePair("CellWidth", gauge.CellWidth));
                // OriginalSize is the size most recently recorded by CalculateCellSize. It is
                // internal, so this item status is where automation can see it.
                properties.Add(new PropertyValuePair("OriginalSize", gauge.OriginalSize));
            }

            return properties;
        }
    }
}
