/*
 * Provides the marketplace tab for NativeScript projects. It lists plugins for the project's
 * framework and framework version, and installs or uninstalls them by editing the project's
 * package.json. GetPackagesAsync wraps each plugin that has versions in a
 * NativeScriptMarketplaceVersionsViewModel. SelectInstalledPackagesAsync then marks the installed
 * plugins by matching them against package.json dependencies. Install and uninstall each re-read
 * package.json through PackageJsonService, change the plugin dependency and any TypeScript
 * definitions dev dependency, save, and refresh PackageJsonErrorMessage. Selecting a plugin resets
 * and then reloads the TypeScript definitions flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.DependencyVariables;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.PackageManagement;

namespace Telerik.BlackDragon.Client.Modules.NativeScript.ViewModels
{
	public abstract class NativeScriptPluginMarketplaceTabViewModelBase : PluginMarketplaceTabViewModelBase
	{
		/// <summary>
		/// Holds the error text from the most recent package.json read. It is refreshed after
		/// loading, installing and uninstalling.
		/// </summary>
		private string packageJsonErrorMessage;
		/// <summary>
		/// Acts as the user's opt-in to add the definitions package. Only InstallPackageAsync reads
		/// it.
		/// </summary>
		private bool shouldInstallTypeScriptDefinitions = false;
		private bool hasTypeScriptDefinitions;

		[Import]
		public IPackageJsonService PackageJsonService { get; set; }

		[Import]
		public INpmRegistryService NpmRegistryService { get; set; }

		public override IEnumerable<DevicePlatform> DevicePlatforms
		{
			get
			{
				// Windows Phone, which NativeScript apps do not target, is left out of the platforms this tab offers.
				return base.DevicePlatforms.Where(platform => platform != DevicePlatform.WP8);
			}
		}

		public string PackageJsonErrorMessage
		{
			get
			{
				return this.packageJsonErrorMessage;
			}

			set
			{
				if (this.packageJsonErrorMessage != value)
				{
					this.packageJsonErrorMessage = value;

					this.RaisePropertyChanged(() => this.PackageJsonErrorMessage);
				}
			}
		}

		public bool ShouldInstallTypeScriptDefinitions
		{
			get
			{
				return this.shouldInstallTypeScriptDefinitions;
			}

			set
			{
				if (this.shouldInstallTypeScriptDefinitions != value)
				{
					this.shouldInstallTypeScriptDefinitions = value;
					this.RaisePropertyChanged(nameof(this.ShouldInstallTypeScriptDefinitions));
				}
			}
		}

		public bool HasTypeScriptDefinitions
		{
			get
			{
				return this.hasTypeScriptDefinitions;
			}

			set
			{
				if (this.hasTypeScriptDefinitions != value)
				{
					this.hasTypeScriptDefinitions = value;
					this.RaisePropertyChanged(nameof(this.HasTypeScriptDefinitions));
				}
			}
		}

		protected override void OnSelectedItemChanged(EventArgs eventArgs)
		{
			base.OnSelectedItemChanged(eventArgs);

			this.SetShouldInstallTypeScriptDefinitions();
		}

		protected override async Task<IEnumerable<MarketplaceVersionsViewModel>> GetPackagesAsync()
		{
			var framework = this.ProjectMetadata.GetFramework();
			var frameworkVersion = this.ProjectMetadata.GetFrameworkVersion();

			var plugins = await this.PluginMarketplaceService.GetPluginsAsync(framework, frameworkVersion);

			// Plugins with no versions are dropped, so every item has a version to select. Each
			// remaining plugin gets NpmRegistryService so it can look up its own definitions
			// package.
			return plugins.Where(plugin => plugin.Versions.Any()).Select(this.CreateNativeScriptMarketplaceVersionsViewModel);
		}

		protected override async Task SelectInstalledPackagesAsync()
		{
			var allMarketplacePlugins = this.Items.OfType<MarketplaceVersionsViewModel>();

			var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);

			this.PackageJsonErrorMessage = packageJsonModel.ErrorMessage;

			// Only regular dependencies are matched, and names are compared ignoring case. For
			// example, a dependency "NativeScript-Foo" marks the plugin "nativescript-foo".
			// Dependencies with no matching plugin are skipped. Plugins that are not listed keep
			// their current InstalledVersion.
			foreach (var dependency in packageJsonModel.Contents.Dependencies)
			{
				string dependencyName = dependency.Key;
				string installedVersion = dependency.Value;

				var marketpalcePlugin = allMarketplacePlugins.FirstOrDefault(plugin => dependencyName.EqualsOrdinalIgnoreCase(plugin.Identifier));

				if (marketpalcePlugin != null)
				{
					marketpalcePlugin.InstalledVersion = installedVersion;
				}
			}
		}

		protected sealed override async Task InstallPackageAsync(MarketplaceVersionsViewModel plugin)
		{
			// The item shows the new version before package.json is read or written.
			plugin.InstalledVersion = plugin.SelectedItem.Version;

			IEnumerable<string> variables = plugin.SelectedItem.Data.Variables;

			// Each variable of the selected version becomes a key with an empty value. For
			// example, variables ["API_KEY"] give {"API_KEY": ""}. Duplicate variable names make
			// ToDictionary throw.
			var newDevDependencies = variables.ToDictionary(v => v, v => string.Empty);

			var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);

			packageJsonModel.AddDependency(plugin.Identifier, plugin.SelectedItem.Version, new PackageJsonVariables(newDevDependencies));

			// This cast only succeeds for items built by
			// CreateNativeScriptMarketplaceVersionsViewModel. Any other item type throws
			// InvalidCastException.
			var npmPlugin = (NativeScriptMarketplaceVersionsViewModel)plugin;
			NpmPackage typeScriptDefinitionsPackage = await npmPlugin.GetTypeScriptDefinitionsAsync();

			// The definitions package is pinned to its own latest version, not to the plugin's
			// selected version. It is added only while the user leaves the option on.
			if (typeScriptDefinitionsPackage != null && this.ShouldInstallTypeScriptDefinitions)
			{
				packageJsonModel.AddDevDependency(typeScriptDefinitionsPackage.Name, typeScriptDefinitionsPackage.LatestVersion);
			}

			await packageJsonModel.SaveAsync();

			await this.RefreshPackageJsonErrorMessageAsync();
		}

		protected sealed override async Task UninstallPackageAsync(MarketplaceVersionsViewModel plugin)
		{
			// Clearing InstalledVersion marks the plugin as not installed before package.json is
			// touched.
			plugin.InstalledVersion = null;

			var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);

			packageJsonModel.RemoveDependency(plugin.Identifier);

			var npmPlugin = (NativeScriptMarketplaceVersionsViewModel)plugin;
			NpmPackage typeScriptDefinitionsPackage = await npmPlugin.GetTypeScriptDefinitionsAsync();

			// The definitions dev dependency is removed whenever the plugin has one, whatever
			// ShouldInstallTypeScriptDefinitions says.
			if (typeScriptDefinitionsPackage != null)
			{
				packageJsonModel.RemoveDevDependency(typeScriptDefinitionsPackage.Name);
			}

			await packageJsonModel.SaveAsync();

			await this.RefreshPackageJsonErrorMessageAsync();
		}

		protected override async Task<bool> CanInstallPackageAsync()
		{
			var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);

			// When package.json is invalid, the user must confirm the overwrite. Any answer other
			// than Yes blocks the action.
			if (packageJsonModel.IsValid == false)
			{
				var messageResult = await this.MessageDisplayService.ShowMessage("Installing or uninstalling NPM packages will cause package.json to be overwritten.", "Overwrite package.json", MessageBoxButton.YesNo, NotificationImage.Warning);

				return messageResult == MessageBoxResult.Yes;
			}

			return true;
		}

		protected async Task RefreshPackageJsonErrorMessageAsync()
		{
			var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectNode);

			this.PackageJsonErrorMessage = packageJsonModel.ErrorMessage;
		}

		/// <summary>
		/// Both flags are cleared before the lookup. With no selection, or a plugin without
		/// definitions, the option therefore stays off. OnSelectedItemChanged does not await the
		/// returned task, so the flags change after the selection handler has returned.
		/// </summary>
		private Task SetShouldInstallTypeScriptDefinitions()
		{
			return this.ExecuteBusyActionAsync(async () =>
			{
				this.HasTypeScriptDefinitions = false;
				this.ShouldInstallTypeScriptDefinitions = false;

				if (this.HasSelectedItem)
				{
					var npmPlugin = (NativeScriptMarketplaceVersionsViewModel)this.SelectedItem;
					NpmPackage typeScriptDefinitionsPackage = await npmPlugin.GetTypeScriptDefinitionsAsync();

					if (typeScriptDefinitionsPackage != null)
					{
						this.HasTypeScriptDefinitions = true;
						this.ShouldInstallTypeScriptDefinitions = true;
					}
				}
			});
		}

		/// <summary>
		/// Serves as the selector in GetPackagesAsync. It pairs each plugin's data with
		/// NpmRegistryService.
		/// </summary>
		private NativeScriptMarketplaceVersionsViewModel CreateNativeScriptMarketplaceVersionsViewModel(MarketplacePluginVersionsDataBase plugin)
		{
			return new NativeScriptMarketplaceVersionsViewModel(plugin, this.NpmRegistryService);
		}
	}
}
