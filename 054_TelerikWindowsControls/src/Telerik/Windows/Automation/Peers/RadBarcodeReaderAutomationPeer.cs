/*
 * Exposes a RadBarcodeReader control to UI Automation. Its Value pattern is mapped to ResultText
 * rather than to any Text property, so a client reads or overwrites the shown decoding result.
 * Item status is a serialized list from the owner's ListControlProperties result plus the two
 * button captions and the result text.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Automation.Peers {
    public class RadBarcodeReaderAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer, System.Windows.Automation.Provider.IValueProvider {

        public RadBarcodeReaderAutomationPeer(Telerik.Windows.Controls.RadBarcodeReader owner)
            : base(owner) {

        }

        /// <summary>
        /// Always false, so a client may replace the shown result through SetValue.
        /// </summary>
        bool System.Windows.Automation.Provider.IValueProvider.IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// Reads ResultText, so the automation value is whatever the reader currently shows as its
        /// result.
        /// </summary>
        string System.Windows.Automation.Provider.IValueProvider.Value {
            get { return this.OwningRadBarcodeReader.ResultText; }
        }

        internal Telerik.Windows.Controls.RadBarcodeReader OwningRadBarcodeReader {
            get {
                return this.Owner as Telerik.Windows.Controls.RadBarcodeReader;
            }
        }

        /// <summary>
        /// Writes ResultText directly, which changes the shown result without running any decoding.
        /// </summary>
        void System.Windows.Automation.Provider.IValueProvider.SetValue(string value) {
            this.OwningRadBarcodeReader.ResultText = value;
        }

        /// <summary>
        /// Only the Value pattern is served, by this peer itself, and other pattern requests get
        /// null.
        /// </summary>
        public override object GetPattern(System.Windows.Automation.Peers.PatternInterface patternInterface) {
            if (patternInterface == System.Windows.Automation.Peers.PatternInterface.Value) {
                return this;
            }

            return null;
        }

        protected override string GetClassNameCore() {
            return "RadBarcodeReader";
        }

        protected override string GetLocalizedControlTypeCore() {
            return "Barcode Reader";
        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore() {
            return System.Windows.Automation.Peers.AutomationControlType.Custom;
        }

        protected override string GetHelpTextCore() {
            return "RadBarcodeReader";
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
        /// Adds OpenButtonText, DecodeButtonText and ResultText, in that order, after the general
        /// control entries.
        /// </summary>
        private List<PropertyValuePair> GetCustomPropertyValuesCore() {
            var radBarcodeReader = this.Owner as RadBarcodeReader;
            var propertyValues = radBarcodeReader.ListControlProperties();

            if (radBarcodeReader != null) {
                propertyValues.Add(new PropertyValuePair("OpenButtonText", radBarcodeReader.OpenButtonText));
                propertyValues.Add(new PropertyValuePair("DecodeButtonText", radBarcodeReader.DecodeButtonText));
                propertyValues.Add(new PropertyValuePair("ResultText", radBarcodeReader.ResultText));
            }

            return propertyValues;
        }
    }
}
