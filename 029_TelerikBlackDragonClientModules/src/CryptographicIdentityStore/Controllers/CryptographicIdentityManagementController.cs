/*
 * Keeps the identity store in step with authentication. Login and account changes both load
 * identities and certificate requests, and logout clears them. Both loads start without being
 * awaited, and their exceptions are only logged at Debug category and Low priority.
 */
namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.Controllers
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Services;

    internal class CryptographicIdentityManagementController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public ICryptographicIdentityManagementService CryptographicIdentityManagementService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            this.AuthenticationService.LoggedIn += this.OnLoggedIn;
            this.AuthenticationService.AccountChanged += this.OnLoggedIn;

            this.AuthenticationService.LoggedOut += this.OnLoggedOut;

            // This catches a session that was already authenticated before the handlers were
            // attached, so no LoggedIn event will arrive for it.
            if (this.AuthenticationService.IsUserAuthenticated())
            {
                this.LoadIdentityStore();
            }
        }

        private void OnLoggedIn(object sender, EventArgs eventArgs)
        {
            this.LoadIdentityStore(); 
        }

        private void OnLoggedOut(object sender, EventArgs eventArgs)
        {
            this.ClearIdentityStore();
        }

        /// <summary>
        /// Both requests run concurrently, and a failure in one does not stop the other.
        /// </summary>
        private void LoadIdentityStore()
        {
            this.CryptographicIdentityManagementService
                .LoadIdentitiesAsync()
                .LogExceptions(this.Logger, Category.Debug, Priority.Low);
            this.CryptographicIdentityManagementService
                .LoadCertificateRequestsAsync()
                .LogExceptions(this.Logger, Category.Debug, Priority.Low);
        }

        private void ClearIdentityStore()
        {
            this.CryptographicIdentityManagementService.ClearIdentities();
            this.CryptographicIdentityManagementService.ClearCertificateRequests();
        }
    }
}
