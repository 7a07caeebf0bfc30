/*
 * Declares application endpoints under "apps", keyed by {appId} with ApplicationInfo, except
 * CreateApplication, which has no route of its own and takes ApplicationCreationData. Four members
 * share "{appId}" and are told apart by method: POST enables, no attribute gets, custom EXISTS
 * checks loading, and DELETE removes. Services are listed and enabled on "{appId}/services".
 * Creation, enabling, services and cache deletion omit the solution-space header.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    [Route("apps")]
    public interface IApplicationServiceContract
    {
        [Route("{appId}/export")]
        [AllowExpiredTenantAccess]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("GET")]
        Stream ExportApplication(ApplicationInfo appInfo, [FromQuery] bool skipMetadata = false);

        [HttpMethod("POST")]
        Task<TapApplication> CreateApplication(ApplicationCreationData applicationData);

        [Route("{appId}")]
        [HttpMethod("POST")]
        Task EnableApplication(ApplicationInfo appInfo, ProjectTemplateExpansionData expansionData);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{appId}/upgrade")]
        [HttpMethod("PUT")]
        void UpgradeApplication(ApplicationInfo appInfo, [FromQuery] bool mandatoryOnly = false);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout]
        [Route("{appId}")]
        Task<SolutionData> GetApplication(ApplicationInfo appInfo);

        /// <summary>
        /// serviceNames binds from the query as an array and defaults to null.
        /// </summary>
        [Route("{appId}/services")]
        [NoTimeout]
        Task<IEnumerable<ApplicationServiceData>> GetApplicationServices(ApplicationInfo appInfo, [FromQuery]string[] serviceNames = null);

        [Route("{appId}/services")]
        [HttpMethod("POST")]
        [NoTimeout]
        Task<ApplicationServiceData> EnableApplicationService(ApplicationInfo appInfo, ApplicationServiceData serviceData);

        /// <summary>
        /// Uses the non-standard EXISTS method on the same template as GetApplication and answers
        /// with a Task&lt;bool&gt;.
        /// </summary>
        [HttpMethod("EXISTS")]
        [Route("{appId}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout]
        Task<bool> CanLoadApplication(ApplicationInfo appInfo);

        [Route("{appId}/type")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task<ApplicationType> GetApplicationType(ApplicationInfo appInfo);

        [Route("{appId}/cache")]
        [HttpMethod("DELETE")]
        void DeleteApplicationCache(ApplicationInfo projectInfo);

        [Route("{appId}")]
        [AllowExpiredTenantAccess]
        [HttpMethod("DELETE")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        void DeleteApplication(ApplicationInfo appInfo);
    }
}
