using System.Threading.Tasks;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// General interface for providing a tap service
    /// </summary>
    public interface ITapService
    {
        /// <summary>
        /// Gets the remote Git address of the specified application.
        /// </summary>
        /// <param name="applicationInfo">Application information.</param>
        Task<string> GetRemote(ApplicationInfo applicationInfo);

        /// <summary>
        /// Sets the remote Git address for the specified application.
        /// </summary>
        /// <param name="applicationInfo">Application information.</param>
        /// <param name="remoteUrl">The address of the Git repository.</param>
        Task SetRemote(ApplicationInfo applicationInfo, string remoteUrl);

        /// <summary>
        /// Gets the users for the current tenant.
        /// </summary>
        /// <param name="accountId">Id of the account (tenant).</param>
        Task<IEnumerable<Common.Data.TapService.Collaborator>> GetUsers(string accountId);

		/// <summary>
		/// Inits the shared repository for the current user.
		/// </summary>
		/// <param name="applicationInfo">The application information.</param>
		/// <returns>Returns true if succeeds and false otherwise.</returns>
		/// <exception cref="System.Net.WebException">
		/// If a HTTP communications error occurs.
		/// </exception>
		Task<bool> InitCurrentUserSharedRepository(ApplicationInfo applicationInfo);

		/// <summary>
		/// Gets the applications user has access to.
		/// </summary>
		/// <param name="accountId">Id of the account (tenant).</param>
		Task<IEnumerable<TapApplication>> GetApplications(string accountId);

        /// <summary>
        /// Gets the applications the specified account has for the given service.
        /// </summary>
        /// <param name="accountId">Id of the account (tenant).</param>
        Task<IEnumerable<Common.Data.TapService.TapSolutionData>> GetServiceApplications(string serviceName, string accountId);

        /// <summary>
        /// Gets the application with the specified id.
        /// </summary>
        /// <param name="appId">Id of the application.</param>
        Task<TapApplication> GetApplication(string appId);

        /// <summary>
        /// Updates the application on TAP. Only title, description, privacy and category can be changed.
        /// </summary>
        /// <param name="application">Application.</param>
        Task UpdateApplication(TapApplication application);

        /// <summary>
        /// Deletes the application with the id from TAP.
        /// </summary>
        /// <param name="appId">Id of the application.</param>
        Task DeleteApplication(string appId);

		/// <summary>
		/// Ges the settings for the current user.
		/// </summary>
		Task<Common.Data.TapService.TapUserSettings> GetUserSettings();
    }
}
