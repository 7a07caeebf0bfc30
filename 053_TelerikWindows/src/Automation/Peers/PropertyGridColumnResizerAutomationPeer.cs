using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes PropertyGridColumnResizer information to the UI Automation framework.
    /// </summary>
    public class PropertyGridColumnResizerAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridColumnResizerAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public PropertyGridColumnResizerAutomationPeer(PropertyGridColumnResizer owner)
            : base(owner)
        {
            // Initialization of PropertyGridColumnResizerAutomationPeer.
        }

        private PropertyGridColumnResizer OwningColumnResizer
        {
            get { return this.Owner as PropertyGridColumnResizer; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Custom.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the name of the control's class to which this AutomationPeer is related to.
        /// </summary>
        /// <returns>The value returned by a call to System.Reflection.MemberInfo.Name for the control's type.</returns>
        protected override string GetClassNameCore()
        {
            return typeof(PropertyGridColumnResizer).Name;
        }

        /// <summary>
        /// Gets the text that is associated with this PropertyGridColumnResizer.
        /// </summary>
        protected override string GetNameCore()
        {
            return this.GetSpecificInformation();
        }

        /// <summary>
        /// Used by the default Silverlight automation peer, when AutomationProperties.HelpText is not provided.
        /// </summary>
        /// <returns>A string containing the name of the PropertyGridColumnResizer class.</returns>
        protected override string GetHelpTextCore()
        {
            return typeof(PropertyGridColumnResizer).Name;
        }

        /// <summary>
        /// This property should be used when testing the controls with Watir. If the ID is not set in the markup CachedAutomationId will be empty string.
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            // A set CachedAutomationId wins. Otherwise the id equals the name from
            // GetSpecificInformation.
            if (this.OwningColumnResizer != null && !string.IsNullOrEmpty(this.OwningColumnResizer.CachedAutomationId))
            {
                return this.OwningColumnResizer.CachedAutomationId;
            }

            return this.GetSpecificInformation();
        }

        /// <summary>
        /// Get the string corrsponding with this object.
        /// </summary>
        /// <returns>The one from the base call.</returns>
        internal string GetSpecificInformation()
        {
            if (this.OwningColumnResizer != null)
            {
                string name = this.OwningColumnResizer.Name;

                // An unnamed resizer reports the plain class name. One named "Col" gives
                // "ColPropertyGridColumnResizer". Both forms contain "PropertyGridColumnResizer",
                // which PropertyGridFieldAutomationPeer matches to find and drop this peer.
                return string.IsNullOrEmpty(name)
                    ? this.GetClassNameCore()
                    : string.Format("{0}PropertyGridColumnResizer", name);
            }

            return this.GetClassNameCore();
        }

        /// <summary>
        /// Gets the item status that is the string description of a control's visual status, such as Normal or Offscreen.
        /// As opposed to Silverlight's implementation of Automation framework this property is added in order to provide additional
        /// information about our controls for UIAVerify and other automation testing tools.
        /// </summary>
        protected override string GetItemStatusCore()
        {
            if (this.OwningColumnResizer != null)
            {
                StringBuilder builder = new StringBuilder();
                // The resizer adds no fields of its own, only the base status.
                builder.Append(this.OwningColumnResizer.GetBaseControlItemStatus());

                return builder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
