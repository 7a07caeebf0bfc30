/*
 * Declares upload contracts for an application project: a package fetched from a URI, a package at
 * a path inside the project, and a patch. The two application uploads take PublishSettings and
 * return UploadedAppData.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.TamService
{
    [AppRoute("tam")]
    public interface IApplicationTamServiceContract
    {
        /// <summary>
        /// Order 0 and 1 rank this route against the longer catch-all route under the same
        /// applications prefix.
        /// </summary>
        [Route("/applications/{projectName}", Order = 0)]
        [HttpMethod("POST")]
        [NoTimeout]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task<UploadedAppData> UploadApplicationFromUri(ApplicationProjectInfo projectInfo, PublishSettings settings, [FromQuery]Uri packageUri);

        [Route("/applications/{projectName}/{*relativePackagePath}", Order = 1)]
        [HttpMethod("POST")]
        [NoTimeout]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task<UploadedAppData> UploadApplication(ApplicationProjectInfo projectInfo, PublishSettings settings, string relativePackagePath);

        [Route("/patches/{projectName}")]
        [HttpMethod("POST")]
        [NoTimeout]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task UploadPatch(ApplicationProjectInfo projectInfo, PatchData patchData);
    }
}
