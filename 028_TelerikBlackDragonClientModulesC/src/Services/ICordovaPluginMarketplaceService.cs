/*
 * Declares install, update and uninstall of marketplace plugins by id for given project metadata.
 * Uninstall takes no version, and the PluginInstalled event is there for subscribers to handle.
 */
using System;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Services
{
    public interface ICordovaPluginMarketplaceService
    {
        event EventHandler<MarketplacePluginInstalledEventArgs> PluginInstalled;

        void InstallPlugin(string marketplacePluginId, string version, IProjectMetadata projectMetadata);

        void UpdatePlugin(string marketplacePluginId, string version, IProjectMetadata projectMetadata);

        void UninstallPlugin(string marketplacePluginId, IProjectMetadata projectMetadata);
    }
}
