using Telerik.Windows.Controls;
using Telerik.Windows.Controls.HeatMap;
namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Defines HeatMapRowLabelsControl's implementation of the UI Automation peer.
    /// </summary>
    public class HeatMapRowLabelsControlAutomationPeer : HeatMapLabelsControlAutomationPeerBase
    {
        /// <summary>
        /// Initializes a new instance of the HeatMapRowLabelsControlAutomationPeer class.
        /// </summary>
        /// <param name="owner">HeatMapRowLabelsControl instance that is associated with this peer and that it serves adapts.</param>
        public HeatMapRowLabelsControlAutomationPeer(Telerik.Windows.Controls.HeatMap.HeatMapRowLabelsControl owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the heat map row labels control localized type.
        /// </summary>
        /// <returns>Value that indicates the name of the control type that this peer applies to.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "row labels";
        }

        /// <summary>
        /// Gets the help text that is associated with the element.
        /// </summary>
        /// <returns>The help text.</returns>
        protected override string GetHelpTextCore()
        {
            return "HeatMapRowLabelsControl";
        }

        /// <summary>
        /// Gets the current HeatMapRowLabelsControl properties in the specified serialization format.
        /// </summary>
        /// <returns>The serialized (in the specified format) HeatMapRowLabelsControl's properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            var properties = this.GetCustomPropertyValuesCore();
            return properties.Serialize();
        }

        #region Helper Methods

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var heatMapRowLabelsControl = this.Owner as Telerik.Windows.Controls.HeatMap.HeatMapRowLabelsControl;

            var properties = heatMapRowLabelsControl.ListControlProperties();

            if (heatMapRowLabelsControl != null)
            {
                properties.Add(new PropertyValuePair("LabelHorizontalAlignment", heatMapRowLabelsControl.LabelHorizontalAlignment));
                properties.Add(new PropertyValuePair("LabelVerticalAlignment", heatMapRowLabelsControl.LabelVerticalAlignment));
                properties.Add(new PropertyValuePair("LabelClipToBounds", heatMapRowLabelsControl.LabelClipToBounds));
                properties.Add(new PropertyValuePair("CellBorderThickness", heatMapRowLabelsControl.CellBorderThickness));
                properties.Add(new PropertyValuePair("Position", heatMapRowLabelsControl.Position));
                properties.Add(new PropertyValuePair("RowsCount", heatMapRowLabelsControl.RowsCount));
            }

            return properties;
        }
        #endregion
    }
}
