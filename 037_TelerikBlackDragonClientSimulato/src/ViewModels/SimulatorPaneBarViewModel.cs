/*
 * Exported base view model for simulator pane bars; it adds nothing to PanePresenterViewModelBase
 * specialized to ISimulatorPane.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Panes;
using Telerik.BlackDragon.Client.UI.Panes;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class SimulatorPaneBarViewModel : PanePresenterViewModelBase<ISimulatorPane>
    {
    }
}
