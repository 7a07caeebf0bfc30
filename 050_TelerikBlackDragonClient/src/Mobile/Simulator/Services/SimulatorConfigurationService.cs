namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Analytics;
    using Telerik.BlackDragon.Client.Mobile.iOS;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// Builds the simulator's configuration from the project's metadata in its active build configuration, the
    /// cached core plugins and the package's analytics settings; the host-dependent parts (the base path) come from
    /// the configuration provider.
    /// </summary>
    [Export(typeof(ISimulatorConfigurationService))]
    public class SimulatorConfigurationService : ISimulatorConfigurationService
    {
        [Import]
        public ISimulatorConfigurationProvider SimulatorConfigurationProvider { get; set; }

        [Import]
        public IProjectConfigurationService ProjectConfigurationService { get; set; }

        [Import]
        public IPluginsLoadService PluginsLoadService { get; set; }

        [Import]
        public IAnalyticsConfigurationProvider AnalyticsConfigurationProvider { get; set; }

        /// <inheritdoc/>
        public async Task<SimulatorConfiguration> GetConfigurationAsync(IWelmelinProject project)
        {
            var metadata = project.Metadata;
            var buildConfiguration = this.ProjectConfigurationService.ActiveConfiguration;

            // The simulator reads the core plugins from their cache, so they are loaded first.
            await this.PluginsLoadService.LoadPluginsAssets();

            var configuration = new SimulatorConfiguration
            {
                IndexFileName = Client.Simulator.Constants.IndexFileName,
                Configuration = buildConfiguration,
                Framework = metadata.GetFramework().ToString(),
                FrameworkVersion = metadata.GetFrameworkVersion(),
                ApplicationIdentifier = metadata.GetApplicationIdentifier(buildConfiguration),
                ApplicationVersion = metadata.GetBundleVersion(),
                CorePluginsPath = this.PluginsLoadService.CachePath,
                Plugins = metadata.GetInstalledPlugins(buildConfiguration).ToArray(),
                SupportedPlatforms = project.GetSupportedPlatforms().ToArray(),
                Orientations = metadata.GetMobileInterfaceOrientations(),
                StatusBarStyle = metadata.GetStatusBarStyle(),
                AnalyticsAccountCode = await this.AnalyticsConfigurationProvider.GetAnalyticsProjectAccountCodeAsync(),
                IsFeatureTrackingEnabled = await this.AnalyticsConfigurationProvider.GetIsFeatureTrackingEnabledAsync(),
                IsExceptionTrackingEnabled = await this.AnalyticsConfigurationProvider.GetIsExceptionTrackingEnabledAsync()
            };

            this.SimulatorConfigurationProvider.ExtendConfiguration(project, configuration);
            return configuration;
        }

        /// <inheritdoc/>
        public bool IsSupportedProjectType(IWelmelinProject project)
        {
            // The simulator runs Cordova applications only.
            return project.Metadata.GetFramework() == ProjectFramework.Cordova;
        }
    }
}
