/*
 * Convenience wrappers over QueryNpmSearch that return either the total hit count or the page of
 * package entries. The short overloads ask for the first page: startIndex 0 and 20 results. Each
 * call runs a full search, so reading both the total and the entries costs two queries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    public static class NpmQueryServiceExtensions
    {
        public static Task<int> GetTotalNumberOfPackagesAsync(this INpmQueryService queryService, string searchQuery)
        {
            return GetTotalNumberOfPackagesAsync(queryService, searchQuery, 0, 20);
        }

        public static async Task<int> GetTotalNumberOfPackagesAsync(this INpmQueryService queryService, string searchQuery, int startIndex, int resultCount)
        {
            var result = await queryService.QueryNpmSearch(searchQuery, startIndex, resultCount);
            // The total is passed on as the query service reports it. For a scoped "@" query that
            // falls back to the package lookup, it is 0 or 1.
            return result.Total;
        }

        public static Task<IEnumerable<NpmSearchPackageEntry>> GetPackagesAsync(this INpmQueryService queryService, string searchQuery)
        {
            return GetPackagesAsync(queryService, searchQuery, 0, 20);
        }

        public static async Task<IEnumerable<NpmSearchPackageEntry>> GetPackagesAsync(this INpmQueryService queryService, string searchQuery, int startIndex, int resultCount)
        {
            var result = await queryService.QueryNpmSearch(searchQuery, startIndex, resultCount);
            return result.Results;
        }
    }
}
