using Telerik.Windows.Controls;
using Telerik.Windows.Controls.HeatMap;
namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Defines HeatMapColumnLabelsControl's implementation of the UI Automation peer.
    /// </summary>
    public class HeatMapColumnLabelsControlAutomationPeer : HeatMapLabelsControlAutomationPeerBase
    {
        /// <summary>
        /// Initializes a new instance of the HeatMapColumnLabelsControlAutomationPeer class.
        /// </summary>
        /// <param name="owner">HeatMapColumnLabelsControl instance that is associated with this peer and that it serves adapts.</param>
        public HeatMapColumnLabelsControlAutomationPeer(Telerik.Windows.Controls.HeatMap.HeatMapColumnLabelsControl owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the heat map column labels control localized type.
        /// </summary>
        /// <returns>Value that indicates the name of the control type that this peer applies to.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // The text screen readers announce as the control type.
            return "column labels";
        }

        /// <summary>
        /// Gets the help text that is associated with the element.
        /// </summary>
        /// <returns>The help text.</returns>
        protected override string GetHelpTextCore()
        {
            // The help text is the class name.
            return "HeatMapColumnLabelsControl";
        }

        /// <summary>
        /// Gets the current HeatMapColumnLabelsControl properties in the specified serialization format.
        /// </summary>
        /// <returns>The serialized (in the specified format) HeatMapColumnLabelsControl's properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // Item status carries the column labels' property values, serialized, for UI tests.
            var properties = this.GetCustomPropertyValuesCore();
            return properties.Serialize();
        }

        #region Helper Methods

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var heatMapColumnLabelsControl = this.Owner as Telerik.Windows.Controls.HeatMap.HeatMapColumnLabelsControl;

            // Starts from the properties common to all controls and appends the column label ones
            // below.
            var properties = heatMapColumnLabelsControl.ListControlProperties();

            if (heatMapColumnLabelsControl != null)
            {
                properties.Add(new PropertyValuePair("LabelHorizontalAlignment", heatMapColumnLabelsControl.LabelHorizontalAlignment));
                properties.Add(new PropertyValuePair("LabelVerticalAlignment", heatMapColumnLabelsControl.LabelVerticalAlignment));
                properties.Add(new PropertyValuePair("LabelClipToBounds", heatMapColumnLabelsControl.LabelClipToBounds));
                properties.Add(new PropertyValuePair("CellBorderThickness", heatMapColumnLabelsControl.CellBorderThickness));
                properties.Add(new PropertyValuePair("Position", heatMapColumnLabelsControl.Position));
                // Reports the number of columns, the count the labels are laid out for.
                properties.Add(new PropertyValuePair("ColumnsCount", heatMapColumnLabelsControl.ColumnsCount));
                // Only column labels report a rotation angle; the row labels peer has no such
                // entry.
                properties.Add(new PropertyValuePair("LabelRotationAngle", heatMapColumnLabelsControl.LabelRotationAngle));
            }

            return properties;
        }

        #endregion
    }
}
