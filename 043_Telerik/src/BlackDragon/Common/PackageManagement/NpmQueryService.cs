/*
 * Answers an npm package search by trying sources in turn. When the query is non-empty, the
 * registry's HTML search is tried first. If it throws or gives null, a query starting with "@"
 * becomes a direct package lookup and any other query goes to the search service, sorted by
 * popularity. Both services are set by property import, so they must be assigned before a query
 * runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    [Export(typeof(INpmQueryService))]
    internal class NpmQueryService : INpmQueryService
    {
        [Import]
        public INpmRegistryService NpmRegistryService { get; set; }

        [Import]
        public INpmSearchService NpmSearchService { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<NpmSearchResult> QueryNpmSearch(string searchQuery, int startIndex, int resultCount)
        {
            NpmSearchResult result = null;

            if (!string.IsNullOrEmpty(searchQuery))
            {
                try
                {
                    result = await this.NpmRegistryService.QueryHtmlSearch(searchQuery, startIndex, resultCount);
                }
                catch
                {
                    // unsupported html version
                }
            }

            // This is reached when the query is empty, when the HTML search threw, or when it
            // returned null.
            if (result == null)
            {
                if (searchQuery.StartsWith("@"))
                {
                    // A scoped query is treated as an exact package name, and startIndex and
                    // resultCount are ignored. For example, "@scope/pkg" yields one entry with its
                    // name, its latest version and, when an author is present, the author's name.
                    var npmPackage = await this.NpmRegistryService.GetPackageInfo(searchQuery);

                    if (npmPackage != null)
                    {
                        var packageEntry = new NpmSearchPackageEntry
                                           {
                                               Name = npmPackage.Name,
                                               Version = npmPackage.LatestVersion
                                           };
                        if (npmPackage.Author != null)
                        {
                            packageEntry.Author = npmPackage.Author.Name;
                        }

                        return new NpmSearchResult
                               {
                                   Total = 1,
                                   Results = new[] { packageEntry }
                               };
                    }

                    // An unknown scoped name gives an empty result with Total 0. It does not fall
                    // through to the search service.
                    return new NpmSearchResult
                           {
                               Total = 0,
                               Results = Enumerable.Empty<NpmSearchPackageEntry>()
                           };
                }

                result = await this.NpmSearchService.QueryAsync(searchQuery, startIndex, resultCount, SortOrder.Popularity);
            }

            return result;
        }
    }
}
