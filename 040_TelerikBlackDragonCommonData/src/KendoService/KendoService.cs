/*
 * Declares Kendo package contracts: listing downloadable packages, reading a project's current
 * package, and switching the project to another package with a PATCH to its migrate route. The
 * application-scoped contract repeats the project operations under AppRoute and names only the
 * project.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.KendoService
{
    [Route("kendo")]
    public interface IKendoServiceContract
    {
        [Route("packages"), Pure]
        Task<IEnumerable<KendoDownloadablePackageData>> GetPackages();

        /// <summary>
        /// The target package is passed in the query string as a Guid.
        /// </summary>
        [Route("{solutionName}/{projectName}/migrate"), HttpMethod("PATCH"), RequestHeader("X-Welmelin-SolutionSpace")]
        Task ChangeKendoPackage(ProjectInfo projectInfo, [FromQuery]Guid packageId);

        [Route("{solutionName}/{projectName}/version"), Pure, RequestHeader("X-Welmelin-SolutionSpace")]
        KendoPackageData GetCurrentPackage(ProjectInfo projectInfo);
    }


    [AppRoute("kendo")]
    public interface IApplicationKendoServiceContract
    {
        [Route("{projectName}/migrate"), HttpMethod("PATCH"), RequestHeader("X-Welmelin-SolutionSpace")]
        Task ChangeKendoPackage(ApplicationProjectInfo projectInfo, [FromQuery]Guid packageId);

        [Route("{projectName}/version"), RequestHeader("X-Welmelin-SolutionSpace"), Pure]
        KendoPackageData GetCurrentPackage(ApplicationProjectInfo projectInfo);
    }
}
