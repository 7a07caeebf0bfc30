/*
 * Registers a simulator pane that shows the network connection view, with its identifier, label
 * and tooltip.
 */
using Telerik.BlackDragon.Client.Simulator.Views;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    [SimulatorPaneExport(SimulatorPaneIdentifiers.NetworkConnection, Text = "Network", ToolTip = "Show/Hide Network")]
    class NetworkConnectionPane : ViewPane<NetworkConnectionView>
    {
    }
}
