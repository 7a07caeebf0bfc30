/*
 * Exposes a RadBarcodePDF417 control to UI Automation as an image whose value is its Text,
 * readable and writable through the Value pattern. Item status is a serialized list built from the
 * owner's ListControlProperties result plus the PDF417 settings. A client can read Columns, Rows,
 * EncodingMode and ErrorCorrectionLevel from it without a reference to the control.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Automation.Peers {
    public class RadBarcodePDF417AutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer, System.Windows.Automation.Provider.IValueProvider {

        public RadBarcodePDF417AutomationPeer(Telerik.Windows.Controls.RadBarcodePDF417 owner)
            : base(owner) {

        }

        /// <summary>
        /// Always false, so clients may call SetValue, which writes straight to the control's Text.
        /// </summary>
        bool System.Windows.Automation.Provider.IValueProvider.IsReadOnly {
            get { return false; }
        }

        string System.Windows.Automation.Provider.IValueProvider.Value {
            get { return this.OwningBarcode.Text; }
        }

        internal Telerik.Windows.Controls.RadBarcodePDF417 OwningBarcode {
            get {
                return this.Owner as Telerik.Windows.Controls.RadBarcodePDF417;
            }
        }

        void System.Windows.Automation.Provider.IValueProvider.SetValue(string value) {
            this.OwningBarcode.Text = value;
        }

        /// <summary>
        /// Only the Value pattern is served, by this peer itself, and any other pattern request
        /// yields null.
        /// </summary>
        public override object GetPattern(System.Windows.Automation.Peers.PatternInterface patternInterface) {
            if (patternInterface == System.Windows.Automation.Peers.PatternInterface.Value) {
                return this;
            }

            return null;
        }

        /// <summary>
        /// A fixed name, unlike the BarcodeBase peer, so a type derived from RadBarcodePDF417 would
        /// still report "RadBarcodePDF417".
        /// </summary>
        protected override string GetClassNameCore() {
            return "RadBarcodePDF417";
        }

        protected override string GetLocalizedControlTypeCore() {
            return "PDF417 barcode";
        }

        /// <summary>
        /// Reported as Image, whereas the BarcodeBase peer reports Custom.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore() {
            return System.Windows.Automation.Peers.AutomationControlType.Image;
        }

        protected override string GetHelpTextCore() {
            return "RadBarcodePDF417";
        }

        /// <summary>
        /// Sealed, with a private list builder, so derived peers cannot change what the status
        /// string contains.
        /// </summary>
        protected sealed override string GetItemStatusCore() {
            var propertyValues = this.GetCustomPropertyValuesCore();
            return propertyValues.Serialize();
        }

        /// <summary>
        /// Entries follow the general control properties in a fixed order: Text, Columns, Rows,
        /// EncodingMode, then ErrorCorrectionLevel.
        /// </summary>
        private List<PropertyValuePair> GetCustomPropertyValuesCore() {
            var radBarcodePDF417 = this.Owner as RadBarcodePDF417;
            var propertyValues = radBarcodePDF417.ListControlProperties();

            if (radBarcodePDF417 != null) {
                propertyValues.Add(new PropertyValuePair("Text", radBarcodePDF417.Text));
                propertyValues.Add(new PropertyValuePair("Columns", radBarcodePDF417.Columns));
                propertyValues.Add(new PropertyValuePair("Rows", radBarcodePDF417.Rows));
                propertyValues.Add(new PropertyValuePair("EncodingMode", radBarcodePDF417.EncodingMode));
                propertyValues.Add(new PropertyValuePair("ErrorCorrectionLevel", radBarcodePDF417.ErrorCorrectionLevel));
            }

            return propertyValues;
        }
    }
}
