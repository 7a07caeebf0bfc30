/*
 * Declares the solution-level tap HTTP contract: features, client solutions, version-control
 * remotes, project users, migration, workspaces, service applications and notifications, plus the
 * ServiceNames constants. Calls taking a SolutionInfo use {solutionName} routes and declare the
 * X-Welmelin-SolutionSpace header. The feature, project, workspace and notification calls are
 * marked AllowExpiredTenantAccess.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.TapService
{
    [Route("tap")]
    public interface ITapServiceContract
    {
        [HttpMethod("GET")]
        [Route("features")]
        [AllowExpiredTenantAccess]
        Task<IEnumerable<string>> GetFeatures(string accountId, string serviceType);

        [AllowExpiredTenantAccess]
        [Route("projects")]
        Task<IEnumerable<TapSolutionData>> GetExistingClientSolutions();

        [Pure]
        [Route("versioncontrol/{solutionName}/remote")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        string GetRemote(SolutionInfo solutionInfo);

        /// <summary>
        /// Uses the same route as GetRemote; only the PUT verb and the remote URL body separate
        /// this write from the read.
        /// </summary>
        [Route("versioncontrol/{solutionName}/remote")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("PUT")]
        void SetRemote(SolutionInfo solutionInfo, [FromBody] string remoteUrl);

        [Route("userProjects/{solutionName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Pure]
        Task<IEnumerable<Collaborator>> GetUsersForProject(SolutionInfo solutionInfo);

        [Route("userProjects/{solutionName}/initSharedRepository")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        Task<bool> InitCurrentUserSharedRepository(SolutionInfo solutionInfo);

        /// <summary>
        /// The route carries both the solution name and the appId, and appId is also passed as a
        /// separate parameter.
        /// </summary>
        [Route("migrate/{solutionName}/{appId}")]
        [HttpMethod("POST")]
        Task Migrate(SolutionInfo solutionInfo, string appId);

        [Route("workspaces")]
        [AllowExpiredTenantAccess]
        Task<IEnumerable<TapWorkspaceData>> GetWorkspaces(string accountId);

        [Route("services")]
        Task<IEnumerable<TapSolutionData>> GetServiceApplications(string serviceType, string accountId);

        [Route("services/{serviceType}/{id}/projectKey")]
        Task<string> GetServiceApplicationProjectKey(string serviceType, string id);

        /// <summary>
        /// Shares the services route with GetServiceApplications and differs from it by using POST.
        /// The description travels in the body, while the other strings have no binding attribute.
        /// </summary>
        [Route("services")]
        [HttpMethod("POST")]
        Task<string> CreateServiceApplication(string serviceType, string workspaceId, string applicationName, [FromBody] string description);

        [Route("notifications/{accountId}/info")]
        [AllowExpiredTenantAccess]
        Task<TapNotificationSummaryData> GetNotificationSummary(string accountId);

        [Route("notifications/{accountId}/unread")]
        [AllowExpiredTenantAccess]
        Task<IEnumerable<TapNotificationData>> GetUnreadNotifications(string accountId);

        /// <summary>
        /// Unlike the unread call, this one also takes fromDate, which is bound from the query
        /// string.
        /// </summary>
        [Route("notifications/{accountId}/read")]
        [AllowExpiredTenantAccess]
        Task<IEnumerable<TapNotificationData>> GetReadNotifications(string accountId, [FromQuery] DateTime fromDate);
    }

    /// <summary>
    /// Tap equals the tap route prefix used by ITapServiceContract and
    /// IApplicationTapServiceContract.
    /// </summary>
    public static class ServiceNames
    {
        public const string Tap = "tap";
        public const string Backend = "backendservices";
        public const string Analytics = "analytics";
        public const string AppFeedback = "feedback";
        public const string AppBuilder = "appbuilder";
    }
}
