/*
 * Declares the Cordova endpoints under the "cordova" app route, addressed by {projectName} and
 * taking an ApplicationProjectInfo. Every member carries the X-Welmelin-SolutionSpace request
 * header attribute. Reads and writes on one resource share a route template and differ only by
 * HttpMethod. Plugin variables are read together as one CordovaPluginVariablesData but written one
 * variable per call.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using System;

namespace Telerik.BlackDragon.Common.Data
{
    [AppRoute("cordova")]
    public interface IApplicationCordovaServiceContract
    {
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{projectName}/liveSyncToken")]
        [Pure]
        string GetLiveSyncToken(ApplicationProjectInfo appInfo);

        [Route("{projectName}/platforms")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<DevicePlatform> GetCurrentPlatforms(ApplicationProjectInfo appInfo);

        /// <summary>
        /// Uses the same template as GetCurrentPlatforms; only the POST method attribute separates
        /// adding a platform from listing them.
        /// </summary>
        [HttpMethod("POST")]
        [Route("{projectName}/platforms")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        MigrationResult AddPlatform(ApplicationProjectInfo appInfo, DevicePlatform platform);

        [Route("{projectName}/migrate")]
        [HttpMethod("POST")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        MigrationResult Migrate(ApplicationProjectInfo appInfo, [FromQuery] Version targetVersion);

        [Route("{projectName}/plugins")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<CordovaPluginData> GetProjectCordovaPlugins(ApplicationProjectInfo appInfo);

        [Route("{projectName}/plugins/variables")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        CordovaPluginVariablesData GetCordovaPluginVariables(ApplicationProjectInfo appInfo);

        /// <summary>
        /// pluginId and variableName fill the route, value travels in the body, and configuration
        /// comes from the query, null by default.
        /// </summary>
        [HttpMethod("POST")]
        [Route("{projectName}/plugins/variables/{pluginId}/{variableName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        void SetCordovaPluginVariable(ApplicationProjectInfo appInfo, string pluginId, string variableName, [FromBody]string value, [FromQuery]string configuration = null);
    }
}
