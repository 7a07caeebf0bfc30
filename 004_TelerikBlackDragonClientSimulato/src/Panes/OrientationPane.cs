/*
 * Registers a simulator pane that shows the orientation view, with its identifier, label and
 * tooltip.
 */
using Telerik.BlackDragon.Client.Simulator.Views;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    [SimulatorPaneExport(SimulatorPaneIdentifiers.Orientation, Text = "Orientation", ToolTip = "Show/Hide Orientation")]
    class OrientationPane : ViewPane<OrientationView>
    {
    }
}
