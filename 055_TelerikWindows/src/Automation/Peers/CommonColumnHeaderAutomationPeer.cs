/*
 * Exposes a common column header to UI Automation as a custom element. When the header has
 * content, its text serves as both the name and the automation id. The item status carries the
 * exported column span and width so they can be read through automation.
 */
namespace Telerik.Windows.Automation.Peers
{
    using System.Text;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// <see cref="FrameworkElementAutomationPeer"/> based automation peer for the <see cref="CommonColumnHeader"/> control.
    /// </summary>
    public class CommonColumnHeaderAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonColumnHeaderAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public CommonColumnHeaderAutomationPeer(CommonColumnHeader owner)
            : base(owner)
        {
        }

        internal CommonColumnHeader OwnerCommonColumnHeader
        {
            get
            {
                return (CommonColumnHeader)this.Owner;
            }
        }

        /// <summary>
        /// Gets the name core.
        /// </summary>
        protected override string GetNameCore()
        {
            // Uses the content's ToString, so non-string content yields its type's text form.
            var content = this.OwnerCommonColumnHeader.Content;
            if (content != null)
            {
                return content.ToString();
            }

            return "CommonColumnHeader";
        }

        /// <summary>
        /// Gets the help text core.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            return "CommonColumnHeader";
        }

        /// <summary>
        /// Gets the automation id core.
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            // This matches the name logic, so a header with content has the same name and
            // automation id.
            var content = this.OwnerCommonColumnHeader.Content;
            if (content != null)
            {
                return content.ToString();
            }

            return base.GetAutomationIdCore();
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Puts the fields in a fixed order with "!#" between them. A span of 2 and a width of 100
        /// give "2!#100!#" followed by the base status.
        /// </summary>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerCommonColumnHeader != null)
            {
                StringBuilder returnValue = new StringBuilder();
                returnValue.Append(string.Format("{0}!#", this.OwnerCommonColumnHeader.ExportedElementColumnSpan.ToString()));
                returnValue.Append(string.Format("{0}!#", this.OwnerCommonColumnHeader.ExportedElementWidth.ToString()));
                returnValue.Append(this.OwnerCommonColumnHeader.GetBaseControlItemStatus());

                return returnValue.ToString();
            }

            return string.Empty;
        }
    }
}
