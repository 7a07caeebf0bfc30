/*
 * Asynchronous contract for listing an account's collaborators and applications; creating,
 * reading, updating and deleting one application; fetching or creating an account's default
 * workspace; and reading the current user's settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.TapService;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ITapRemoteClient
    {
        #region USER Methods
        Task<IEnumerable<Collaborator>> GetUsers(string accountId);
        #endregion

        #region Application Methods

        Task<IEnumerable<TapApplication>> GetApplications(string accountId);
        Task<TapApplication> CreateApplication(TapApplication tapApplication);
        Task<TapApplication> GetApplication(string appId);
        Task UpdateApplication(TapApplication application);
        Task DeleteApplication(string appId);
        Task<TapWorkspaceData> GetOrCreateDefaultWorkspace(string accountId);
        Task<TapUserSettings> GetUserSettings();
        #endregion
    }
}
