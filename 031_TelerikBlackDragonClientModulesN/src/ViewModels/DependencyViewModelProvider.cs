namespace Telerik.BlackDragon.Client.Modules.NativeScript.ViewModels
{
    using Mobile.Core.UI.ViewModels;
    using PackageManagement.Services;
    using PackageManagement.ViewModels;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.NpmService;
    using Telerik.BlackDragon.Common.PackageManagement;
    using Telerik.BlackDragon.Common.SemVer;
    using Telerik.BlackDragon.Client.Project;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using global::Telerik.BlackDragon.Client.Logging;

    /// <summary>
    /// Represents a composite MEF component that imports and utilizes other MEF components in order to provide and mix <see cref="IDependencyViewModel"/> from different sources.
    /// </summary>
    [Export(typeof(IDependencyViewModelProvider))]
    public class DependencyViewModelProvider : IDependencyViewModelProvider
    {
        /// <summary>
        /// Gets or sets the npm registry service.
        /// </summary>
        /// <value>
        /// The npm registry service.
        /// </value>
        [Import]
        public INpmRegistryService NpmRegistryService { get; set; }

        /// <summary>
        /// Gets or sets the plugin marketplace service.
        /// </summary>
        /// <value>
        /// The plugin marketplace service.
        /// </value>
        [Import]
        public IPluginMarketplaceService PluginMarketplaceService { get; set; }

        /// <summary>
        /// Gets or sets the native script metadata service.
        /// </summary>
        /// <value>
        /// The native script metadata service.
        /// </value>
        [Import]
        public INativeScriptMetadataService NativeScriptMetadataService { get; set; }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Asynchronously gets the dependency view models.
        /// </summary>
        /// <param name="packageJsonModel">The package json model.</param>
        /// <returns>
        /// A task whose result is a newly created enumerable of objects that implement the <see cref="IDependencyViewModel" /> interface.
        /// </returns>
        public async Task<IEnumerable<IDependencyViewModel>> GetDependencyViewModelsAsync(IPackageJsonModel packageJsonModel)
        {
            // Marketplace plugins come first in the result, followed by npm packages in dependency
            // order.
            var dependencyViewModels = new List<IDependencyViewModel>();

            // Marketplace plugins are resolved first, because their identifiers decide which
            // dependencies are excluded from the npm lookup.
            var marketplacePlugins = await this.GetMarketplacePlugins(packageJsonModel);
            dependencyViewModels.AddRange(marketplacePlugins);

            var allDependencies = packageJsonModel.Contents.Dependencies;
            // Dependencies whose key matches a marketplace plugin identifier, compared ordinally
            // and ignoring case, are left out here so each dependency gets exactly one view model;
            // this query is deferred and reads marketplacePlugins when it is enumerated.
            var npmDependencies = allDependencies.Where(dependency => !marketplacePlugins.Any(marketplacePlugin => dependency.Key.EqualsOrdinalIgnoreCase(marketplacePlugin.Identifier)));

            var npmPackages = await this.GetNpmPackages(npmDependencies, packageJsonModel);
            dependencyViewModels.AddRange(npmPackages);

            return dependencyViewModels;
        }

        /// <summary>
        /// Asynchronously gets marketplace plugins.
        /// </summary>
        /// <param name="packageJsonModel">The package json model.</param>
        /// <returns>A task whose result is an enumerable of objects that implement the <see cref="IDependencyViewModel"/> interface.</returns>
        private async Task<IEnumerable<IDependencyViewModel>> GetMarketplacePlugins(IPackageJsonModel packageJsonModel)
        {
            var marketplacePluginViewModels = new List<IDependencyViewModel>();
            var plugins = await this.PluginMarketplaceService.GetPluginsAsync(ProjectFramework.NativeScript);

            foreach (var dependency in packageJsonModel.Contents.Dependencies)
            {
                var dependencyName = dependency.Key;
                var dependencyVersion = dependency.Value;
                // When several marketplace entries share an identifier, only the first one is
                // used.
                var plugin = plugins.FirstOrDefault(p => dependencyName.EqualsOrdinalIgnoreCase(p.Identifier));

                if (plugin != null)
                {
                    // An update is flagged only when the marketplace default version is strictly
                    // newer than the version the project declares.
                    bool isPluginUpdateAvailable = plugin.DefaultVersion.ToSemVer().IsNewerThan(dependencyVersion.ToSemVer());
                    var marketplacePluginViewModel = new NativeScriptMarketplacePluginViewModel(plugin, dependencyVersion, isPluginUpdateAvailable);

                    marketplacePluginViewModels.Add(marketplacePluginViewModel);
                    // Defaults are written one plugin at a time, so writes to the package json
                    // model from this loop never overlap, unlike the concurrent npm path.
                    await SetDefaultPackageJsonVariablesAsync(marketplacePluginViewModel, packageJsonModel);
                }
            }

            return marketplacePluginViewModels;
        }

        /// <summary>
        /// Asynchronously gets npm packages.
        /// </summary>
        /// <param name="dependencies">The dependencies.</param>
        /// <param name="packageJsonModel">The package json model.</param>
        /// <returns>A task whose result is an enumerable of objects that implement the <see cref="IDependencyViewModel"/> interface.</returns>
        private async Task<IEnumerable<IDependencyViewModel>> GetNpmPackages(IEnumerable<KeyValuePair<string, string>> dependencies, IPackageJsonModel packageJsonModel)
        {
            var packageViewModelTasks =
                from dependency in dependencies
                select this.CreateNpmPackageViewModelAsync(dependency, packageJsonModel);

            // All registry lookups run concurrently and the first exception from any of them
            // faults the batch; results come back in the same order as the dependencies.
            var packageViewModels = await Task.WhenAll(packageViewModelTasks);

            return packageViewModels;
        }

        /// <summary>
        /// Asynchronously creates an npm package view model.
        /// </summary>
        /// <param name="dependency">The dependency.</param>
        /// <param name="packageJsonModel">The package json model.</param>
        /// <returns>A task whose result is a newly created instance of the <see cref="NpmPackageViewModel"/> class.</returns>
        private async Task<NpmPackageViewModel> CreateNpmPackageViewModelAsync(KeyValuePair<string, string> dependency, IPackageJsonModel packageJsonModel)
        {
            // A failed registry lookup is logged and yields null, so the view model can be built
            // with no package info instead of failing the whole Task.WhenAll batch.
            var package = await GetPackageInfo(dependency.Key);

            IEnumerable<VariableViewModel> variables = null;
            var autoConfiguredModules = this.NativeScriptMetadataService.GetFrameworkMetadata();
            // Packages the framework metadata marks as auto-configured skip the version lookup, so
            // variables stays null for them.
            if (autoConfiguredModules.IsAutoConfiguredPackage(dependency.Key) == false)
            {
                // Unlike GetPackageInfo, this call is not wrapped in a try/catch, so an exception
                // here propagates and faults the batch in GetNpmPackages.
                var versionInfo = await this.NpmRegistryService.GetVersionInfo(dependency.Key, dependency.Value);

                // No version info means no variables; null is passed on rather than an empty list.
                if (versionInfo != null)
                {
                    var extVariables = versionInfo.GetNativeScriptVariablesSafe();
                    variables = extVariables.Select(item => new VariableViewModel(item.Key, item.Value)).ToArray();
                }
            }

            var viewModel = new NpmPackageViewModel(package, dependency.Key, dependency.Value, variables);

            await this.SetDefaultPackageJsonVariablesAsync(viewModel, packageJsonModel);

            return viewModel;
        }

        /// <summary>
        /// Asynchronously sets the default package json variables.
        /// </summary>
        /// <param name="dependency">The dependency.</param>
        /// <param name="packageJsonModel">The package json model.</param>
        /// <returns>A task</returns>
        private async Task SetDefaultPackageJsonVariablesAsync(IDependencyViewModel dependency, IPackageJsonModel packageJsonModel)
        {
            var variables = dependency.Variables;
            // The defaults must be written before reading back, so the view model reflects what
            // the package json model now holds rather than the registry metadata.
            await packageJsonModel.SetDefaultNativeScriptVariablesAsync(dependency.Name, variables);

            // Variables are replaced with those read back from the package json model, so they can
            // differ from the ones passed in.
            dependency.Variables = packageJsonModel.GetVariableViewModels(dependency.Name).ToArray();
        }

        /// <summary>
        /// Asynchronously gets package information.
        /// </summary>
        /// <param name="packageName">The package name.</param>
        /// <returns>A task whose result is an instance of the <see cref="NpmPackage"/> class.</returns>
        private async Task<NpmPackage> GetPackageInfo(string packageName)
        {
            try
            {
                var package = await this.NpmRegistryService.GetPackageInfo(packageName);
                return package;
            }
            catch (Exception ex)
            {
                Logger.LogSilently(ex);
                return null;
            }
        }
    }
}
