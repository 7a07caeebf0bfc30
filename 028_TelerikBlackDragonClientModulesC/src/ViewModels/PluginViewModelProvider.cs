/*
 * Builds the plugin view models a Cordova project shows, drawing on several sources. Core and
 * integrated plugins come from the remote plugin service for the project's framework version.
 * Installed marketplace plugins are matched against the marketplace listing, and custom plugins
 * are parsed from plugin.xml files under the project's Plugins folder. Each view model gets
 * per-build-configuration enabled flags and variable values read from the project metadata.
 * Integrated plugins that have a marketplace replacement are either swapped for a replacement view
 * model or dropped. The framework metadata cached at composition time is needed by the core-plugin
 * check and the replacement lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.DependencyVariables;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.SemVer;

using SystemPath = System.IO.Path;

namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels
{
    /// <summary>
    /// Exported to MEF as IPluginViewModelProvider; the imported services below are set by
    /// composition before OnImportsSatisfied runs.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IPluginViewModelProvider))]
    class PluginViewModelProvider : IPluginViewModelProvider, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Cached once in OnImportsSatisfied. It is read later by
        /// CreateCoreOrIntegratedPluginViewModel and GetInstalledIntegratedPluginsWithVersion, so
        /// those paths need composition to have finished first.
        /// </summary>
        private ICordovaVersionsMetadata cordovaMetadata;

        [System.ComponentModel.Composition.Import]
        public IRemotePluginsService RemotePluginsService { get; set; }

        [System.ComponentModel.Composition.Import]
        public IPluginMarketplaceService PluginMarketplaceService { get; set; }

        [System.ComponentModel.Composition.Import]
        public IFileEnumerationService FileEnumerationService { get; set; }

        [System.ComponentModel.Composition.Import]
        public IFileContentsProvider FileContentsProvider { get; set; }

        [System.ComponentModel.Composition.Import]
        public Logging.ILogger Logger { get; set; }
        
        [System.ComponentModel.Composition.Import]
        public ICordovaMetadataService CordovaMetadataService { get; set; }

        /// <summary>
        /// MEF calls this after every import is set, so CordovaMetadataService is available here.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.cordovaMetadata = this.CordovaMetadataService.GetFrameworkMetadata();
        }

        /// <summary>
        /// Yields the integrated plugins with their settings already initialized, and leaves out
        /// the core ones.
        /// </summary>
        public async Task<IEnumerable<PluginViewModel>> GetIntegratedPluginsAsync(IProjectMetadata projectMetadata)
        {
            var coreAndIntegratedPlugins = await this.GetCoreAndIntegratedPluginsAsync(projectMetadata);

            var integratedPluginsArray = coreAndIntegratedPlugins.Where(plugin => !plugin.IsCorePlugin).ToArray();
            return integratedPluginsArray;
        }

        /// <summary>
        /// Plugins are returned in this order: core, installed marketplace, integrated (or their
        /// marketplace replacements), then custom.
        /// </summary>
        public async Task<IEnumerable<PluginViewModel>> GetPluginsAsync(IProjectMetadata projectMetadata, FileSystemReference rootReference)
        {
            var coreAndIntegratedPlugins = await this.GetCoreAndIntegratedPluginsAsync(projectMetadata);
            var marketplacePlugins = await this.GetMarketplacePluginsAsync(projectMetadata);
            var customPlugins = await this.GetCustomPluginsAsync(rootReference).OnDefaultScheduler();
            // Marketplace settings are initialized only here, after GetMarketplacePluginsAsync has
            // awaited the variable lookups. Core and integrated plugins were already initialized
            // inside GetCoreAndIntegratedPluginsAsync.
            marketplacePlugins.ForEach(item => this.InitializePluginSettings(item, projectMetadata));
            customPlugins.ForEach(item => this.InitializePluginSettings(item, projectMetadata));

            var integratedPlugins = coreAndIntegratedPlugins.Where(plugin => !plugin.IsCorePlugin);
            // Removing the integrated plugins from the full set leaves only the core plugins in
            // this sequence.
            var marketplaceParsedPlugins = coreAndIntegratedPlugins.Except(integratedPlugins);
            // Integrated plugins are passed through this step so obsoleted ones can be replaced or
            // dropped; installed marketplace plugins are used to detect a replacement that is
            // already present.
            var installedMarketplacePlugins =  await this.GetInstalledIntegratedPluginsWithVersion(integratedPlugins, marketplacePlugins, projectMetadata);

            return marketplaceParsedPlugins.Concat(marketplacePlugins).Concat(installedMarketplacePlugins).Concat(customPlugins).ToArray();
        }

        /// <summary>
        /// Settings are created for the configuration-independent case (null) first, then once for
        /// each project configuration.
        /// </summary>
        private void InitializePluginSettings(PluginViewModel pluginViewModel, IProjectMetadata projectMetadata)
        {
            this.InitializePluginSettings(pluginViewModel, projectMetadata, null);

            foreach (var configuration in projectMetadata.GetConfigurations())
            {
                this.InitializePluginSettings(pluginViewModel, projectMetadata, configuration);
            }
        }

        private void InitializePluginSettings(PluginViewModel pluginViewModel, IProjectMetadata projectMetadata, string buildConfiguration)
        {
            var buildConfigurationSettings = pluginViewModel.CreateBuildConfiguration(buildConfiguration);
            // A plugin with no project key is treated as enabled in every configuration. Otherwise
            // the project metadata decides, per configuration name.
            buildConfigurationSettings.IsEnabled = string.IsNullOrEmpty(pluginViewModel.ProjectKey)
                || projectMetadata.IsPluginInstalled(pluginViewModel.ProjectKey, buildConfigurationSettings.Name);
            IDependencyProjectVariables storedValues = projectMetadata.GetPluginVariables(buildConfigurationSettings.Name);
            foreach (var variable in buildConfigurationSettings.Variables)
            {
                // Each variable's stored value is looked up by plugin identifier and variable name
                // in that configuration's variable set.
                variable.Value = storedValues.GetValue(pluginViewModel.Identifier, variable.Name);
            }
        }

        /// <summary>
        /// Keeps only listed plugins whose identifier appears among the project's installed
        /// marketplace plugins and whose installed version is listed. For example, if the project
        /// has plugin A at 1.0.0 and the marketplace lists A with versions 1.0.0 and 1.2.0, A is
        /// kept; if the project has 0.9.0 instead, A is skipped.
        /// </summary>
        private static IEnumerable<PluginViewModel> GetMarketplacePlugins(IProjectMetadata projectMetadata, IEnumerable<MarketplacePluginVersionsDataBase> pluginCollection)
        {
            var installedPlugins = projectMetadata.GetInstalledMarketplacePlugins();
            var results = new List<PluginViewModel>();

            foreach (var plugin in pluginCollection)
            {
                string version = null;
                if (installedPlugins.TryGetValue(plugin.Identifier, out version))
                {
                    PluginViewModel viewModel;
                    if (TryCreateMarketplacePluginViewModel(plugin, version, out viewModel))
                    {
                        results.Add(viewModel);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Returns false when the version data is null or no listed version string equals the
        /// requested version exactly. In those cases the out value stays null.
        /// </summary>
        private static bool TryCreateMarketplacePluginViewModel(MarketplacePluginVersionsDataBase marketplacePluginVersionData, string version, out PluginViewModel marketplaceViewModel)
        {
            marketplaceViewModel = null;
            if (marketplacePluginVersionData != null)
            {
                var pluginData = marketplacePluginVersionData.Versions.FirstOrDefault(p => p.Version == version);
                if (pluginData != null)
                {
                    var pluginProjectIdentifier = CordovaPluginData.ToProjectPropertiesRecord(marketplacePluginVersionData.Identifier, version);
                    // A newer version is flagged when the marketplace default version is
                    // semantically newer than the installed one. For example, a default of 1.2.0
                    // against an installed 1.0.0 gives true.
                    bool isNewerVersionAvailable = marketplacePluginVersionData.DefaultVersion.ToSemVer().IsNewerThan(version.ToSemVer());
                    marketplaceViewModel = new PluginViewModel(pluginData, pluginProjectIdentifier, isNewerVersionAvailable);
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Used as a fallback when no matching marketplace version exists. It writes the project
        /// record into the Identifier of the passed data object, and reports no newer version when
        /// the version data is null.
        /// </summary>
        private static PluginViewModel CreateMarketplacePluginViewModel(IPluginData pluginData, MarketplacePluginVersionsDataBase integratedPluginVersionsData, string identifier, string version)
        {
            var pluginProjectIdentifier = CordovaPluginData.ToProjectPropertiesRecord(identifier, version);
            pluginData.Identifier = pluginProjectIdentifier;

            var isNewerVersionAvailable = integratedPluginVersionsData != null && integratedPluginVersionsData.DefaultVersion.ToSemVer().IsNewerThan(version.ToSemVer());
            return new PluginViewModel(pluginData, pluginProjectIdentifier, isNewerVersionAvailable);
        }

        private async Task<IEnumerable<PluginViewModel>> GetCoreAndIntegratedPluginsAsync(IProjectMetadata projectMetadata)
        {
            var corePlugins = await this.GetCoreAndIntegratedPluginsCoreAsync(projectMetadata).OnDefaultScheduler();
            corePlugins.ForEach(item => this.InitializePluginSettings(item, projectMetadata));
            return corePlugins.ToArray();
        }

        /// <summary>
        /// Materializing the array makes each view model be created once. A lazy Select would build
        /// fresh instances on each enumeration and lose the settings applied afterwards.
        /// </summary>
        private async Task<IEnumerable<PluginViewModel>> GetCoreAndIntegratedPluginsCoreAsync(IProjectMetadata projectMetadata)
        {
            var frameworkVersion = projectMetadata.GetFrameworkVersion();
            var pluginDataTasks =
                (await this.RemotePluginsService.GetPlugins(frameworkVersion).OnDefaultScheduler())
                .Select(pluginData => this.CreateCoreOrIntegratedPluginViewModel(pluginData, frameworkVersion));

            return pluginDataTasks.ToArray();
        }

        private PluginViewModel CreateCoreOrIntegratedPluginViewModel(CordovaPluginData pluginData, Version frameworkVersion)
        {
            var identifier = pluginData.Identifier;
            var version = frameworkVersion.ToString();
            var packageCachePath = PackageCacheHelper.GetCachePath("Plugins");
            // The path is the plugin cache folder, then the framework version string, then the
            // identifier, then plugin.xml. For example, framework 3.5.0 and identifier X give
            // <cache>/3.5.0/X/plugin.xml.
            var cordovaPluginXMLfilePath = SystemPath.Combine(packageCachePath, version, identifier, "plugin.xml");
            return new PluginViewModel(pluginData, identifier, cordovaPluginXMLfilePath, this.cordovaMetadata.IsCorePlugin(pluginData.Identifier), false);
        }

        private async Task<IEnumerable<PluginViewModel>> GetMarketplacePluginsAsync(IProjectMetadata projectMetadata)
        {
            var marketplaceListOfPlugins = await this.PluginMarketplaceService.GetPluginsAsync(ProjectFramework.Cordova, projectMetadata.GetFrameworkVersion());
            var pluginCollection = PluginViewModelProvider.GetMarketplacePlugins(projectMetadata, marketplaceListOfPlugins);
            // All variable lookups run concurrently. Because pluginCollection is a list, the
            // awaited tasks update the same instances that are returned.
            var variableTasks = pluginCollection.Select(this.SetMarketplacePluginVariables);
            await Task.WhenAll(variableTasks);

            return pluginCollection;
        }

        private async Task SetMarketplacePluginVariables(PluginViewModel pluginViewModel)
        {
            try
            {
                // Variables are fetched for the plugin's exact installed version.
                var pluginData = await this.RemotePluginsService.GetMarketplacePluginData(pluginViewModel.Identifier, pluginViewModel.Version.ToString());
                pluginViewModel.Data.Variables = pluginData.Variables;
            }
            catch (Exception ex)
            {
                // A failed lookup is only logged, so one plugin's error does not fail the whole
                // listing; that plugin keeps whatever Variables it already had.
                this.Logger.LogException(ex);
            }
        }

        private Task<IEnumerable<PluginViewModel>> GetCustomPluginsAsync(FileSystemReference rootReference)
        {
            var fileReferences = GetPluginConfigFiles(rootReference);
            var configOperation = LoadCustomPluginsAsync(fileReferences);
            return configOperation;
        }

        /// <summary>
        /// Lazily filters the files enumerated under &lt;root&gt;/Plugins down to those named
        /// plugin.xml.
        /// </summary>
        private IEnumerable<FileSystemReference> GetPluginConfigFiles(FileSystemReference rootReference)
        {
            var pluginsFolderReference = rootReference.CreateCombinedPath("Plugins");
            var filesInPluginPaths = this.FileEnumerationService.GetFiles(pluginsFolderReference);
            var pluginXmlFiles =
                from fileReference in filesInPluginPaths
                where fileReference.FileNameEquals("plugin.xml")
                select fileReference;

            return pluginXmlFiles;
        }

        private Task<IEnumerable<PluginViewModel>> LoadCustomPluginsAsync(IEnumerable<FileSystemReference> fileReferences)
        {
            // ToArray starts every load exactly once. The continuation below then reads these same
            // task objects.
            var pluginTasks = fileReferences.Select(this.LoadCustomPluginAsync).ToArray();
            // The continuation runs however the loads finished. Only successfully completed tasks
            // contribute, so a plugin.xml that fails to load or parse is omitted instead of
            // faulting the result. With no files, the result is empty.
            var allTasks = Task.WhenAll(pluginTasks).ContinueWith(resultTask =>
            {
                var pluginResultTasks = pluginTasks.Where(pluginTask => pluginTask.HasCompletedSuccessfully());
                var plugins = pluginResultTasks.Select(pluginTask => pluginTask.Result);
                return plugins;
            });

            return allTasks;
        }

        private async Task<PluginViewModel> LoadCustomPluginAsync(FileSystemReference fileReference)
        {
            IFileContents contents = await this.FileContentsProvider.GetContentsAsync(fileReference).OnDefaultScheduler();

            using (var stream = contents.OpenRead())
            {
                var cordovaPlugin = CordovaPluginXmlLoader.Load(stream);
                var pluginData = cordovaPlugin.ToData();
                var configPath = fileReference.Path;

                // Custom plugins get no project key, so InitializePluginSettings treats them as
                // enabled in every configuration. The loaded plugin.xml path is kept as their
                // config path.
                var viewModel = new PluginViewModel(pluginData, null, configPath, false, false);

                return viewModel;
            }
        }

        private async Task<IEnumerable<PluginViewModel>> GetInstalledIntegratedPluginsWithVersion(IEnumerable<PluginViewModel> integratedPlugins, IEnumerable<PluginViewModel> marketplacePlugins, IProjectMetadata projectMetadata)
        {
            var marketplacePluginsCollection = new List<PluginViewModel>();

            // The marketplace listing is fetched again here to look up replacement plugins.
            var marketplaceListOfPlugins = (await this.PluginMarketplaceService.GetPluginsAsync(ProjectFramework.Cordova, projectMetadata.GetFrameworkVersion()));

            foreach (var integratedPlugin in integratedPlugins)
            {
                MarketplacePluginVersionsDataBase targetPlugin = null;
                // A null replacement id means the plugin is not obsoleted, so it is kept
                // unchanged.
                var obsoletedById = this.cordovaMetadata.TryGetObsoletedPluginReplacement(integratedPlugin.Identifier);
                if (obsoletedById == null)
                {
                    marketplacePluginsCollection.Add(integratedPlugin);
                    continue;
                }

                var isConfigurationEnabled = integratedPlugin.Configurations.Any(configuration => configuration.IsEnabled);
                var containsPluginById = marketplacePlugins.Any(item => item.Identifier == obsoletedById);

                // The obsoleted plugin is replaced only if it is enabled in at least one
                // configuration and the replacement is not already installed. In every other case
                // it is dropped from the result entirely.
                if (isConfigurationEnabled && !containsPluginById)
                {
                    // This can be null when the marketplace does not list the replacement. In that
                    // case the Try call below returns false and the fallback reports no newer
                    // version.
                    targetPlugin = marketplaceListOfPlugins.FirstOrDefault(item => item.Identifier == obsoletedById);

                    PluginViewModel viewModel;
                    // The replacement's version data is first matched against the integrated
                    // plugin's version. If that fails, a view model is built from the integrated
                    // plugin's own data and identifier.
                    if (!PluginViewModelProvider.TryCreateMarketplacePluginViewModel(targetPlugin, integratedPlugin.Version, out viewModel))
                    {
                        viewModel = PluginViewModelProvider.CreateMarketplacePluginViewModel(integratedPlugin.Data, targetPlugin, integratedPlugin.Identifier, integratedPlugin.Version);
                    }

                    // The new view model never goes through InitializePluginSettings, so its
                    // enabled flags come only from this copy.
                    this.CopyIsEnabledStateToAllBuildConfiguration(integratedPlugin, viewModel);

                    marketplacePluginsCollection.Add(viewModel);
                }
            }

            return marketplacePluginsCollection;
        }

        /// <summary>
        /// Copies IsEnabled by configuration name. Source configurations that the target has no
        /// settings for are skipped.
        /// </summary>
        void CopyIsEnabledStateToAllBuildConfiguration(PluginViewModel source, PluginViewModel target)
        {
            foreach (var sourceConfiguration in source.Configurations)
            {
                var buildConfigurationSettings = target.GetBuildConfiguration(sourceConfiguration.Name);
                if (buildConfigurationSettings != null)
                {
                    buildConfigurationSettings.IsEnabled = sourceConfiguration.IsEnabled;
                }
            }
        }
    }
}
