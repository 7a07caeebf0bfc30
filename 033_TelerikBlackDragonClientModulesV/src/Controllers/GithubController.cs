/*
 * Ties GitHub sign-in to the application session: when the authentication service raises
 * LoggedOut, the GitHub service is logged out as well.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl.Controllers
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Services;

    internal class GithubController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IGithubService GithubService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// MEF calls this after both imports are set, so AuthenticationService is available here.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.AuthenticationService.LoggedOut += this.OnUserLoggedOut;
        }

        private void OnUserLoggedOut(object sender, EventArgs eventArgs)
        {
            this.GithubService.Logout();
        }
    }
}
