namespace Telerik.BlackDragon.Common.Data
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [Route("nativescript")]
    public interface INativeScriptServiceContract
    {
        /// <summary>
        /// Solution and project names come from the route, and the solution space comes from the
        /// X-Welmelin-SolutionSpace header.
        /// </summary>
        [Route("migrate/{solutionName}/{projectName}")]
        [HttpMethod("POST")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        MigrationResult Migrate(ProjectInfo projectInfo, [FromQuery]Version targetVersion);

        [Route("marketplace-plugins")]
        [Pure]
        Task<IEnumerable<NativeScriptMarketplacePluginVersionsData>> GetMarketplacePluginVersionsData();
    }
}
