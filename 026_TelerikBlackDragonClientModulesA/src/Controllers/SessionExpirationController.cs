/*
 * Warns the user when their session has expired, which it detects as an HTTP request failing with
 * 401 Unauthorized. It listens for request errors only while a user is logged in. The handler is
 * attached on login, or at composition if a user is already authenticated, and it is detached on
 * logout.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Properties;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Controllers
{
    internal class SessionExpirationController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        public void OnImportsSatisfied()
        {
            this.AuthenticationService.LoggedIn += this.OnLoggedIn;
            this.AuthenticationService.LoggedOut += this.OnLoggedOut;

            // Covers a user who is already authenticated at composition time. Otherwise only later
            // LoggedIn events attach the handler.
            if (this.AuthenticationService.IsUserAuthenticated())
            {
                this.HttpServiceContext.RequestError += this.OnRequestError;
            }
        }

        private void OnLoggedIn(object sender, EventArgs eventArgs)
        {
            this.HttpServiceContext.RequestError += this.OnRequestError;
        }

        private void OnLoggedOut(object sender, EventArgs eventArgs)
        {
            this.HttpServiceContext.RequestError -= this.OnRequestError;
        }

        private void OnRequestError(object sender, HttpRequestErrorEventArgs eventArgs)
        {
            // Errors with no response, or with any status other than 401, are ignored. On a 401
            // the handler detaches itself before showing the message. Further failed requests then
            // stay silent until the next login attaches it again.
            if (eventArgs.Response != null && eventArgs.Response.StatusCode == HttpStatusCode.Unauthorized)
            {
                this.HttpServiceContext.RequestError -= this.OnRequestError;
                this.MessageDisplayService.ShowMessage(Resources.SessionExpiredMessage, Resources.SessionExpiredCaption, MessageBoxButton.OK, NotificationImage.Warning);
            }
        }
    }
}
