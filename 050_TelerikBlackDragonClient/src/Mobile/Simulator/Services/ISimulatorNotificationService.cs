namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    /// <summary>
    /// Watches the project run in the simulator and tells the simulator of its changes.
    /// </summary>
    public interface ISimulatorNotificationService
    {
        /// <summary>
        /// Starts watching the project.
        /// </summary>
        void StartMonitor(IWelmelinProject project);

        /// <summary>
        /// Stops watching the project, if it is the watched one.
        /// </summary>
        void StopMonitor(IWelmelinProject project);

        /// <summary>
        /// Stops watching.
        /// </summary>
        void StopMonitor();
    }
}
