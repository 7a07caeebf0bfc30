using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the DataField that displays a date editor in its content.
    /// </summary>
    public class DataFormDateField : DataFormDataField
    {
        /// <summary>
        /// Automation id captured when the date field's peer is created.
        /// </summary>
        private string cachedAutomationId;

        /// <summary>
        /// Gets the control corresponding to the field.
        /// </summary>
        /// <returns></returns>
        protected override Control GetControl()
        {
            // Comes from GetControlBindingProperty below, which is
            // RadDateTimePicker.SelectedDateProperty.
            DependencyProperty p = this.GetControlBindingProperty();

            RadDatePicker picker = new RadDatePicker();
            if (this.DataMemberBinding != null)
            {
                // The data member binds to the picker's SelectedDate.
                picker.SetBinding(p, this.DataMemberBinding);
            }

            // Bound to IsReadOnly through the inverting converter, so the picker is disabled while
            // the field is read-only.
            picker.SetBinding(RadDatePicker.IsEnabledProperty, new Binding("IsReadOnly") { Source = this, Converter = new InvertedBooleanConverter() });

            return picker;
        }

        internal string CachedAutomationId
        {
            get
            {
                return this.cachedAutomationId;
            }

            set
            {
                this.cachedAutomationId = value;
            }
        }

        /// <summary>
        /// Called when [create automation peer].
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The date field has no peer class of its own and uses the general data field peer.
            this.CachedAutomationId = System.Windows.Automation.AutomationProperties.GetAutomationId(this);

            return new DataFormDataFieldAutomationPeer(this);
        }

        /// <summary>
        /// Gets the property, which is related to the editor in the content.
        /// It defines what kind of property is going to be added to the generic data templates of the data field.
        /// This property is set when we need to specify the editor type.
        /// </summary>
        /// <returns></returns>
        protected internal override System.Windows.DependencyProperty GetControlBindingProperty()
        {
            return RadDateTimePicker.SelectedDateProperty;
        }
    }
}
