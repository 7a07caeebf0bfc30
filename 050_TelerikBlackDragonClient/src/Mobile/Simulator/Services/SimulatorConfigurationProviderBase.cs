namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    /// <summary>
    /// Sets the base path of the simulated application.
    /// </summary>
    public abstract class SimulatorConfigurationProviderBase : ISimulatorConfigurationProvider
    {
        /// <inheritdoc/>
        public void ExtendConfiguration(IWelmelinProject project, SimulatorConfiguration configuration)
        {
            configuration.BasePath = this.GetProjectBasePath(project);
        }

        /// <summary>
        /// Gets the folder the simulator serves the application from.
        /// </summary>
        protected abstract string GetProjectBasePath(IWelmelinProject project);
    }
}
