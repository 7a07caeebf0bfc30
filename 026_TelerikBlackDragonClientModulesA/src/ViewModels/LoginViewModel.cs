using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Models;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels
{
    /// <summary>
    /// The login view model
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LoginViewModel : BusyViewModel, IPartImportsSatisfiedNotification
    {
        private string navigationUrl;

        /// <summary>
        /// Gets or sets the authentication service
        /// </summary>
        [Import]
        public AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// Gets or sets the authentication handler
        /// </summary>
        [Import] 
        public AuthenticationCookieHandler AuthenticationCookieHandler { get; set; }

        /// <summary>
        /// Gets or sets the identity provider resolver
        /// </summary>
        [Import]
        public IIdentityProviderImageResolver IdentityProviderResolver { get; set; }

        /// <summary>
        /// Gets the cookie manager
        /// </summary>
        [Import]
        public ICookieManager CookieManager { get; set; }

        /// <summary>
        /// Gets or sets the navigation url
        /// </summary>
        public string NavigationUrl
        {
            get
            {
                return this.navigationUrl;
            }
            set
            {
                if (this.navigationUrl != value)
                {
                    this.navigationUrl = value;
                    this.RaisePropertyChanged("NavigationUrl");
                }
            }
        }

        /// <summary>
        /// Gets the go home command
        /// </summary>
        public DelegateCommand GoHomeCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        public LoginViewModel()
        {
            this.GoHomeCommand = new DelegateCommand(this.NavigateToLoginPage);
        }

        /// <summary>
        /// Handles when imports are satisfied
        /// </summary>
        public void OnImportsSatisfied()
        {
            // This is a shared part, so the subscription is made once and holds it for the
            // handler's lifetime.
            this.AuthenticationCookieHandler.CookiesReceived += this.OnCookiesReceived;
        }

        /// <summary>
        /// Handle cookies received event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The event args</param>
        private async void OnCookiesReceived(object sender, AuthenticationCookieEventArgs eventArgs)
        {
            foreach (var cookie in eventArgs.Cookies)
            {
                // The cookies must be stored before the user request so that it is sent with the
                // new session.
                this.CookieManager.Cookies.Add(cookie);
            }

            await this.ExecuteBusyActionAsync(() => this.GetCurrentUserAndErrors());
        }

        /// <summary>
        /// Navigates to the login page
        /// </summary>
        public void NavigateToLoginPage()
        {
            this.NavigationUrl = this.AuthenticationService.GetLoginUrl();
        }

        /// <summary>
        /// Navigates to the logout page
        /// </summary>
        public void NavigateToLogoutPage()
        {
            this.NavigationUrl = this.AuthenticationService.GetLogoutUrl();
        }

        /// <summary>
        /// Awaits the task and records its exceptions as errors
        /// </summary>
        /// <param name="taskToAwait">The task to await</param>
        private async Task ExecuteSafe(Task taskToAwait)
        {
            var exceptions = new List<Exception>();

            try
            {
                // Awaiting usually rethrows only the first inner exception, but an
                // AggregateException can still arrive directly; flattening takes out the nested
                // ones.
                await taskToAwait;
            }
            catch (AggregateException e)
            {
                var flattened = e.Flatten();
                exceptions.AddRange(flattened.InnerExceptions);
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }
            finally
            {
                // Errors are set under the empty key, meaning the whole object, and a success
                // clears any earlier errors.
                this.ErrorsContainer.SetErrors(string.Empty, exceptions.Select(e => new ValidationResult(e.Message)));
            }
        }

        private async Task GetCurrentUserAndErrors()
        {
            // The user request starts right away; ExecuteSafe only awaits it and turns its
            // failures into displayed errors.
            await this.ExecuteSafe(this.AuthenticationService.GetLoggedInUser());
        }
    }
}
