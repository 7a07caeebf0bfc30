using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Services
{
    /// <summary>
    /// A service that manages the marketplace plugins of a Cordova project.
    /// </summary>
    [Export(typeof(ICordovaPluginMarketplaceService))]
    public class CordovaPluginMarketplaceService : ICordovaPluginMarketplaceService
    {
        /// <summary>
        /// Occurs when a plugin is installed in the project.
        /// </summary>
        public event EventHandler<MarketplacePluginInstalledEventArgs> PluginInstalled;

        /// <summary>
        /// Gets or sets the configuration service.
        /// </summary>
        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        /// <summary>
        /// Gets or sets the http client factory.
        /// </summary>
        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }

        /// <summary>
        /// Installs the specified marketplace plugin.
        /// </summary>
        /// <param name="marketplacePluginId">The marketplace plugin identifier.</param>
        /// <param name="version">The plugin version to install.</param>
        /// <param name="projectMetadata">The project metadata.</param>
        public void InstallPlugin(string marketplacePluginId, string version, IProjectMetadata projectMetadata)
        {
            // Installs into the project level and every build configuration before the event is
            // raised, so handlers see the plugin already recorded.
            this.InstallCore(marketplacePluginId, version, projectMetadata);

            // The event is raised on a thread-pool thread, so handlers run after this method
            // returns and must not assume the caller's thread.
            Task.Run(() => EventHelper.RaiseEvent(this, this.PluginInstalled, () => new MarketplacePluginInstalledEventArgs(marketplacePluginId, version)));
        }

        /// <summary>
        /// Updates the specified marketplace plugin.
        /// </summary>
        /// <param name="marketplacePluginId">The marketplace plugin identifier.</param>
        /// <param name="version">The plugin version to install.</param>
        /// <param name="projectMetadata">The project metadata.</param>
        public void UpdatePlugin(string marketplacePluginId, string version, IProjectMetadata projectMetadata)
        {
            // Uninstall runs first so the old version's record is removed; otherwise the set would
            // hold two records for the same plugin.
            this.UninstallPlugin(marketplacePluginId, projectMetadata);
            this.InstallPlugin(marketplacePluginId, version, projectMetadata);
        }

        /// <summary>
        /// Uninstalls the specified plugin from the project.
        /// </summary>
        /// <param name="marketplacePluginId">The marketplace plugin identifier.</param>
        /// <param name="projectMetadata">The project metadata.</param>
        public void UninstallPlugin(string marketplacePluginId, IProjectMetadata projectMetadata)
        {
            UpdatePlugins(projectMetadata, enabledPlugins =>
            {
                // Matches by prefix, ignoring case, so a record that carries a version after the
                // identifier is still found. Only the first match is removed, and an identifier
                // that is a prefix of another plugin's identifier can match that plugin.
                var pluginFound = enabledPlugins.FirstOrDefault(c => c.StartsWith(marketplacePluginId, StringComparison.OrdinalIgnoreCase));

                if (pluginFound != null)
                {
                    enabledPlugins.Remove(pluginFound);
                }
            });
        }

        /// <summary>
        /// Applies the same change to the project-level plugin set and to each build
        /// configuration's set, writing each back. A null set is skipped, so a configuration with
        /// no plugin list is left untouched.
        /// </summary>
        private static void UpdatePlugins(IProjectMetadata projectMetadata, Action<ISet<string>> updateAction)
        {
            var projectLevelPlugins = projectMetadata.GetInstalledPlugins();

            // All configuration sets are read before anything is written, so the writes below
            // cannot change which sets get updated.
            var buildConfigurations = new Dictionary<string, ISet<string>>();
            foreach (var buildConfiguration in projectMetadata.GetConfigurations())
            {
                var buildConfigurationEnabledPlugins = projectMetadata.GetInstalledPlugins(buildConfiguration);
                if (buildConfigurationEnabledPlugins != null)
                {
                    buildConfigurations.Add(buildConfiguration, buildConfigurationEnabledPlugins);
                }
            }

            if (projectLevelPlugins != null)
            {
                updateAction(projectLevelPlugins);
                projectMetadata.SetInstalledPlugins(projectLevelPlugins);
            }

            foreach (var buildConfiguration in buildConfigurations)
            {
                var buildConfigurationInstalledPlugins = buildConfiguration.Value;
                updateAction(buildConfigurationInstalledPlugins);
                projectMetadata.SetInstalledPlugins(buildConfigurationInstalledPlugins, buildConfiguration.Key);
            }
        }

        /// <summary>
        /// The stored record combines identifier and version; that same record, not the bare
        /// identifier, is what the download report sends.
        /// </summary>
        private void InstallCore(string marketplacePluginId, string version, IProjectMetadata projectMetadata)
        {
            var pluginIdentifier = CordovaPluginData.ToProjectPropertiesRecord(marketplacePluginId, version);

            UpdatePlugins(projectMetadata, enabledPlugins =>
            {
                enabledPlugins.Add(pluginIdentifier);
            });

            // Not awaited: the report runs in the background, and a failure in it does not reach
            // the caller or stop the install.
            RegisterPluginDownload(pluginIdentifier, version);
        }

        private async Task RegisterPluginDownload(string pluginIdentifier, string pluginVersion)
        {
            var remoteConfigurationSection = await this.ConfigurationService.GetRemoteSectionAsync<IRemoteGeneralSection>();
            // The address format comes from remote configuration; index 0 is the plugin record and
            // index 1 is the version.
            var address = string.Format(
                remoteConfigurationSection.PluginMarketPlaceDownloadRegisterAddressFormat,
                pluginIdentifier,
                pluginVersion);

            using (var httpClient = this.HttpClientFactory.CreateHttpClient())
            {
                // An empty PUT body; the address alone tells the service what was downloaded.
                await httpClient.PutAsync(new Uri(address), new StringContent(string.Empty));
            }
        }
    }

    /// <summary>
    /// An argument for the <see cref="ICordovaPluginMarketplaceService.PluginInstalled"/> event.
    /// </summary>
    public class MarketplacePluginInstalledEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the plugin identifier.
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets the plugin version.
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MarketplacePluginInstalledEventArgs"/> class.
        /// </summary>
        /// <param name="identifier">The plugin identifier.</param>
        /// <param name="version">The plugin version.</param>
        public MarketplacePluginInstalledEventArgs(string identifier, string version)
        {
            this.Identifier = identifier;
            this.Version = version;
        }
    }
}
