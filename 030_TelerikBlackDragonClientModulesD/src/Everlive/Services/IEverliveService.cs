/*
 * Declares asynchronous retrieval of an authorization header string and of the application data
 * belonging to one account.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.Data.EverliveService;

    public interface IEverliveService
    {
        Task<string> GetEverliveAuthorizationHeader();

        Task<IEnumerable<EverliveApplicationData>> GetEverliveApplications(string accountId);
    }
}
