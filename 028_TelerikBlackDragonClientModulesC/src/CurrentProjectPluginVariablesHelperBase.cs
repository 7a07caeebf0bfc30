/*
 * Looks up the current project's metadata through a subclass hook. It uses that metadata to read
 * the installed version of a marketplace plugin and to save plugin variables through the imported
 * service. When the hook returns null, reads report false and saves do nothing.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Modules.Cordova.Windows.Services;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.DependencyVariables;

    public abstract class CurrentProjectPluginVariablesHelperBase : IPluginVariablesHelper
    {
        [Import]
        public IPluginVariablesService PluginVariablesService
        {
            get;
            set;
        }

        /// <summary>
        /// A null result means there is no current project; both public methods then return without
        /// touching the installed plugins or the service.
        /// </summary>
        protected abstract IProjectMetadata GetCurrentProjectMetadata();

        public bool TryGetPluginVersion(string pluginIdentifier, out Version version)
        {
            version = null;
            var projectMetadata = this.GetCurrentProjectMetadata();

            if (projectMetadata != null)
            {
                var installedPlugins = projectMetadata.GetInstalledMarketplacePlugins();
                string installedVersion;

                if (installedPlugins.TryGetValue(pluginIdentifier, out installedVersion))
                {
                    // Version.TryParse decides the outcome: "1.2.3" parses to major 1, minor 2,
                    // build 3, but a one-part string such as "1" or non-numeric text yields false
                    // with version null.
                    return Version.TryParse(installedVersion, out version);
                }
            }

            return false;
        }

        public void SetVariablesOnCurrentProject(string pluginId, IDependencyVariables variables)
        {
            var projectMetadata = this.GetCurrentProjectMetadata();

            if (projectMetadata != null)
            {
                this.PluginVariablesService.SaveVariables(pluginId, variables, projectMetadata);
            }
        }
    }
}
