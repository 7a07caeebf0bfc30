using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    public static class NpmRegistryServiceExtensions
    {
        public static async Task<NpmSearchResult> QueryHtmlSearch(
            this INpmRegistryService registryService,
            string searchQuery,
            int startIndex,
            int resultCount)
        {
            // since startIndex is matched with ElasticSearch only in case the window of the search component is limited to 20 items
            // we should handle this case and query more npm registry pages in order to reach the desired startIndex
            var aggregatedResults = new List<NpmSearchPackageEntry>();
            // Example: startIndex 25 and resultCount 30 give endIndex 54, pages 1 to 2
            // (zero-based), requested as pages 2 and 3.
            var endIndex = startIndex + resultCount - 1;
            var startPage = startIndex / NpmSearchConstants.DefaultWindowSize;
            var maxPage = endIndex / NpmSearchConstants.DefaultWindowSize;
            // Stays 0 if the first page comes back empty.
            int total = 0;
            for (var page = startPage; page <= maxPage; page++)
            {
                // The registry search pages are one-based while the computed page is zero-based.
                var searchResult = await registryService.QueryHtmlSearch(searchQuery, page + 1);
                if (searchResult.Results.Any())
                {
                    aggregatedResults.AddRange(searchResult.Results);
                    total = searchResult.Total;
                }
                else
                {
                    // An empty page means no further results, so later pages are not requested.
                    break;
                }
            }

            // result set should be trimmed when requesting results on non startIndex aligned with 20
            // results set matching requested window are taken
            var windowStartIndex = startIndex - startPage * NpmSearchConstants.DefaultWindowSize;
            // Drops items before startIndex on the first page; for startIndex 25 that skips 5.
            var results = aggregatedResults.Skip(windowStartIndex).Take(resultCount).ToArray();
            return new NpmSearchResult { Results = results, Total = total };
        }
    }
}
