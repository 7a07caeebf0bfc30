using System;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.HeatMap;
namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;

    /// <summary>
    /// Defines HeatMapLabel's implementation of the UI Automation peer.
    /// </summary>
    public class HeatMapLabelAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
    {
        /// <summary>
        /// Initializes a new instance of the HeatMapLabelAutomationPeer class.
        /// </summary>
        /// <param name="owner">HeatMapLabel instance that is associated with this peer and that it serves adapts.</param>
        public HeatMapLabelAutomationPeer(Telerik.Windows.Controls.HeatMap.HeatMapLabel owner)
            : base(owner)
        {
        }
        
        #region Properties

        /// <summary>
        /// Always read-only, so automation clients cannot set label text.
        /// </summary>
        bool IValueProvider.IsReadOnly
        {
            get 
            {
                return true;
            }
        }

        string IValueProvider.Value
        {
            get
            {
                // The label text is exposed as the Value pattern's value.
                return this.OwningLabel.LabelText;
            }
        }

        internal Telerik.Windows.Controls.HeatMap.HeatMapLabel OwningLabel
        {
            get
            {
                return this.Owner as HeatMapLabel;
            }
        }

        #endregion
        #region Methods

        void IValueProvider.SetValue(string value)
        {
            // Always throws; this matches IsReadOnly being true.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the control pattern that is associated with the specified PatternInterface.
        /// </summary>
        /// <param name="patternInterface">
        /// The requested control pattern.
        /// </param>
        /// <returns>
        /// This peer when the Value pattern is requested; null in all other cases.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only the Value pattern is supported; any other pattern returns null.
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns> The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            // Uses the runtime type name, so a type derived from the label reports its own name.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the heat map label localized type.
        /// </summary>
        /// <returns>Value that indicates the name of the control type that this peer applies to.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // The text screen readers announce as the control type.
            return "heatmap label";
        }

        /// <summary>
        /// Gets the type of the automation control.
        /// </summary>
        /// <returns>
        /// Value that indicates the name of the control type that this peer applies to.
        /// This is a localized string that describes the control type that is represented by the peer.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Exposed as a header item, each label being one entry in a row or column header.
            return AutomationControlType.HeaderItem;
        }

        /// <summary>
        /// Gets the help text that is associated with the element.
        /// </summary>
        /// <returns>The help text.</returns>
        protected override string GetHelpTextCore()
        {
            // The help text is the class name.
            return "HeatMapLabel";
        }

        /// <summary>
        /// Gets the current HeatMapLabel properties in the specified serialization format.
        /// </summary>
        /// <returns>The serialized (in the specified format) HeatMapLabel's properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // Item status carries the label's property values, serialized, for UI tests.
            var properties = this.GetCustomPropertyValuesCore();
            return properties.Serialize();
        }

        #endregion





        #region Helper Methods
        
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var heatMapLabel = this.Owner as HeatMapLabel;

            // Starts from the properties common to all controls and appends the label text and
            // hover state.
            var properties = heatMapLabel.ListControlProperties();

            if (heatMapLabel != null)
            {
                properties.Add(new PropertyValuePair("LabelText", heatMapLabel.LabelText));
                // Lets UI tests see which label is currently under the mouse.
                properties.Add(new PropertyValuePair("IsHovered", heatMapLabel.IsHovered));
            }

            return properties;
        }

        #endregion
    }
}
