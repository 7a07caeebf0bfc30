using System.Collections.Generic;
using System.Text;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using System.Linq;
namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Provides an <see cref="System.Windows.Automation.Peers.AutomationPeer"/> implementation for <see cref="Telerik.Windows.Controls.DataFormDataField"/> control.
    /// </summary>
    public class DataFormDataFieldAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormDataFieldAutomationPeer"/> class.
        /// </summary>
        /// <param name="dataField">The <see cref="Telerik.Windows.Controls.DataFormDataField"/> instance to provide the AutomationPeer for.</param>
        public DataFormDataFieldAutomationPeer(Telerik.Windows.Controls.DataFormDataField dataField)
            : base(dataField)
        {
        }

        /// <summary>
        /// Gets an object that is used for Automation.
        /// </summary>
        /// <value>The <see cref="Telerik.Windows.Controls.DataFormDataField"/> instance to provide the AutomationPeer for.</value>
        public Telerik.Windows.Controls.DataFormDataField OwningDataField
        {
            get { return this.Owner as Telerik.Windows.Controls.DataFormDataField; }
        }

        /// <summary>
        /// Gets the automation identifier for the element associated with the <see cref="DataFormDataFieldAutomationPeer"/> object.
        /// </summary>
        /// <returns>
        /// The automation identifier for the element associated with the <see cref="DataFormDataFieldAutomationPeer"/>.
        /// </returns>
        protected override string GetAutomationIdCore()
        {

            // A cached automation id takes precedence over the computed one.
            if (OwningDataField != null && !string.IsNullOrEmpty(OwningDataField.CachedAutomationId))
            {
                return OwningDataField.CachedAutomationId;
            }
            // Fallback id: class name plus the binding path, for example "DataFormDataField_Name";
            // with no binding or path it ends in "_".
            string str = (this.Owner as Telerik.Windows.Controls.DataFormDataField) != null && (this.Owner as Telerik.Windows.Controls.DataFormDataField).DataMemberBinding != null && (this.Owner as Telerik.Windows.Controls.DataFormDataField).DataMemberBinding.Path != null ? (this.Owner as Telerik.Windows.Controls.DataFormDataField).DataMemberBinding.Path.Path : string.Empty;
            return string.Format("{0}_{1}", this.GetClassNameCore(), str);
        }

        /// <summary>
        /// Gets the <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> for the element that is targeted by the current UI.
        /// </summary>
        /// <returns>
        /// The <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> for the element that is targeted by the current UI.
        /// </returns>
        protected override AutomationPeer GetLabeledByCore()
        {
            // The first TextBlock child serves as the label; null if there are no children or no
            // TextBlock.
            List<AutomationPeer> list = this.GetChildrenCore();
            if (list != null && list.Count > 0)
            {
                return list.FirstOrDefault(p => p is TextBlockAutomationPeer);
            }
            return null;
        }

        /// <summary>
        /// Gets an <see cref="System.Windows.Automation.Peers.AutomationControlType"/> that is associated with the <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// The value <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Custom"/>.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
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
            return "DataFormDataField";
        }

        /// <summary>
        /// Gets the text that describes the functionality of the control associated with the <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// The name that is used for help text of <see cref="Telerik.Windows.Controls.DataFormDataField"/> control.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return typeof(Telerik.Windows.Controls.DataFormDataField).Name;
        }

        /// <summary>
        /// Gets a string that contains the ItemStatus in DataForm.
        /// </summary>
        /// <returns></returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwningDataField != null)
            {

                StringBuilder statusRes = new StringBuilder();

                // Status fields are joined with the separator "!#" in a fixed order, then the base
                // control status is appended; readers depend on that order.
                statusRes.Append(string.Format("{0}!#", this.OwningDataField.Description));
                statusRes.Append(string.Format("{0}!#", OwningDataField.IsReadOnly.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningDataField.Item != null ? OwningDataField.Item.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningDataField.Label != null ? OwningDataField.Label.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningDataField.LabelPosition.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningDataField.Mode.ToString()));

                statusRes.Append(this.OwningDataField.GetBaseControlItemStatus());
                return statusRes.ToString();
            }
            return string.Empty;
        }
    }
}
