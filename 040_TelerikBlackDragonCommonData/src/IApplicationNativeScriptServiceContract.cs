/*
 * Declares the NativeScript migrate endpoint, reachable by POST under two route templates ranked
 * by Order 0 and 1, with the target version taken from the query.
 */
using System;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    [AppRoute("nativescript")]
    public interface IApplicationNativeScriptServiceContract
    {
        [Route("migrate/{projectName}", Order = 0)]
        [Route("{projectName}/migrate", Order=1)]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        MigrationResult Migrate(ApplicationProjectInfo projectInfo, [FromQuery] Version targetVersion);
    }
}
