namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    /// <summary>
    /// Sends the running simulator word that the project changed.
    /// </summary>
    public interface ISimulatorChangeNotification
    {
        /// <summary>
        /// Tells the simulator that the project's contents changed; with a new configuration, it is sent again.
        /// </summary>
        void OnContentsChanged(IWelmelinProject project, bool configurationChanged);
    }
}
