using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes <see cref="QualitativeRange"/> type information to UI Automation. 
    /// </summary>
    public class QualitativeRangeAutomationPeer : global::System.Windows.Automation.Peers.FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QualitativeRangeAutomationPeer" /> class. 
        /// </summary>
        /// <param name="owner">The element associated with this automation peer.</param>
        public QualitativeRangeAutomationPeer(QualitativeRange owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class. </returns>
        protected override string GetClassNameCore()
        {
            // The class name reported here is fixed, so a subclass of QualitativeRange still
            // reports this name unless it supplies its own peer.
            return "QualitativeRange";
        }

        /// <summary>
        /// Gets the localized description of the control.
        /// </summary>
        /// <returns>The localized description.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "qualitative range";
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
            return "QualitativeRange";
        }

        /// <summary>
        /// Gets the item status as the serialized collection of <see cref="PropertyValuePair"/> 
        /// containing the custom properties for the owner control.
        /// </summary>
        /// <returns>The serialized custom properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // The item status carries the owner's settings as one serialized string of name and
            // value pairs.
            var positions = this.GetCustomPropertyValuesCore();

            return positions.Serialize();
        }

        private System.Collections.Generic.List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            // The cast yields null when the owner is not a QualitativeRange, yet the list is built
            // from it on the next line before the null check.
            var control = this.Owner as QualitativeRange;

            System.Collections.Generic.List<PropertyValuePair> values = control.ListControlProperties();
            // Brush and Value are added only after the shared control properties, so they always
            // come last in the list.
            if (control != null)
            {
                values.Add(new PropertyValuePair("Brush", control.Brush));
                values.Add(new PropertyValuePair("Value", control.Value));
            }

            return values;
        }
    }
}
