/*
 * Holds a repository name pattern and an organization name, and later asks a GitHub service for
 * that organization's public repositories that match the pattern, returning them sorted by name.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class PublicReposForOrganizationLoadRequest : IRepositoriesListLoadRequest
    {
        private readonly string organizationName;
        private readonly string nameMatchPattern;

        public PublicReposForOrganizationLoadRequest(string nameMatchPattern, string organizationName)
        {
            this.nameMatchPattern = nameMatchPattern;
            this.organizationName = organizationName;
        }

        public async Task<IEnumerable<Github.Api.Models.Repository>> LoadRepositoriesAsync(IGithubService service)
        {
            var matchingOrganizations = await service.GetPublicOrganizationRepositoriesAsync(
                this.nameMatchPattern,
                this.organizationName); 
            // The sort is ordinal and ignores case, so "alpha" and "Beta" come out in that order.
            // It is deferred and runs only when the caller enumerates the result.
            return matchingOrganizations.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase);
        }
    }
}
