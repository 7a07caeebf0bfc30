using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the DataField that displays a check box editor in its content.
    /// </summary>
    public class DataFormCheckBoxField : DataFormDataField
    {
        /// <summary>
        /// Identifies the <see cref="DataFormCheckBoxField.IsThreeState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty =
            DependencyProperty.Register("IsThreeState", typeof(bool), typeof(DataFormCheckBoxField), new PropertyMetadata(null));

        /// <summary>
        /// Holds the automation id read when the peer is created, so the peer can reach it through
        /// this field instead of reading the attached property again.
        /// </summary>
        private string cachedAutomationId;

        /// <summary>
        /// Gets a value indicating whether the field can have three states in edit mode.
        /// </summary>
        /// <value>
        /// True if the field is with three states; otherwise - false.
        /// </value>

        public bool IsThreeState
        {
            // The property is registered with null as its default, so this cast to bool is only
            // valid once a value has been set or bound.
            get { return (bool)this.GetValue(DataFormCheckBoxField.IsThreeStateProperty); }
            set { this.SetValue(DataFormCheckBoxField.IsThreeStateProperty, value); }
        }

        /// <summary>
        /// Gets the property, which is related to the editor in the content.
        /// It defines what kind of property is going to be added to the generic data templates of the data field.
        /// This property is set when we need to specify the editor type.
        /// </summary>
        /// <returns></returns>
        protected internal override System.Windows.DependencyProperty GetControlBindingProperty()
        {
            return ToggleButton.IsCheckedProperty;
        }

        /// <summary>
        /// Gets the control corresponding to the field.
        /// </summary>
        /// <returns></returns>
        protected override Control GetControl()
        {
            // The editor binds to the property returned by GetControlBindingProperty, so a
            // subclass that overrides it changes the editor's target property too.
            DependencyProperty p = this.GetControlBindingProperty();
            CheckBox checkbox = new CheckBox();
            // Without a DataMemberBinding the check box is created unbound and shows only its own
            // state.
            if (this.DataMemberBinding != null)
            {
                checkbox.SetBinding(p, this.DataMemberBinding);
            }

            // Bound back to this field, so later changes to IsThreeState or IsReadOnly reach an
            // editor that already exists.
            checkbox.SetBinding(ToggleButton.IsThreeStateProperty, new Binding("IsThreeState") { Source = this });
            // The editor is enabled exactly when the field is not read-only.
            checkbox.SetBinding(CheckBox.IsEnabledProperty, new Binding("IsReadOnly") { Source = this, Converter = new InvertedBooleanConverter() });

            return checkbox;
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
            // The id is read before the peer is built, so the peer can see the current value.
            this.CachedAutomationId = System.Windows.Automation.AutomationProperties.GetAutomationId(this);

            return new DataFormCheckBoxFieldAutomationPeer(this);
        }
    }
}
