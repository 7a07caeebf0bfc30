/*
 * Declares Cordova endpoints under "cordova" of two kinds. Project-bound calls take ProjectInfo,
 * address {solutionName}/{projectName} and carry the solution-space header. Global calls for
 * versions, plugins, JavaScript and marketplace data take no project and omit the header. The
 * project-bound members mirror those of the app-route Cordova contract. Version and platform
 * values bind from the route where marked FromRoute.
 */
using Telerik.BlackDragon.Common.Data.MobileService;
using System.Threading.Tasks;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using System.IO;
using System;

namespace Telerik.BlackDragon.Common.Data
{
    [Route("cordova")]
    public interface ICordovaServiceContract
    {
        [Route("liveSyncToken/{solutionName}/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Pure]
        string GetLiveSyncToken(ProjectInfo projectInfo);

        /// <summary>
        /// Takes the long URL from the query and returns the result asynchronously; marked Pure
        /// like GetLiveSyncToken.
        /// </summary>
        [Route("liveSyncUrl")]
        [Pure]
        Task<string> GetLiveSyncUrl([FromQuery]string longUrl);

        [Route("{version}/plugins")]
        IEnumerable<CordovaPluginData> GetPlugins([FromRoute] Version version);

        /// <summary>
        /// Both version and platform are route segments; along with GetMigrationData it is allowed
        /// for expired tenants.
        /// </summary>
        [Route("{version}/{platform}/js")]
        [AllowExpiredTenantAccess]
        Stream GetJs([FromRoute] Version version, [FromRoute] DevicePlatform platform);

        [Route("migration-data")]
        [AllowExpiredTenantAccess]
        CordovaMigrationData GetMigrationData();

        [Route("plugins/package")]
        Stream GetPluginsPackage();

        /// <summary>
        /// Obsolete in favour of frameworkVersions, which returns FrameworkVersion entries instead
        /// of plain Version values.
        /// </summary>
        [Route("versions")]
        [Obsolete("Use /api/cordova/frameworkVersions instead.")]
        IEnumerable<Version> GetCordovaVersions();

        [Route("frameworkVersions")]
        IEnumerable<FrameworkVersion> GetCordovaFrameworkVersions();

        /// <summary>
        /// The catch-all {*version} lets the version take the rest of the path after the plugin id.
        /// </summary>
        [Route("marketplace/{pluginId}/{*version}")]
        Task<CordovaPluginData> GetMarketplacePluginData(string pluginId, string version);

        /// <summary>
        /// framework defaults to "cordova"; the obsolete attribute points callers to
        /// marketplace-plugins.
        /// </summary>
        [Obsolete("Use /api/cordova/marketplace-plugins instead.")]
        [Route("marketplace-directory")]
        [Pure]
        Task<IEnumerable<MarketplacePluginVersionsData>> GetMarketplacePluginsData(string framework = "cordova");

        [Route("marketplace-plugins")]
        [Pure]
        Task<IEnumerable<CordovaMarketplacePluginVersionsData>> GetMarketplacePluginVersionsData();

        [Route("platforms/{solutionName}/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<DevicePlatform> GetCurrentPlatforms(ProjectInfo projectInfo);

        [Route("platforms/{solutionName}/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        MigrationResult AddPlatform(ProjectInfo projectInfo, [FromRoute] DevicePlatform platform);

        [Route("migrate/{solutionName}/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        MigrationResult Migrate(ProjectInfo projectInfo, [FromQuery] Version targetVersion);

        [Route("plugins/{solutionName}/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<CordovaPluginData> GetProjectCordovaPlugins(ProjectInfo projectInfo);

        [Route("/plugins/{solutionName}/{projectName}/variables")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        CordovaPluginVariablesData GetCordovaPluginVariables(ProjectInfo projectInfo);

        /// <summary>
        /// pluginId and variableName come from the route, value from the body, and configuration,
        /// null by default, from the query.
        /// </summary>
        [Route("plugins/{solutionName}/{projectName}/variables/{pluginId}/{variableName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        void SetCordovaPluginVariable(ProjectInfo projectInfo, string pluginId, string variableName, [FromBody]string value, [FromQuery]string configuration = null);
    }
}
