/*
 * Keeps the mobile provision store in step with the user's sign-in state. After MEF fills the
 * imports, it subscribes to the authentication events. If a user is already authenticated, it
 * loads the store at once, because no LoggedIn event will arrive for that session. Login and
 * account changes both reload the store, and logout clears it.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.iOS.Services;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Controllers
{
    /// <summary>
    ///     Controller responsible for managing the <see cref="IMobileProvisionManagementService"/>. It acts as a bridge between that service
    /// and the <see cref="IAuthenticationService"/>.
    /// </summary>
    internal class MobileProvisionManagementController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public IMobileProvisionManagementService MobileProvisionManagementService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            AuthenticationService.LoggedIn += this.OnLoggedIn;
            // An account change reuses the login handler, so switching accounts reloads provisions
            // for the new account.
            AuthenticationService.AccountChanged += this.OnLoggedIn;
            AuthenticationService.LoggedOut += this.OnLoggedOut;

            if (AuthenticationService.IsUserAuthenticated())
            {
                this.LoadProvisionStore();
            }
        }

        private void OnLoggedIn(object sender, System.EventArgs eventArgs)
        {
            this.LoadProvisionStore();
        }

        private void OnLoggedOut(object sender, System.EventArgs eventArgs)
        {
            this.ClearProvisionStore();
        }

        private void LoadProvisionStore()
        {
            // The load is not awaited: the returned task goes to LogExceptions with the logger,
            // and the event handlers return before loading finishes.
            MobileProvisionManagementService.LoadProvisionsAsync().LogExceptions(this.Logger);
        }

        private void ClearProvisionStore()
        {
            MobileProvisionManagementService.ClearProvisions();
        }
    }
}
