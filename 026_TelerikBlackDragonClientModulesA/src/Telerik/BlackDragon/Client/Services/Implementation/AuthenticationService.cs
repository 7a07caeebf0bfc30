/*
 * Tracks the signed-in user for the client and drives login, logout, account switching and EULA
 * agreement against a remote authentication contract reached through the HTTP service context.
 * Server results replace User. Cookies are then saved or cleared, each imported authorization
 * handler is run with the current user, and events tell listeners what happened. Authenticate uses
 * a lock-protected flag so that runs cannot overlap. SetActiveAccount and Logout first ask the
 * solution manager, when one is imported, to unload the open solution. SetActiveAccount stops if
 * the unload is declined, and Logout only completes the logout when the unload succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.Ice.Client.Configuration;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.Core;
using System.Windows;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    /// <summary>
    /// The class is exported as one shared MEF part under both interfaces and its own type, so
    /// every importer sees the same User and the same event subscribers.
    /// </summary>
    [Export(typeof(IAuthenticationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IEulaService))]
    [Export]
    public class AuthenticationService : IAuthenticationService, IEulaService
    {
        /// <summary>
        /// Guards the authenticating flag; Authenticate checks and sets the flag inside one lock so
        /// two callers cannot both start a run.
        /// </summary>
        private readonly object authenticationLock = new object();

        private bool authenticating;

        #region ctor
        public AuthenticationService()
        {
        }
        #endregion

        #region Imports

        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        [Import]
        public ICookieManager CookieManager { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        /// <summary>
        /// AllowDefault lets SolutionManager be null; the callers then skip the unload step and
        /// proceed directly.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public ISolutionManager SolutionManager { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Recomposition can change this set; HandleAuthorizationAsync enumerates it at call time,
        /// so it uses whichever handlers are present then.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<IAuthorizationHandler> AuthorizationHandlers { get; set; }

        [Import]
        public IClientInformation ClientInformation { get; set; }

        #endregion

        #region IAuthenticationService Members

        public event EventHandler LoggedIn;

        public event EventHandler LoggingOut;

        public event EventHandler LoggedOut;

        public event EventHandler EulaAgreementRequired;

        public event EventHandler EulaAgreed;

        public event EventHandler AccountChanged;

        public IUser User { get; private set; }

        public Task GetLoggedInUser()
        {
            // This path has no reentrancy guard. When the user is unauthenticated it shows a
            // message box instead of raising AuthenticationRequested. OnLoggedIn runs on the
            // synchronization context.
            return HttpServiceContext.GetExecutor<IAuthenticationServiceContract>().ExecuteAsync(x => x.GetLoggedInUser()).ContinueOnSynchronizationContextWith(t => OnLoggedIn(t.Result));
        }

        public Task<IEnumerable<Tenant>> GetAccounts()
        {
            return HttpServiceContext.GetExecutor<IAuthenticationServiceContract>().ExecuteAsync(x => x.GetTenants());
        }

        public async Task SetActiveAccount(string accountId)
        {
            // Stays true when no solution manager is imported, so the account switch goes ahead.
            bool result = true;

            if (SolutionManager != null)
            {
                result = await SolutionManager.TryUnloadSolution();
            }

            if (result)
            {
                await SetActiveAccountCore(accountId);
            }
        }

        private async Task SetActiveAccountCore(string accountId)
        {
            // User is replaced with the server response before the handlers run, so they see the
            // new account. AccountChanged is raised only after all handlers have finished.
            this.User = await HttpServiceContext.GetExecutor<IAuthenticationServiceContract>().ExecuteAsync(x => x.SetActiveTenant(accountId));

            await HandleAuthorizationAsync();
            this.RaiseAccountChanged();
        }

        public async Task Authenticate(bool requestAuthentication)
        {
            lock (this.authenticationLock)
            {
                // Returns without work if a run is already in flight or the current user is
                // already authenticated.
                if (this.authenticating || this.IsUserAuthenticated())
                {
                    return;
                }

                this.authenticating = true;
            }

            try
            {
                await this.AuthenticateCore(requestAuthentication);
            }
            finally
            {
                // Runs even when the server call throws, so a failed attempt does not block later
                // calls. OnGetLoggedInUser also clears the flag on the normal path.
                lock (this.authenticationLock)
                {
                    this.authenticating = false;
                }
            }
        }

        private async Task AuthenticateCore(bool requestAuthentication)
        {
            var user = await HttpServiceContext.GetExecutor<IAuthenticationServiceContract>().ExecuteAsync(x => x.GetLoggedInUser());

            await this.OnGetLoggedInUser(user, requestAuthentication);
        }

        public void Logout()
        {
            if (this.SolutionManager != null)
            {
                // LoggingOut is raised before the unload is attempted, so listeners receive it
                // even when the unload is declined and no logout follows.
                RaiseLoggingOutEvent();
                // The continuation is not bound to the synchronization context. LogoutCore is
                // called only when the unload reports true.
                this.SolutionManager.TryUnloadSolution().ContinueWith(task =>
                {
                    if (task.Result)
                    {
                        LogoutCore();
                    }
                });
            }
            else
            {
                LogoutCore();
            }
        }

        private void LogoutCore()
        {
            // When the server call completes, OnLoggedOut runs on the synchronization context to
            // clear the session state.
            HttpServiceContext.GetExecutor<IAuthenticationServiceContract>().ExecuteAsync(x => x.Logout()).ContinueOnSynchronizationContextWith(this.OnLoggedOut);
        }

        public async Task AgreeToEulaAsync()
        {
            // EulaAgreed is raised only after the server call completes without an exception.
            await HttpServiceContext.GetExecutor<IAuthenticationServiceContract>().ExecuteAsync(x => x.AgreeToEula()).OnDefaultScheduler();
            this.RaiseEulaAgreedEvent();
        }

        public event EventHandler<EventArgs> AuthenticationRequested;

        public void RequestAuthentication()
        {
            this.RaiseAuthenticationRequested();
        }

        internal string GetLoginUrl()
        {
            // The server address is inserted verbatim, so an address ending in a slash produces a
            // double slash before "Mist".
            return string.Format("{0}/Mist/ClientLogin?client={1}&client_name={2}", this.ConfigurationService.GeneralSection.ServerAddress, ClientType.Desktop, this.ClientInformation.UserAgentClientName);
        }

        internal string GetLogoutUrl()
        {
            return string.Format("{0}/Mist/LogOut?client={1}&client_name={2}", this.ConfigurationService.GeneralSection.ServerAddress, ClientType.Desktop, this.ClientInformation.UserAgentClientName);
        }

        private void RaiseAuthenticationRequested()
        {
            EventHandler<EventArgs> handler = AuthenticationRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseLoggedInEvent()
        {
            var handler = LoggedIn;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseLoggingOutEvent()
        {
            var handler = LoggingOut;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseLoggedOutEvent()
        {
            var handler = LoggedOut;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseEulaAgreementRequiredEvent()
        {
            var handler = EulaAgreementRequired;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseEulaAgreedEvent()
        {
            var handler = EulaAgreed;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseAccountChanged()
        {
            var handler = AccountChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// With requestAuthentication false, an unauthenticated user is simply stored, and no event
        /// or prompt follows.
        /// </summary>
        private async Task OnGetLoggedInUser(IUser user, bool requestAuthentication)
        {
            this.User = user;

            if (this.User.IsAuthenticated)
            {
                await this.OnLoggedInCore();
            }
            else if (requestAuthentication)
            {
                this.RequestAuthentication();
            }

            lock (this.authenticationLock)
            {
                this.authenticating = false;
            }
        }

        private void OnLoggedIn(IUser user)
        {
            this.User = user;

            if (this.User.IsAuthenticated)
            {
                // The returned task is not awaited, so OnLoggedIn returns before the handlers
                // finish, and LoggedIn may be raised afterwards.
                OnLoggedInCore();
            }
            else
            {
                MessageDisplayService.ShowMessage("You are not authorized", caption: "Not Authorized", messageBoxButtons: MessageBoxButton.OK);
            }
        }

        private async Task OnLoggedInCore()
        {
            // Cookies are persisted before the handlers run. LoggedIn is raised only after every
            // handler has completed, and EulaAgreementRequired, when needed, comes after LoggedIn.
            this.CookieManager.Save();
            await this.HandleAuthorizationAsync();
            this.RaiseLoggedInEvent();

            if (!this.User.HasAgreedToEula)
            {
                this.RaiseEulaAgreementRequiredEvent();
            }
        }

        private void OnLoggedOut(System.Threading.Tasks.Task task)
        {
            // The Uri constructor throws on a malformed server address. Only the cookies for that
            // address are cleared before User is reset to null.
            var uri = new Uri(this.ConfigurationService.GeneralSection.ServerAddress);
            this.CookieManager.Cookies.Clear(uri);
            this.CookieManager.Save();
            this.User = null;
            this.RaiseLoggedOutEvent();
        }

        private Task HandleAuthorizationAsync()
        {
            // The handlers run concurrently. With no handlers, WhenAll receives an empty sequence
            // and completes immediately.
            return Task.WhenAll(this.AuthorizationHandlers.Select(this.HandleAuthorizationAsync));
        }

        #endregion

        #region private methods

        /// <summary>
        /// Each handler's exception is logged and swallowed, so one failing handler neither faults
        /// the combined WhenAll task nor stops the others, and the login or account-change events
        /// still follow.
        /// </summary>
        private async Task HandleAuthorizationAsync(IAuthorizationHandler authorizationHandler)
        {
            try
            {
                await authorizationHandler.HandleAuthorizationAsync(this.User);
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }
        #endregion
    }
}
