using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes <see cref="QuantitativeScaleContainer"/> type information to UI Automation. 
    /// </summary>
    public class QuantitativeScaleContainerAutomationPeer : global::System.Windows.Automation.Peers.FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuantitativeScaleContainerAutomationPeer" /> class. 
        /// </summary>
        /// <param name="owner">The element associated with this automation peer.</param>
        public QuantitativeScaleContainerAutomationPeer(QuantitativeScaleContainer owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class. </returns>
        protected override string GetClassNameCore()
        {
            // The class name is fixed, so subclasses report this name unless they supply their own
            // peer.
            return "QuantitativeScaleContainer";
        }

        /// <summary>
        /// Gets the localized description of the control.
        /// </summary>
        /// <returns>The localized description.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "quantitative scale";
        }

        /// <summary>
        /// Gets the automation peer control type.
        /// </summary>
        /// <returns>The automation peer control type.</returns>
        protected override global::System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            return global::System.Windows.Automation.Peers.AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets a string that describes the purpose of the control. 
        /// </summary>
        /// <returns>A string that describes the purpose of the control.</returns>
        protected override string GetHelpTextCore()
        {
            return "QuantitativeScaleContainer";
        }

        /// <summary>
        /// Gets the item status as the serialized collection of <see cref="PropertyValuePair"/> 
        /// containing the custom properties for the owner control.
        /// </summary>
        /// <returns>The serialized custom properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // The item status carries the scale container's settings as one serialized string of
            // name and value pairs.
            var positions = this.GetCustomPropertyValuesCore();

            return positions.Serialize();
        }

        private System.Collections.Generic.List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            // The cast yields null for any other owner type, yet the list is built from it on the
            // next line before the null check.
            var control = this.Owner as QuantitativeScaleContainer;

            System.Collections.Generic.List<PropertyValuePair> values = control.ListItemsControlProperties();
            if (control != null)
            {
                // Range and TextFormatString come after the items control properties, in this
                // order.
                values.Add(new PropertyValuePair("Range", control.Range));
                values.Add(new PropertyValuePair("TextFormatString", control.TextFormatString));
            }

            return values;
        }
    }
}
