/*
 * Wraps a search service with helpers that read only the total count or fetch one window of
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    public static class NpmSearchServiceExtensions
    {
        public static async Task<int> GetTotalNumberOfPackagesAsync(this INpmSearchService npmSearchService, string nameFilter)
        {
            // Asks for a single result starting at index 0, since only Total is used.
            var result = await npmSearchService.QueryAsync(nameFilter, 0, 1, SortOrder.RelevanceDesc);
            return result.Total;
        }

        public static async Task<IEnumerable<NpmSearchPackageEntry>> GetPackagesAsync(this INpmSearchService npmSearchService, string nameFilter, int startIndex, int size, SortOrder sortOrder)
        {
            var result = await npmSearchService.QueryAsync(nameFilter, startIndex, size, sortOrder);
            // Null entries in the deserialized list are dropped, and the filter runs lazily when
            // the result is enumerated.
            return result.Results.Where(r => r != null);
        }
    }
}
