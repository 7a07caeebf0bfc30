/*
 * Exposes whether the user is signed in and the signed-in tenant's name, plus commands to log in
 * and to open the account page. After imports are satisfied, it reads the status once and reads it
 * again on every LoggedIn and LoggedOut event, so both properties follow the authentication
 * service.
 */
namespace Telerik.BlackDragon.Client.StartPage.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.Extensions;

    [Export]
    public class LoginViewModel : NotificationObject, IPartImportsSatisfiedNotification
    {
        private bool isAuthenticated;
        private string authenticatedAccountName;

        public bool IsAuthenticated 
        {
            get
            {
                return this.isAuthenticated;
            }

            private set
            {
                if (this.isAuthenticated != value)
                {
                    this.isAuthenticated = value;
                    this.RaisePropertyChanged("IsAuthenticated");
                }
            }
        }

        public string AuthenticatedAccountName 
        {
            get
            {
                return this.authenticatedAccountName;
            }

            private set
            {
                if (this.authenticatedAccountName != value)
                {
                    this.authenticatedAccountName = value;
                    this.RaisePropertyChanged("AuthenticatedAccountName");
                }
            }
        }

        public DelegateCommand LogInCommand { get; private set; }

        public DelegateCommand GoToAccountCommand { get; private set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public LoginViewModel()
        {
            // The lambda discards the Task from LogIn, so the command returns before
            // authentication finishes.
            this.LogInCommand = new DelegateCommand(() => this.LogIn());
            this.GoToAccountCommand = new DelegateCommand(this.GoToAccount);
        }

        public void OnImportsSatisfied()
        {
            this.UpdateAuthenticationStatus();

            // Both events lead to the same full re-read, so the handlers do not depend on the
            // event arguments.
            this.AuthenticationService.LoggedIn += (s, e) =>
            {
                this.UpdateAuthenticationStatus();
            };
            this.AuthenticationService.LoggedOut += (s, e) =>
            {
                this.UpdateAuthenticationStatus();
            };
        }

        private void UpdateAuthenticationStatus()
        {
            this.IsAuthenticated = this.AuthenticationService.IsUserAuthenticated();

            // When signed in, the name comes from the user's tenant; when signed out, it is reset
            // to an empty string rather than null.
            if (this.IsAuthenticated)
            {
                this.AuthenticatedAccountName = this.AuthenticationService.User.Tenant.Name;
            }
            else
            {
                this.AuthenticatedAccountName = string.Empty;
            }
        }

        private async Task LogIn()
        {
            // A null service makes the command a no-op.
            if (this.AuthenticationService != null)
            {
                await this.AuthenticationService.Authenticate();
            }
        }

        private void GoToAccount()
        {
            // Does nothing when signed out; otherwise opens the tenant's account URI through
            // Process.Start.
            if (this.IsAuthenticated)
            {
                Process.Start(this.AuthenticationService.User.Tenant.GetAccountUri());
            }
        }
    }
}
