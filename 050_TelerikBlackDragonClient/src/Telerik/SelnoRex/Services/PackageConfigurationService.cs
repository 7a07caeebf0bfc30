/*
 * Loads client configuration from a .config file next to this assembly. ChangeExtension replaces
 * the extension, so Pkg.dll in a folder maps to Pkg.config in the same folder, which is then
 * opened as a mapped machine configuration.
 */
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows;
using Telerik.Ice.Client.Configuration;

namespace Telerik.SelnoRex.Services
{
    [Export(typeof(IConfigurationService))]
	class PackageConfigurationService : ConfigurationServiceBase
	{
		protected override global::System.Configuration.Configuration GetClientConfiguration()
		{
			var type = this.GetType();
			var assembly = type.Assembly;
			var assemblyFullPath = assembly.Location;
            var configPath = System.IO.Path.ChangeExtension(assemblyFullPath, "config");
			var configFileMap = new ConfigurationFileMap(configPath);
			var result = ConfigurationManager.OpenMappedMachineConfiguration(configFileMap);
			return result;
		}
	}
}
