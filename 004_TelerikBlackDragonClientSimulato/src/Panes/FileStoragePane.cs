/*
 * Registers a simulator pane that shows the file storage view, with its identifier, label and
 * tooltip.
 */
using Telerik.BlackDragon.Client.Simulator.Views;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    [SimulatorPaneExport(SimulatorPaneIdentifiers.FileStorage, Text = "File Storage", ToolTip = "Show/Hide File Storage")]
    class FileStoragePane : ViewPane<FileStorageView>
    {
    }
}
