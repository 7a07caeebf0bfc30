using Telerik.BlackDragon.Client.UI.Panes;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    /// <summary>
    /// A side pane of the simulator window (geolocation, network, storage, contacts...).
    /// </summary>
    public interface ISimulatorPane : IPane
    {
    }
}
