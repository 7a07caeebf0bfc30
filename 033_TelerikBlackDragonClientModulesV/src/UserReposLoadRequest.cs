using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Github.Api.Models;

namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    /// <summary>
    /// Loads the repositories for the current user.
    /// </summary>
    public class UserReposLoadRequest : IRepositoriesListLoadRequest
    {
        /// <summary>
        /// Loads all repositories for the current user.
        /// </summary>
        /// <param name="service">The VC service.</param>
        /// <returns>The repositories for the user.</returns>
        public async Task<IEnumerable<Repository>> LoadRepositoriesAsync(IGithubService service)
        {
            // Returns the service result without further filtering; only the ordering changes.
            var repositories = await service.GetRepositoriesAsync();
            // Culture-independent and case-insensitive, so "alpha" sorts before "Beta". OrderBy is
            // lazy, so sorting happens when the caller enumerates.
            IEnumerable<Repository> orderedItems = repositories.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase);

            return orderedItems;
        }
    }
}
