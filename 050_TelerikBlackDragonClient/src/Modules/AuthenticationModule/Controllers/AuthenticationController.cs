/*
 * Decides when sign-in starts and shows or closes the login dialog in response to authentication
 * events. At startup it signs in silently if the extension is up to date; otherwise it waits for
 * the update check and signs in only if that check finds it up to date. The first Registered event
 * from the project registry also calls Authenticate with default arguments. Login and logout
 * events become login-dialog actions posted to the imported SynchronizationContext. A EULA request
 * is answered by calling AgreeToEulaAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Telerik.BlackDragon.Client.Authentication.Views;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Controllers
{
    [Export(typeof(IController))]
    internal class AuthenticationController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IApplicationService ApplicationService { get; set; }

        [Import]
        public IUpdateService UpdateService { get; set; }

        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public AuthenticationService AuthenticationService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public IWelmelinProjectRegistry WelmelinProjectRegistry { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            ApplicationService.Startup += this.OnApplicationStartup;
            AuthenticationService.AuthenticationRequested += this.OnAuthenticationRequested;
            AuthenticationService.EulaAgreementRequired += this.OnEulaAgreementRequired;
            AuthenticationService.LoggedIn += this.OnLoggedIn;
            AuthenticationService.LoggedOut += this.OnLoggedOut;

            // EventHelper receives the handler along with add and remove delegates, so it can
            // attach the handler to Registered and later detach it.
            EventHelper.HandleOnce<EventArgs<WelmelinProjectNode>>(
                (s, e) => AuthenticationService.Authenticate(),
                handler => this.WelmelinProjectRegistry.Registered += handler,
                handler => this.WelmelinProjectRegistry.Registered -= handler);
        }

        /// <summary>
        /// This handler is attached only by OnApplicationStartup, and only when the extension was
        /// not up to date.
        /// </summary>
        private void OnUpdateServiceCheckForUpdatesCompleted(object sender, EventArgs e)
        {
            // If the check still finds an update needed, nothing happens and the handler stays
            // attached, so no silent sign-in follows from startup.
            if (this.UpdateService.IsUpToDate())
            {
                this.Logger.LogMessage("Update check completed. The extension is up-to-date. Authenticating with Telerik Platform...");
                // Signs in a user the server already knows; the login dialog is not asked for.
                this.AuthenticationService.Authenticate(requestAuthentication: false);

                // now that update check process has completed, there is no 
                // need to handle UpdateService.CheckForUpdatesCompleted event
                this.UpdateService.CheckForUpdatesCompleted -= this.OnUpdateServiceCheckForUpdatesCompleted;
            }
        }

        private void OnApplicationStartup(object sender, EventArgs eventArgs)
        {
            if (this.UpdateService.IsUpToDate())
            {
                this.Logger.LogMessage("Authenticating with Telerik Platform...");
                this.AuthenticationService.Authenticate(requestAuthentication: false);
            }
            else
            {
                // Silent sign-in is deferred until the update check reports completion.
                this.UpdateService.CheckForUpdatesCompleted += this.OnUpdateServiceCheckForUpdatesCompleted;
            }
        }

        private void OnAuthenticationRequested(object sender, EventArgs eventArgs)
        {
            this.Logger.LogMessage("Requesting Telerik Platform user authentication...");
            // Dialog work is posted to the imported SynchronizationContext instead of running on
            // the thread that raised the event.
            this.SynchronizationContext.Post(() =>
            {
                this.DialogService.ShowDialogAsync<LoginDialog>(loginDialog =>
                {
                    loginDialog.ViewModel.NavigateToLoginPage();
                }, "MainWindow");
            });
        }

        private void OnEulaAgreementRequired(object sender, EventArgs eventArgs)
        {
            this.Logger.LogMessage("Requesting AppBuilder EULA user agreement...");
            // The result of AgreeToEulaAsync is not used, so this handler returns without waiting
            // for the agreement.
            this.AuthenticationService.AgreeToEulaAsync();
        }

        private void OnLoggedIn(object sender, EventArgs eventArgs)
        {
            // This reads User directly, so AuthenticationService is expected to have set User by
            // the time LoggedIn is raised.
            var userName = this.AuthenticationService.User.UserName;
            this.Logger.LogMessage("The user '{0}' logged in to Telerik Platform.", userName);

            // Closing the dialog is posted the same way as opening it, so both run on the same
            // context.
            this.SynchronizationContext.Post(() => this.DialogService.CloseDialog<LoginDialog>());
        }

        private void OnLoggedOut(object sender, EventArgs eventArgs)
        {
            this.Logger.LogMessage("The current user logged out from Telerik Platform.");

            this.SynchronizationContext.Post(() =>
            {
                // The same dialog type is reopened, this time on the logout page instead of the
                // login page.
                this.DialogService.ShowDialogAsync<LoginDialog>(loginDialog =>
                {
                    loginDialog.ViewModel.NavigateToLogoutPage();
                }, "MainWindow");
            });
        }
    }
}
