namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    /// <summary>
    /// Fills the parts of the simulator configuration that depend on the host.
    /// </summary>
    public interface ISimulatorConfigurationProvider
    {
        /// <summary>
        /// Extends the configuration of the project.
        /// </summary>
        void ExtendConfiguration(IWelmelinProject project, SimulatorConfiguration configuration);
    }
}
