/*
 * Declares asynchronous lookups of npm package and version metadata by name, plus a page-numbered
 * website search.
 */
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    public interface INpmRegistryService
    {
        Task<NpmPackage> GetPackageInfo(string packageName);

        Task<NpmVersion> GetVersionInfo(string packageName, string version);

        Task<NpmSearchResult> QueryHtmlSearch(string query, int page);
    }
}
