/*
 * Declares app-scoped tap calls keyed by an ApplicationInfo instead of a solution name: reading
 * and setting the version-control remote, and initializing the current user's shared repository.
 * GetRemote and SetRemote share one route and are told apart by SetRemote's PUT verb and body.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.TapService
{
    [AppRoute("tap")]
    public interface IApplicationTapServiceContract
    {
        [Pure]
        [Route("versioncontrol/remote")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        string GetRemote(ApplicationInfo appInfo);

        [Route("versioncontrol/remote")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("PUT")]
        void SetRemote(ApplicationInfo appInfo, [FromBody] string remoteUrl);

        [Route("userProjects/initSharedRepository")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        Task<bool> InitCurrentUserSharedRepository(ApplicationInfo appInfo);
    }
}
