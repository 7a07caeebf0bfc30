/*
 * Shows the analytics consent dialog over the main window to a signed-in user whose account has
 * not agreed to the EULA. It subscribes to the login event once its imports are set, and also
 * checks straight away in case a user is already signed in. The async call is not awaited, so
 * callers return before the dialog closes.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.About;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
    internal class AnalyticsConsentController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public IUserSettingsService UserSettingsService { get; set; }

        [Import]
        public IDialogService DialogService { get; set; }

        public void OnImportsSatisfied()
        {
            // Perform registration
            AuthenticationService.LoggedIn += this.OnAuthenticationServiceLoggedIn;

            if (AuthenticationService.IsUserAuthenticated())
                this.ShowAnalyticsConsentDialogAsync();
        }

        private void OnAuthenticationServiceLoggedIn(object sender, System.EventArgs e)
        {
            this.ShowAnalyticsConsentDialogAsync();
        }

        private async Task ShowAnalyticsConsentDialogAsync()
        {
            if (this.AuthenticationService.GetUser().HasAgreedToEula == false)
            {
                await this.DialogService.ShowDialogAsync<AnalyticsConsentDialog>("MainWindow");
            }
        }
    }
}
