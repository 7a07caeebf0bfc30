/*
 * Regenerates cordova_plugins.js for iOS, Android and WP8 from the configured framework version,
 * core plugins path and plugin list. For each platform the plugins helper builds the script from
 * the framework's folder under the core path, and the result is written into that platform's
 * folder for the same framework.
 */
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
	[Export(typeof(ISimulatorPluginsService))]
	public class SimulatorPluginsService : ISimulatorPluginsService
	{
		[Import]
		public IFileSystemHelper FileSystemHelper { get; set; }

		[Import]
		public ICordovaPluginsHelper CordovaPluginsHelper { get; set; }

		[Import]
		public SimulatorConfiguration SimulatorConfiguration { get; set; }

		public void RefreshPluginsJS()
		{
			var devicePlatforms = new[] { DevicePlatform.iOS, DevicePlatform.Android, DevicePlatform.WP8 };
			foreach (var devicePlatform in devicePlatforms)
			{
				var currentFramework = this.SimulatorConfiguration.FrameworkVersion;
				var corePluginsPath = this.SimulatorConfiguration.CorePluginsPath;
				var pluginsJSValue = CordovaPluginsHelper.GetPluginsJS(Path.Combine(corePluginsPath, currentFramework.ToString()),
					devicePlatform, this.SimulatorConfiguration.Plugins);
				// For example, with core path C:\plugins and a framework whose text is 3.5,
				// Android's file is C:\plugins\Android\3.5\cordova_plugins.js.
				var pluginsJSPath = Path.Combine(corePluginsPath, devicePlatform.ToString(), currentFramework.ToString(), "cordova_plugins.js");
				FileSystemHelper.WriteAllText(pluginsJSPath, pluginsJSValue);
			}
		}
	}
}
