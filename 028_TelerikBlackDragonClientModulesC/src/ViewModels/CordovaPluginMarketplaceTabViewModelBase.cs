/*
 * Manages Cordova plugins in a marketplace tab: installing, updating and uninstalling them through
 * the imported marketplace service, and marking which listed plugins the project already has.
 * Install, update and uninstall call the service, then set or clear the plugin's InstalledVersion
 * and return an already completed task. Finding installed plugins matches project metadata first.
 * When a plugin is not found there, it falls back to integrated plugins that the framework
 * metadata lists as obsoleted by that marketplace plugin.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading.Tasks;
	using Modules.PackageManagement.ViewModels;
	using Project;
	using Services;
	using Telerik.BlackDragon.Common;
	using UI.ViewModels;

	public abstract class CordovaPluginMarketplaceTabViewModelBase : PluginMarketplaceTabViewModelBase
	{
		[Import]
		public ICordovaPluginMarketplaceService CordovaPluginMarketplaceService
		{
			get;
			set;
		}

		[Import]
		public IPluginViewModelProvider PluginViewModelProvider
		{
			get;
			set;
		}

		[Import]
		public ICordovaMetadataService CordovaMetadataService
		{
			get;
			set;
		}

		/// <summary>
		/// Chooses update or install from IsInstalled, then records the selected version as
		/// installed.
		/// </summary>
		protected override Task InstallPackageAsync(MarketplaceVersionsViewModel plugin)
		{
			Argument.MustNotBeNull(this.ProjectMetadata, "projectMetadata");
			if (plugin.IsInstalled)
			{
				this.CordovaPluginMarketplaceService.UpdatePlugin(plugin.Identifier, plugin.SelectedItem.Version, this.ProjectMetadata);
			}
			else
			{
				this.CordovaPluginMarketplaceService.InstallPlugin(plugin.Identifier, plugin.SelectedItem.Version, this.ProjectMetadata);
			}
			
			plugin.InstalledVersion = plugin.SelectedItem.Version;
			return TaskCompletionSource.CompletedTask;
		}

		/// <summary>
		/// The two Lazy lookups run at most once, and only when some listed plugin is missing from
		/// the project's marketplace plugins.
		/// </summary>
		protected override async Task SelectInstalledPackagesAsync() 
		{
			var pluginsToCheck = this.ProtectedItems;
			var installedPluginIds = this.ProjectMetadata.GetInstalledMarketplacePlugins();
			var integratedPluginViewModels = await this.PluginViewModelProvider.GetIntegratedPluginsAsync(this.ProjectMetadata);
			Lazy<IEnumerable<PluginViewModel>> installedIntegratedPluginViewModels = new Lazy<IEnumerable<PluginViewModel>>(() => this.GetInstalledIntegratedPluginViewModels(integratedPluginViewModels));
			Lazy<IDictionary<string, ICollection<string>>> previouslyIntegratedPlugins = new Lazy<IDictionary<string, ICollection<string>>>(() => this.GetPreviouslyIntegratedMarketplacePlugins());
			foreach (var plugin in pluginsToCheck)
			{
				string installedVersion;
				// Not installed from the marketplace, but the project may still hold an integrated
				// plugin that this marketplace plugin replaces; that plugin's version is shown as
				// installed.
				if (!installedPluginIds.TryGetValue(plugin.Identifier, out installedVersion))
				{
					var obsoletedIntegratedPluginIds = previouslyIntegratedPlugins.Value.GetValueOrDefault(plugin.Identifier);
					if (obsoletedIntegratedPluginIds != null)
					{
						var pluginViewModel = installedIntegratedPluginViewModels.Value.FirstOrDefault(item => obsoletedIntegratedPluginIds.Contains(item.Identifier));
						if (pluginViewModel != null)
						{
							installedVersion = pluginViewModel.Version;
						}
					}
				}

				// When no version is found, InstalledVersion keeps its earlier value rather than
				// being cleared.
				if (installedVersion != null)
				{
					plugin.InstalledVersion = installedVersion;
				}
			}
		}

		protected override Task UninstallPackageAsync(MarketplaceVersionsViewModel plugin)
		{
			this.CordovaPluginMarketplaceService.UninstallPlugin(plugin.Identifier, this.ProjectMetadata);
			plugin.InstalledVersion = null;
			return TaskCompletionSource.CompletedTask;
		}

		/// <summary>
		/// Maps each installed core or integrated plugin id to its view model, and ToArray keeps
		/// the Lazy from enumerating the query again.
		/// </summary>
		private IEnumerable<PluginViewModel> GetInstalledIntegratedPluginViewModels(IEnumerable<PluginViewModel> integratedPluginViewModels)
		{
			return this.ProjectMetadata.GetInstalledCoreAndIntegratedPlugins()
				.Select(installedPluginId => this.FirstOrDefaultInstalledIntegratedPlugin(installedPluginId, integratedPluginViewModels))
				.WithValues()
				.ToArray();
		}

		/// <summary>
		/// Returns the first view model whose Identifier equals the id exactly, or null.
		/// </summary>
		private PluginViewModel FirstOrDefaultInstalledIntegratedPlugin(string installedPluginId, IEnumerable<PluginViewModel> integratedPluginViewModels)
		{
			foreach (var integratedPluginViewModel in integratedPluginViewModels)
			{
				if (integratedPluginViewModel.Identifier == installedPluginId)
				{
					return integratedPluginViewModel;
				}
			}

			return null;
		}

		/// <summary>
		/// Inverts the framework's obsoleted-plugin map, keyed by the replacing plugin. For
		/// example, A and B both obsoleted by M give M → {A, B}.
		/// </summary>
		private IDictionary<string, ICollection<string>> GetPreviouslyIntegratedMarketplacePlugins()
		{
			var frameworkMetadata = this.CordovaMetadataService.GetFrameworkMetadata();
			var result = new Dictionary<string, ICollection<string>>();
			foreach (var obsoletedPluginPair in frameworkMetadata.ObsoletedIntegratedPlugins)
			{
				var obsoletedBy = obsoletedPluginPair.Value.ObsoletedBy;
				ICollection<string> obsoletedIntegratedPlugins;
				if (!result.TryGetValue(obsoletedBy, out obsoletedIntegratedPlugins))
				{
					// A HashSet ignores duplicate ids.
					obsoletedIntegratedPlugins = new HashSet<string>();
					result[obsoletedBy] = obsoletedIntegratedPlugins;
				}

				obsoletedIntegratedPlugins.Add(obsoletedPluginPair.Key);
			}

			return result;
		}
	}
}
