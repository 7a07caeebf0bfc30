/*
 * Asynchronously fetches plugin data: a plugins package stream, Cordova plugins for a version, and
 * marketplace plugin versions for a project framework. It also fetches one marketplace plugin's
 * data by id and version string.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface IRemotePluginsService
    {
        Task<System.IO.Stream> GetPluginsPackage();

        Task<System.Collections.Generic.IEnumerable<CordovaPluginData>> GetPlugins(System.Version version);

        Task<System.Collections.Generic.IEnumerable<MarketplacePluginVersionsDataBase>> GetMarketplacePlugins(ProjectFramework framework);

        Task<CordovaPluginData> GetMarketplacePluginData(string pluginId, string version);
    }
}
