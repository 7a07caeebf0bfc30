/*
 * Declares raw solution user settings endpoints that share the "solution" route: a read returning
 * a Stream and a POST that takes one. The interface attribute allows expired tenant access for
 * both.
 */
using System.IO;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    [AppRoute("rawSettings")]
    [AllowExpiredTenantAccess]
    public interface IApplicationRawSettingsServiceContract
    {
        [Route("solution")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Stream GetSolutionUserSettings(ApplicationInfo appInfo);

        [Route("solution")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        void SaveSolutionUserSettings(ApplicationInfo appInfo, Stream content);
    }
}
