/*
 * Builds a Git provider for a root path only while a user is signed in. The provider is given the
 * user's name and email, the operating-system user's profile folder, and the path. With no
 * signed-in user it returns null, which the local service treats as no provider.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl.Services
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common.VersionControl.Providers;

    [Export(typeof(IVersionControlProviderFactory))]
    internal class VersionControlProviderFactory : IVersionControlProviderFactory
    {
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public IVersionControlProvider GetProvider(string rootPath)
        {
            var context = this.GetContext(rootPath);
            if (context != null)
            {
                return new GitProvider(context);
            }

            return null;
        }

        private IVersionControlContext GetContext(string rootPath)
        {
            // The User object is read only after this check, so it is never touched when nobody is
            // signed in.
            if (this.AuthenticationService.IsUserAuthenticated())
            {
                var userName = this.AuthenticationService.User.UserName;
                var email = this.AuthenticationService.User.Email;
                var userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return new VersionControlContext(userName, email, userProfilePath, rootPath);
            }

            return null;
        }
    }
}
