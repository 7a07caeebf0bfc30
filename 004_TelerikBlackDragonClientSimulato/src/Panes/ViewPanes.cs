using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Views;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    /// <summary>
    /// A pane that shows one view, created on first display rather than when the pane is composed.
    /// </summary>
    abstract class ViewPane<TView> : SimulatorPaneBase
    {
        [Import]
        public Lazy<TView> View { get; set; }

        public override object Content
        {
            get { return this.View.Value; }
        }
    }

    [SimulatorPaneExport(SimulatorPaneIdentifiers.GeoLocation, Text = "Location", ToolTip = "Show/Hide Location")]
    class GeoLocationPane : ViewPane<GeoLocationView>
    {
    }

    [SimulatorPaneExport(SimulatorPaneIdentifiers.NetworkConnection, Text = "Network", ToolTip = "Show/Hide Network")]
    class NetworkConnectionPane : ViewPane<NetworkConnectionView>
    {
    }

    [SimulatorPaneExport(SimulatorPaneIdentifiers.Orientation, Text = "Orientation", ToolTip = "Show/Hide Orientation")]
    class OrientationPane : ViewPane<OrientationView>
    {
    }

    [SimulatorPaneExport(SimulatorPaneIdentifiers.FileStorage, Text = "File Storage", ToolTip = "Show/Hide File Storage")]
    class FileStoragePane : ViewPane<FileStorageView>
    {
    }
}
