/*
 * Exposes a RadBarcodeQR control to UI Automation as an image whose Text is both read and written
 * through the Value pattern. Item status is a serialized list that starts from the owner's
 * ListControlProperties result and appends the QR settings. Those settings are Text, Mode,
 * Version, ErrorCorrectionLevel, ECI, FNC1 and ApplicationIndicator, so a client can check the
 * whole encoding setup from one string.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Automation.Peers {
    public class RadBarcodeQRAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer, System.Windows.Automation.Provider.IValueProvider {

        public RadBarcodeQRAutomationPeer(Telerik.Windows.Controls.RadBarcodeQR owner)
            : base(owner) {

        }

        /// <summary>
        /// Always false, so clients are allowed to call SetValue.
        /// </summary>
        bool System.Windows.Automation.Provider.IValueProvider.IsReadOnly {
            get { return false; }
        }

        string System.Windows.Automation.Provider.IValueProvider.Value {
            get { return this.OwningBarcodeQR.Text; }
        }

        internal Telerik.Windows.Controls.RadBarcodeQR OwningBarcodeQR {
            get {
                return this.Owner as Telerik.Windows.Controls.RadBarcodeQR;
            }
        }

        /// <summary>
        /// Writes the control's Text directly; the peer does not check or transform the value
        /// first.
        /// </summary>
        void System.Windows.Automation.Provider.IValueProvider.SetValue(string value) {
            this.OwningBarcodeQR.Text = value;
        }

        /// <summary>
        /// Answers only the Value pattern, with this peer, and returns null for every other
        /// pattern.
        /// </summary>
        public override object GetPattern(System.Windows.Automation.Peers.PatternInterface patternInterface) {
            if (patternInterface == System.Windows.Automation.Peers.PatternInterface.Value) {
                return this;
            }

            return null;
        }

        /// <summary>
        /// A fixed name, so a type derived from RadBarcodeQR would still report "RadBarcodeQR".
        /// </summary>
        protected override string GetClassNameCore() {
            return "RadBarcodeQR";
        }

        protected override string GetLocalizedControlTypeCore() {
            return "QR code";
        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore() {
            return System.Windows.Automation.Peers.AutomationControlType.Image;
        }

        protected override string GetHelpTextCore() {
            return "RadBarcodeQR";
        }

        /// <summary>
        /// Sealed, and the list builder is private, so derived peers cannot add or remove status
        /// entries.
        /// </summary>
        protected sealed override string GetItemStatusCore() {
            var propertyValues = this.GetCustomPropertyValuesCore();
            return propertyValues.Serialize();
        }

        /// <summary>
        /// The seven QR entries are appended after the general control properties in a fixed order,
        /// which a client parsing the status string can rely on.
        /// </summary>
        private List<PropertyValuePair> GetCustomPropertyValuesCore() {
            var radBarcodeQr = this.Owner as RadBarcodeQR;
            var propertyValues = radBarcodeQr.ListControlProperties();

            if (radBarcodeQr != null) {
                propertyValues.Add(new PropertyValuePair("Text", radBarcodeQr.Text));
                propertyValues.Add(new PropertyValuePair("Mode", radBarcodeQr.Mode));
                propertyValues.Add(new PropertyValuePair("Version", radBarcodeQr.Version));
                propertyValues.Add(new PropertyValuePair("ErrorCorrectionLevel", radBarcodeQr.ErrorCorrectionLevel));
                propertyValues.Add(new PropertyValuePair("ECI", radBarcodeQr.ECI));
                propertyValues.Add(new PropertyValuePair("FNC1", radBarcodeQr.FNC1));
                propertyValues.Add(new PropertyValuePair("ApplicationIndicator", radBarcodeQr.ApplicationIndicator));
            }

            return propertyValues;
        }
    }
}
