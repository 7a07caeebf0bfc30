/*
 * Lets each repositories list choose how its repositories are fetched through the service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Github.Api.Models;

namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    public interface IRepositoriesListLoadRequest
    {
        Task<IEnumerable<Repository>> LoadRepositoriesAsync(IGithubService service);
    }
}
