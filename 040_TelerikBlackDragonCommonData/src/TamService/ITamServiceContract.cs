/*
 * Declares the HTTP contract under the tam route for checking the store, listing groups, uploading
 * application packages and patches, and reading account status. The upload and patch calls are
 * marked NoTimeout and declare the X-Welmelin-SolutionSpace request header.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.TamService
{
    [Route("tam")]
    public interface ITamServiceContract
    {
        [Route("store")]
        [HttpMethod("GET")]
        Task VerifyStoreCreated();

        [Route("groups")]
        Task<IEnumerable<TamGroupData>> GetGroups();

        /// <summary>
        /// Both upload routes start with applications/{solutionName}/{projectName}. This one (Order
        /// 0) takes the package Uri from the query, while the Order 1 route below adds a catch-all
        /// relative package path segment.
        /// </summary>
        [Route("applications/{solutionName}/{projectName}", Order = 0)]
        [NoTimeout]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        Task<UploadedAppData> UploadApplicationFromUri(ProjectInfo projectInfo, PublishSettings settings, [FromQuery] Uri packageUri);

        [Route("applications/{solutionName}/{projectName}/{*relativePackagePath}", Order = 1)]
        [NoTimeout]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        Task<UploadedAppData> UploadApplication(ProjectInfo projectInfo, PublishSettings settings, string relativePackagePath);

        [Route("{solutionName}/{projectName}/patches")]
        [NoTimeout]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        Task UploadPatch(ProjectInfo projectInfo, PatchData patchData);

        [Route("account/status")]
        Task<FeatureStatus> GetAccountStatus();
    }
}
