/*
 * Fetches marketplace plugin version data asynchronously for a given project framework and
 * framework version supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    public interface IPluginMarketplaceService
    {
		Task<IEnumerable<MarketplacePluginVersionsDataBase>> GetPluginsAsync(ProjectFramework framework, Version frameworkVersion);
	}
}
