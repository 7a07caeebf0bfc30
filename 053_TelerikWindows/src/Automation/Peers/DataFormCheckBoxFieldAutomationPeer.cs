using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Provides an <see cref="System.Windows.Automation.Peers.AutomationPeer"/> implementation for <see cref="Telerik.Windows.Controls.DataFormCheckBoxField"/> control.
    /// </summary>
    public class DataFormCheckBoxFieldAutomationPeer : DataFormDataFieldAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormCheckBoxFieldAutomationPeer"/> class.
        /// </summary>
        /// <param name="checkBoxField">The <see cref="Telerik.Windows.Controls.DataFormCheckBoxField"/> instance to provide the AutomationPeer for.</param>
        public DataFormCheckBoxFieldAutomationPeer(Telerik.Windows.Controls.DataFormCheckBoxField checkBoxField)
            : base(checkBoxField)
        {
        }

        /// <summary>
        /// Gets an object that is used for Automation.
        /// </summary>
        /// <value>The <see cref="Telerik.Windows.Controls.DataFormCheckBoxField"/> instance to provide the AutomationPeer for.</value>
        public Telerik.Windows.Controls.DataFormCheckBoxField OwningCheckBoxField
        {
            get { return this.Owner as Telerik.Windows.Controls.DataFormCheckBoxField; }
        }

        /// <summary>
        /// Gets the automation identifier for the element associated with the <see cref="DataFormCheckBoxFieldAutomationPeer"/> object.
        /// </summary>
        /// <returns>
        /// The automation identifier for the element associated with the <see cref="DataFormCheckBoxFieldAutomationPeer"/>.
        /// </returns>
        protected override string GetAutomationIdCore()
        {

            // Same id rules as the base peer, using the check box field's own binding path.
            if (this.OwningCheckBoxField != null && !string.IsNullOrEmpty(this.OwningCheckBoxField.CachedAutomationId))
            {
                return this.OwningCheckBoxField.CachedAutomationId;
            }
            string str = (this.Owner as Telerik.Windows.Controls.DataFormCheckBoxField) != null && (this.Owner as Telerik.Windows.Controls.DataFormCheckBoxField).DataMemberBinding != null && (this.Owner as Telerik.Windows.Controls.DataFormCheckBoxField).DataMemberBinding.Path != null ? (this.Owner as Telerik.Windows.Controls.DataFormCheckBoxField).DataMemberBinding.Path.Path : string.Empty;
            return string.Format("{0}_{1}", this.GetClassNameCore(), str);
        }

        /// <summary>
        /// Gets the name of the class that is associated with the element.
        /// </summary>
        /// <returns>
        /// The name of the class that is associated with the element that
        /// is associated with this <see cref="FrameworkElementAutomationPeer"/>.
        /// </returns>
        protected override string GetClassNameCore()
        {
            if (this.Owner != null)
            {
                return this.Owner.GetType().Name;
            }
            return "DataFormCheckBoxField";
        }

        /// <summary>
        /// Gets the text that describes the functionality of the control associated with the <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// The name that is used for help text of <see cref="Telerik.Windows.Controls.DataFormCheckBoxField"/> control.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return typeof(Telerik.Windows.Controls.DataFormCheckBoxField).Name;
        }

        /// <summary>
        /// Gets a string that contains the ItemStatus in DataForm.
        /// </summary>
        /// <returns></returns>
        protected override string GetItemStatusCore()
        {
            // Adds IsThreeState after the shared fields, in the same "!#"-separated layout the
            // base peer uses.
            if (this.OwningCheckBoxField != null)
            {
                StringBuilder statusRes = new StringBuilder();

                statusRes.Append(string.Format("{0}!#", this.OwningCheckBoxField.Description != null ? this.OwningDataField.Description.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningCheckBoxField.IsReadOnly.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningCheckBoxField.Item != null ? this.OwningDataField.Item.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningCheckBoxField.Label != null ? this.OwningDataField.Label.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningCheckBoxField.LabelPosition.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningCheckBoxField.Mode.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningCheckBoxField.IsThreeState.ToString()));

                statusRes.Append(this.OwningDataField.GetBaseControlItemStatus());
                return statusRes.ToString();
            }
            return string.Empty;
        }
    }
}
