using Telerik.BlackDragon.Client.UI.Panes;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    /// <summary>
    /// Describes a base that should be inherited by all simulator panes.
    /// </summary>
    public abstract class SimulatorPaneBase : PaneBase, ISimulatorPane
    {
    }
}
