/*
 * Contract under the npm route for searching packages and for reading a package's info and
 * download count.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.Data.NpmService;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [Route("npm")]
    public interface INpmServiceContract
    {
        [HttpMethod("GET")]
        [Route("search")]
        Task<NpmSearchResult> QueryNpmSearch([FromQuery]string query = "", [FromQuery]int start = 0, [FromQuery]int count = 20);

        /// <summary>
        /// The catch-all segment lets scoped names that contain a slash fit the route.
        /// </summary>
        [Route("info/{*packageName}")]
        Task<NpmPackage> GetNpmPackageInfo(string packageName);

        [Route("downloads/{*packageName}")]
        Task<int> GetNpmPackageDownloads(string packageName);
    }
}
