/*
 * Declares contracts that upload a built application package to ITMSTransporter, with the package
 * either fetched from a URI or taken from a path inside the project, plus a lookup of applications
 * ready for upload. The application-scoped contract sits under AppRoute and names only the
 * project, while the other one also names the solution. Credentials are split: username and adamId
 * go in the query, and the password goes in the body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.ITMSTransporterService
{
    [AppRoute("itmstransporter")]
    public interface IApplicationITMSTransporterServiceContract
    {
        /// <summary>
        /// Order 0 and 1 rank this route against the longer catch-all route that shares the upload
        /// prefix.
        /// </summary>
        [Route("upload/{projectName}", Order = 0)]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout]
        [HttpMethod("POST")]
        Task UploadApplicationFromUri(ApplicationProjectInfo projectInfo, [FromQuery]Uri packageUri, [FromQuery]string username, [FromBody]string password, [FromQuery]int adamId);
        
        [Route("upload/{projectName}/{*relativePackagePath}", Order = 1)]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout]
        [HttpMethod("POST")]
        Task UploadApplication(ApplicationProjectInfo projectInfo, string relativePackagePath, [FromQuery]string username, [FromBody]string password, [FromQuery]int adamId);
    }

    [Route("itmstransporter")]
    public interface IITMSTransporterServiceContract
    {
        [Route("applications")]
        [HttpMethod("POST")]
        Task<IEnumerable<Application>> GetApplicationsReadyForUpload([FromQuery]string username, [FromBody]string password);

        [Route("upload/{solutionName}/{projectName}", Order = 0)]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout]
        [HttpMethod("POST")]
        Task UploadApplicationFromUri(ProjectInfo projectInfo, [FromQuery]Uri packageUri, [FromQuery]string username, [FromBody]string password, [FromQuery]int adamId);

        [Route("upload/{solutionName}/{projectName}/{*relativePackagePath}", Order = 1)]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout]
        [HttpMethod("POST")]
        Task UploadApplication(ProjectInfo projectInfo, string relativePackagePath, [FromQuery]string username, [FromBody]string password, [FromQuery]int adamId);
    }
}
