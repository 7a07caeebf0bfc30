using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes PropertyGridPresenter information to the UI Automation framework.
    /// </summary>
    public class PropertyGridPresenterAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridPresenterAutomationPeer "/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public PropertyGridPresenterAutomationPeer(PropertyGridPresenter owner)
            : base(owner)
        {
            // Initialization of PropertyGridPresenterAutomationPeer.
        }

        /// <summary>
        /// Gets the owning PropertyGridPresenter.
        /// </summary>
        internal PropertyGridPresenter OwningPropertyGridPresenter
        {
            get { return this.Owner as PropertyGridPresenter; }
        }

        /// <summary>
        /// Gets the name of the control's class to which this AutomationPeer is related to.
        /// </summary>
        /// <returns>The value returned by a call to System.Reflection.MemberInfo.Name for the control's type.</returns>
        protected override string GetClassNameCore()
        {
            // The runtime type name is used, so a subclass reports its own name, while
            // GetHelpTextCore always reports PropertyGridPresenter.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the text that is associated with this PropertyGridPresenter.
        /// </summary>
        protected override string GetNameCore()
        {
            if (this.OwningPropertyGridPresenter != null)
            {
                string name = this.OwningPropertyGridPresenter.Name;

                // An unnamed presenter is named after its runtime type, the same string
                // GetClassNameCore returns.
                return string.IsNullOrEmpty(name)
                    ? this.Owner.GetType().Name
                    : name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Used by the default Silverlight automation peer, when AutomationProperties.HelpText is not provided.
        /// </summary>
        /// <returns>A string containing the name of the PropertyGridPresenter class.</returns>
        protected override string GetHelpTextCore()
        {
            return typeof(PropertyGridPresenter).Name;
        }
    }
}
