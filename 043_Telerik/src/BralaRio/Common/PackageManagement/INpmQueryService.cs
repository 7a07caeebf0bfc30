/*
 * Declares a paged npm search that takes a query, a start index and a result count.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    public interface INpmQueryService
    {
        Task<NpmSearchResult> QueryNpmSearch(string searchQuery, int startIndex, int resultCount);
    }
}
