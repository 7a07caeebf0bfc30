using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Provides an <see cref="System.Windows.Automation.Peers.AutomationPeer"/> implementation for <see cref="Telerik.Windows.Controls.DataFormComboBoxField"/> control.
    /// </summary>
    public class DataFormComboBoxFieldAutomationPeer : DataFormDataFieldAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormComboBoxFieldAutomationPeer"/> class.
        /// </summary>
        /// <param name="comboBoxField">The <see cref="Telerik.Windows.Controls.DataFormComboBoxField"/> instance to provide the AutomationPeer for.</param>
        public DataFormComboBoxFieldAutomationPeer(Telerik.Windows.Controls.DataFormComboBoxField comboBoxField)
            : base(comboBoxField)
        {
        }

        /// <summary>
        /// Gets an object that is used for Automation.
        /// </summary>
        /// <value>The <see cref="Telerik.Windows.Controls.DataFormComboBoxField"/> instance to provide the AutomationPeer for.</value>
        public Telerik.Windows.Controls.DataFormComboBoxField OwningComboBoxField
        {
            get { return this.Owner as Telerik.Windows.Controls.DataFormComboBoxField; }
        }

        /// <summary>
        /// Gets the automation identifier for the element associated with the <see cref="DataFormComboBoxFieldAutomationPeer"/> object.
        /// </summary>
        /// <returns>
        /// The automation identifier for the element associated with the <see cref="DataFormComboBoxFieldAutomationPeer"/>.
        /// </returns>
        protected override string GetAutomationIdCore()
        {

            // A cached id comes first; after that the field's binding path is used, so the
            // id stays the same across selections, for example "DataFormComboBoxField_Name".
            if (this.OwningComboBoxField != null && !string.IsNullOrEmpty(this.OwningComboBoxField.CachedAutomationId))
            {
                return this.OwningComboBoxField.CachedAutomationId;
            }
            string str = (this.Owner as Telerik.Windows.Controls.DataFormComboBoxField) != null && (this.Owner as Telerik.Windows.Controls.DataFormComboBoxField).DataMemberBinding != null && (this.Owner as Telerik.Windows.Controls.DataFormComboBoxField).DataMemberBinding.Path != null ? (this.Owner as Telerik.Windows.Controls.DataFormComboBoxField).DataMemberBinding.Path.Path : string.Empty;

            DataFormComboBoxField comboBox = (this.Owner as DataFormComboBoxField);
            if (comboBox != null)
            {
                return string.Format("{0}_{1}", this.GetClassNameCore(), str);
            }
            return "DataFormComboBoxField";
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
            return "DataFormComboBoxField";
        }

        /// <summary>
        /// Gets the text that describes the functionality of the control associated with the <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// The name that is used for help text of <see cref="Telerik.Windows.Controls.DataFormComboBoxField"/> control.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return typeof(Telerik.Windows.Controls.DataFormComboBoxField).Name;
        }

        /// <summary>
        /// Gets a string that contains the ItemStatus in DataForm.
        /// </summary>
        /// <returns></returns>
        protected override string GetItemStatusCore()
        {
            StringBuilder statusRes = new StringBuilder();
            // Appends the combo box fields (display path, editable, selected index, selected value
            // path) after the shared fields, all separated by "!#".
            if (this.OwningComboBoxField != null)
            {
                statusRes.Append(string.Format("{0}!#", this.OwningComboBoxField.Description));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.IsReadOnly.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.Item != null ? this.OwningDataField.Item.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.Label != null ? this.OwningDataField.Label.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.LabelPosition.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.Mode.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.DisplayMemberPath != null ? OwningComboBoxField.DisplayMemberPath.ToString() : string.Empty));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.IsComboboxEditable.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.SelectedIndex.ToString()));
                statusRes.Append(string.Format("{0}!#", OwningComboBoxField.SelectedValuePath != null ? OwningComboBoxField.SelectedValuePath.ToString() : string.Empty));
                statusRes.Append(this.OwningDataField.GetBaseControlItemStatus());
                return statusRes.ToString();
            }
            return string.Empty;
        }
    }
}
