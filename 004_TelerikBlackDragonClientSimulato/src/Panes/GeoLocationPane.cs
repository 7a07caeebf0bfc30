/*
 * Registers a simulator pane that shows the geolocation view, with its identifier, label and
 * tooltip.
 */
using Telerik.BlackDragon.Client.Simulator.Views;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    [SimulatorPaneExport(SimulatorPaneIdentifiers.GeoLocation, Text = "Location", ToolTip = "Show/Hide Location")]
    class GeoLocationPane : ViewPane<GeoLocationView>
    {
    }
}
