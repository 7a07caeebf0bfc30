/*
 * Exposes a BarcodeBase control to UI Automation as an editable value whose Value pattern reads
 * and writes the control's Text. Item status is a serialized list that begins with the owner's
 * ListControlProperties result and then adds the four barcode properties.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Barcode;

namespace Telerik.Windows.Automation.Peers {
    public class BarcodeBaseAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer, System.Windows.Automation.Provider.IValueProvider {

        public BarcodeBaseAutomationPeer(Telerik.Windows.Controls.Barcode.BarcodeBase owner)
            : base(owner) {

        }

        /// <summary>
        /// Always false, so automation clients are told they may call SetValue.
        /// </summary>
        bool System.Windows.Automation.Provider.IValueProvider.IsReadOnly {
            get { return false; }
        }

        string System.Windows.Automation.Provider.IValueProvider.Value {
            get { return this.OwningBarcode.Text; }
        }

        internal Telerik.Windows.Controls.Barcode.BarcodeBase OwningBarcode {
            get {
                return this.Owner as Telerik.Windows.Controls.Barcode.BarcodeBase;
            }
        }

        /// <summary>
        /// Assigning Text runs TextChangedHandler on the owner, which calls CreatePathFigures only
        /// once DefaultBarContainer is set, so before the template is applied the new text is
        /// stored but nothing is drawn.
        /// </summary>
        void System.Windows.Automation.Provider.IValueProvider.SetValue(string value) {
            this.OwningBarcode.Text = value;
        }

        /// <summary>
        /// Only the Value pattern is answered, by this peer itself, and any other pattern request
        /// gets null.
        /// </summary>
        public override object GetPattern(System.Windows.Automation.Peers.PatternInterface patternInterface) {
            if (patternInterface == System.Windows.Automation.Peers.PatternInterface.Value) {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Uses the runtime type name, so a control derived from BarcodeBase reports its own class
        /// name rather than a fixed string.
        /// </summary>
        protected override string GetClassNameCore() {
            return this.Owner.GetType().Name;
        }

        protected override string GetLocalizedControlTypeCore() {
            return "barcode";
        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore() {
            return System.Windows.Automation.Peers.AutomationControlType.Custom;
        }

        protected override string GetHelpTextCore() {
            return "BarcodeBase";
        }

        /// <summary>
        /// Sealed, and the list builder is private, so derived peers cannot change which entries
        /// the status string carries.
        /// </summary>
        protected sealed override string GetItemStatusCore() {
            var propertyValues = this.GetCustomPropertyValuesCore();
            return propertyValues.Serialize();
        }

        /// <summary>
        /// General control entries come first, then RestrictAspectRatio, Text, ShowChecksum and
        /// RenderChecksum in that order.
        /// </summary>
        private List<PropertyValuePair> GetCustomPropertyValuesCore() {
            var barcodeBase = this.Owner as BarcodeBase;
            var propertyValues = barcodeBase.ListControlProperties();

            if (barcodeBase != null) {
                propertyValues.Add(new PropertyValuePair("RestrictAspectRatio", barcodeBase.RestrictAspectRatio));
                propertyValues.Add(new PropertyValuePair("Text", barcodeBase.Text));
                propertyValues.Add(new PropertyValuePair("ShowChecksum", barcodeBase.ShowChecksum));
                propertyValues.Add(new PropertyValuePair("RenderChecksum", barcodeBase.RenderChecksum));
            }

            return propertyValues;
        }
    }
}
