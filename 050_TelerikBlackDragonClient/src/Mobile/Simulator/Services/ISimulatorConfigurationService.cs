namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    using System.Threading.Tasks;

    /// <summary>
    /// Builds the configuration the simulator is started with from a project.
    /// </summary>
    public interface ISimulatorConfigurationService
    {
        /// <summary>
        /// Gets the simulator configuration of the project.
        /// </summary>
        Task<SimulatorConfiguration> GetConfigurationAsync(IWelmelinProject project);

        /// <summary>
        /// Gets a value indicating whether the simulator can run the project.
        /// </summary>
        bool IsSupportedProjectType(IWelmelinProject project);
    }
}
