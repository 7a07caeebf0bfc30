using Telerik.Windows.Controls;
namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    /// <summary>
    /// Defines RadHeatMap's implementation of the UI Automation peer.
    /// </summary>
    public class RadHeatMapAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the RadHeatMapAutomationPeer class.
        /// </summary>
        /// <param name="owner">RadHeatMap instance that is associated with this peer and that it serves adapts.</param>
        public RadHeatMapAutomationPeer(Telerik.Windows.Controls.RadHeatMap owner)
            : base(owner)
        {
        }

        internal Telerik.Windows.Controls.RadHeatMap OwningHeatMap
        {
            get
            {
                return this.Owner as RadHeatMap;
            }
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns> The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            // A fixed class name, so UI tests can find the heat map by it.
            return "RadHeatMap";
        }

        /// <summary>
        /// Gets the rad heat map localized type.
        /// </summary>
        /// <returns>Value that indicates the name of the control type that this peer applies to.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // The text screen readers announce as the control type.
            return "heat map";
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
            // Custom, because no standard control type fits the heat map.
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets a collection of peers that represent the children of this Telerik.Windows.Automation.Peers.RadHeatMapAutomationPeer.
        /// </summary>
        /// <returns>A collection of child of automation peers of this Telerik.Windows.Automation.Peers.RadHeatMapAutomationPeer</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var peers = new List<AutomationPeer>();

            // Exposes only the row labels, column labels and color grid as children; any other
            // controls inside the heat map are left out of the automation tree.
            var children = this.Owner.GetChildren<Control>().Where(
                (child) => {
                    return child is Telerik.Windows.Controls.HeatMap.HeatMapColumnLabelsControl || child is Telerik.Windows.Controls.HeatMap.HeatMapRowLabelsControl || child is Telerik.Windows.Controls.HeatMap.HeatMapColorGrid;
                });

            foreach (var child in children)
            {
                // An existing peer is reused; a new one is created only when the child has none
                // yet.
                var peer = UIElementAutomationPeer.FromElement(child);

                if (peer == null)
                {
                    peer = UIElementAutomationPeer.CreatePeerForElement(child);
                }

                peers.Add(peer);
            }

            return peers;
        }

        /// <summary>
        /// Gets the help text that is associated with the element.
        /// </summary>
        /// <returns>The help text.</returns>
        protected override string GetHelpTextCore()
        {
            // The help text is the class name.
            return "RadHeatMap";
        }

        /// <summary>
        /// Gets the current RadHeatMap properties in the specified serialization format.
        /// </summary>
        /// <returns>The serialized (in the specified format) RadHeatMap's properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // Item status carries the heat map's property values, serialized, for UI tests.
            var properties = this.GetCustomPropertyValuesCore();
            return properties.Serialize();
        }
        
        #region Helper Methods

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var radHeatMap = this.Owner as Telerik.Windows.Controls.RadHeatMap;

            // Starts from the properties common to all controls and appends the heat map settings
            // below.
            var properties = radHeatMap.ListControlProperties();

            if (radHeatMap != null)
            {
                properties.Add(new PropertyValuePair("RowsCount", radHeatMap.RowsCount));
                properties.Add(new PropertyValuePair("ColumnsCount", radHeatMap.ColumnsCount));
                properties.Add(new PropertyValuePair("ShowToolTips", radHeatMap.ShowToolTips));
                properties.Add(new PropertyValuePair("CellBorderThickness", radHeatMap.CellBorderThickness));
                properties.Add(new PropertyValuePair("CellBorderColor", radHeatMap.CellBorderColor));
                properties.Add(new PropertyValuePair("HoveredCellBorderColor", radHeatMap.HoveredCellBorderColor));
                properties.Add(new PropertyValuePair("SelectedCellBorderColor", radHeatMap.SelectedCellBorderColor));
                properties.Add(new PropertyValuePair("HoveredCellBorderThickness", radHeatMap.HoveredCellBorderThickness));
                properties.Add(new PropertyValuePair("SelectedCellBorderThickness", radHeatMap.SelectedCellBorderThickness));
                properties.Add(new PropertyValuePair("SelectionMode", radHeatMap.SelectionMode));
                // The description content is listed with the other settings.
                properties.Add(new PropertyValuePair("DescriptionContent", radHeatMap.DescriptionContent));
            }

            return properties;
        }
        #endregion
    }
}
