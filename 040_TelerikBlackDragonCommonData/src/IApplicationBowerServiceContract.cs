/*
 * HTTP contract for a project's bower packages under the bower route. A PUT installs one named
 * package, a POST to dependencies installs the project's dependencies, and the bare project route
 * lists the installed packages. All three calls carry the solution space request header.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [AppRoute("bower")]
    public interface IApplicationBowerServiceContract
    {
        [Route("{projectName}/{packageName}")]
        [HttpMethod("PUT")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task InstallPackage(ApplicationProjectInfo projectInfo, string packageName, [FromQuery]string version = "");

        [Route("dependencies/{projectName}")]
        [HttpMethod("POST")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task InstallDependencies(ApplicationProjectInfo projectInfo);
        
        [Route("{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<PackageData> GetInstalledPackages(ApplicationProjectInfo projectInfo);
    }
}
