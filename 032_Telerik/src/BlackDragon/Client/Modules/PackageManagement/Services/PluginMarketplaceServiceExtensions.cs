/*
 * Gives IPluginMarketplaceService a one-argument GetPluginsAsync that requests a framework's
 * plugins and forwards null as the second argument to the two-argument method.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    public static class PluginMarketplaceServiceExtensions
    {
        public static Task<IEnumerable<MarketplacePluginVersionsDataBase>> GetPluginsAsync(this IPluginMarketplaceService service,
                                                                                          ProjectFramework framework)
        {
            return service.GetPluginsAsync(framework, null);
        }
    }
}
