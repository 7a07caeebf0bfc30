using Telerik.Windows.Controls;
using Telerik.Windows.Controls.HeatMap;
namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Defines HeatMapColorGrid's implementation of the UI Automation peer.
    /// </summary>
    public class HeatMapColorGridAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the HeatMapColorGridAutomationPeer class.
        /// </summary>
        /// <param name="owner">HeatMapColorGrid instance that is associated with this peer and that it serves adapts.</param>
        public HeatMapColorGridAutomationPeer(Telerik.Windows.Controls.HeatMap.HeatMapColorGrid owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            // A fixed class name, so UI tests can find the grid by it.
            return "HeatMapColorGrid";
        }

        /// <summary>
        /// Gets the heat map color grid localized type.
        /// </summary>
        /// <returns>Value that indicates the name of the control type that this peer applies to.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // The text screen readers announce as the control type.
            return "color grid";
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
            // Exposed as an image, since the grid is a drawing of colored cells and not
            // interactive items.
            return AutomationControlType.Image;
        }

        /// <summary>
        /// Gets the help text that is associated with the element.
        /// </summary>
        /// <returns>The help text.</returns>
        protected override string GetHelpTextCore()
        {
            // The help text is the class name, the same as the fixed class name above.
            return "HeatMapColorGrid";
        }

        /// <summary>
        /// Gets the current HeatMapColorGrid properties in the specified serialization format.
        /// </summary>
        /// <returns>The serialized (in the specified format) HeatMapColorGrid's properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // Item status carries the grid's property values, serialized, so UI tests can read the
            // control's state through automation.
            var properties = this.GetCustomPropertyValuesCore();
            return properties.Serialize();
        }

        #region Helper Methods

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var heatMapColorGrid = this.Owner as Telerik.Windows.Controls.HeatMap.HeatMapColorGrid;

            // Starts from the properties common to all controls and appends the grid-specific ones
            // below.
            var properties = heatMapColorGrid.ListControlProperties();

            if (heatMapColorGrid != null)
            {
                // Each pair is keyed by the property name, so automation clients can look values
                // up by those names.
                properties.Add(new PropertyValuePair("HoveredCellBorderColor", heatMapColorGrid.HoveredCellBorderColor));
                properties.Add(new PropertyValuePair("SelectedCellBorderColor", heatMapColorGrid.SelectedCellBorderColor));
                properties.Add(new PropertyValuePair("CellBorderColor", heatMapColorGrid.CellBorderColor));
                properties.Add(new PropertyValuePair("ShowToolTips", heatMapColorGrid.ShowToolTips));
                properties.Add(new PropertyValuePair("CellBorderThickness", heatMapColorGrid.CellBorderThickness));
                properties.Add(new PropertyValuePair("HoveredCellBorderThickness", heatMapColorGrid.HoveredCellBorderThickness));
                properties.Add(new PropertyValuePair("SelectedCellBorderThickness", heatMapColorGrid.SelectedCellBorderThickness));
            }

            return properties;
        }

        #endregion
    }
}
