using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Allows the user to authenticate against the server and manages the access tokens.
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Occurs after a user successfully logs in.
        /// </summary>
        event EventHandler LoggedIn;

        /// <summary>
        /// Occurs when a user starts logging out.
        /// </summary>
        event EventHandler LoggingOut;

        /// <summary>
        /// Occurs after a user logs out.
        /// </summary>
        event EventHandler LoggedOut;

        /// <summary>
        /// Occurs after the active account has been changed.
        /// </summary>
        event EventHandler AccountChanged;

        /// <summary>
        /// Gets the current user.
        /// </summary>
        IUser User { get; }

        /// <summary>
        /// Performs authentication if needed to obtain an access token from the server.
        /// </summary>
        /// <param name="requestAuthentication">Value, determining if the authentication should be proceeded even if the user is already logged in.</param>
        Task Authenticate(bool requestAuthentication);

        /// <summary>
        /// Logout the user and clear all tokens.
        /// </summary>
        void Logout();

        /// <summary>
        /// Obtains the accounts for the logged in user.
        /// </summary>
        Task<IEnumerable<Tenant>> GetAccounts();

        /// <summary>
        /// Changes the active account for the logged in user.
        /// </summary>
        /// <param name="accountId">Id of the account to be set as active.</param>
        Task SetActiveAccount(string accountId);
    }
}
