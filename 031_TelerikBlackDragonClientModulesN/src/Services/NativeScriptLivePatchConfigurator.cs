/*
 * Turns live patching on or off for a project by editing its package.json. Live patching counts as
 * on exactly when that file is valid and lists the livepatch plugin as a dependency. Each call
 * reloads package.json through the package service, so the shared instance holds no project state.
 * Enabling asks the npm registry for the plugin's latest version before adding it; disabling only
 * removes the entry and saves.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.PackageManagement;

namespace Telerik.BlackDragon.Client.Modules.NativeScript.Services
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ProjectType(new string[] { "f0a65104-d4f4-4012-b799-f612d75820f6" })]
	[TenantFeature(ServiceType = "appbuilder", UserQuota = "AppManagerLiveSync")]
	[Export(typeof(ILivePatchConfigurator))]
	internal sealed class NativeScriptLivePatchConfigurator : ILivePatchConfigurator
	{
		[Import]
		public IPackageJsonService PackageJsonService { get; set; }

		[Import]
		public ILogger Logger { get; set; }

		[Import]
		public INpmRegistryService NpmRegistryService { get; set; }


		public async Task<bool> IsLivePatchEnabledAsync(IWelmelinProject project, string configuration)
		{
			var packageJson = await this.PackageJsonService.GetPackageJsonModelAsync(project);

			// Short-circuits, so an invalid package.json reports false without touching Contents.
			return packageJson.IsValid && packageJson.Contents.Dependencies.ContainsKey("nativescript-plugin-livepatch");
		}

		public async Task EnableLivePatchAsync(IWelmelinProject project, string configuration)
		{
			var packageJson = await this.PackageJsonService.GetPackageJsonModelAsync(project);

			if (packageJson.IsValid)
			{
				try
				{
					var pluginInfo = await this.NpmRegistryService.GetPackageInfo("nativescript-plugin-livepatch");
					// A null registry answer leaves package.json unchanged and unsaved.
					if (pluginInfo != null)
					{
						await packageJson.AddDependency("nativescript-plugin-livepatch", pluginInfo.LatestVersion).SaveAsync();
					}
				}
				catch (Exception ex)
				{
					// Registry or save failures are logged by message only and swallowed, so the
					// caller sees the task complete normally.
					this.Logger.LogException(ex.Message);
				}
			}
		}

		public async Task DisableLivePatchAsync(IWelmelinProject project, string configuration)
		{
			var packageJson = await this.PackageJsonService.GetPackageJsonModelAsync(project);

			if (packageJson.IsValid)
			{
				try
				{
					await packageJson.RemoveDependency("nativescript-plugin-livepatch").SaveAsync();
				}
				catch (Exception ex)
				{
					this.Logger.LogException(ex.Message);
				}
			}
		}
	}
}
