/*
 * Declares Bower endpoints to install a project's dependencies, install one package, list
 * installed packages and get package filters. Project calls address {solutionName}/{projectName}
 * and carry the solution-space header; GetFilters does not.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    [Route("bower")]
    public interface IBowerServiceContract
    {
        [Route("dependencies/{solutionName}/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        Task InstallDependencies(ProjectInfo projectInfo);

        /// <summary>
        /// version comes from the query and defaults to an empty string.
        /// </summary>
        [HttpMethod("PUT")]
        [Route("{solutionName}/{projectName}/{packageName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task InstallPackage(ProjectInfo projectInfo, string packageName, [FromQuery] string version = "");

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/{projectName}")]
        IEnumerable<PackageData> GetInstalledPackages(ProjectInfo projectInfo);

        [Route("filters")]
        BowerPackagesFilters GetFilters();
    }
}
