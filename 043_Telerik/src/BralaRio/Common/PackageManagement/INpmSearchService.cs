/*
 * Declares a paged, sorted search for npm packages by name filter that returns entries and a
 * total.
 */
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Data.NpmService;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    public interface INpmSearchService
    {
        Task<NpmSearchResult> QueryAsync(
            string nameFilter,
            int startIndex,
            int size,
            SortOrder sortOrder);
    }
}
