/*
 * Runs the authentication module's sign-in, sign-out and expiry flows from end to end: the
 * constructor hands the module's part types to a LocalServer and adds two test doubles to its
 * container, and Answer plays the server side, choosing each reply from the request path, the
 * Cookie header and the shared userLookupsToFail counter. SignInThroughTheLoginPage stands in for
 * the login page by handing escaped cookie JSON to AuthenticationCookieHandler and then waiting
 * for LoggedIn. Tests hook the events they expect before acting and wait through
 * LocalServer.Within. The constructor and Dispose both clear the server's cookies, and Dispose
 * saves the emptied store so no session carries over between runs. The tests share the
 * ServiceLocator collection, so xUnit runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Models;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Package;
using Xunit;

namespace Telerik.BlackDragon.Tests.Account
{
    /// <summary>
    /// Sign-in, sign-out and session expiry against a server this test starts on 127.0.0.1: the server takes a
    /// session only from the cookie the login page hands to the client.
    /// </summary>
    [Collection("ServiceLocator")]
    public class AuthenticationTests : IDisposable
    {
        /// <summary>
        /// Answer looks for this name=value text anywhere in the Cookie header, and
        /// SignInThroughTheLoginPage hands over the same pair as JSON, so the two must change
        /// together.
        /// </summary>
        private const string SessionCookie = "session=s3cret";

        /// <summary>
        /// Records the caption of each message box instead of showing it and answers OK at once, so
        /// the expiry test can count how often the session was reported.
        /// </summary>
        private class Messages : IMessageDisplayService
        {
            public readonly List<string> Shown = new List<string>();

            public Task<MessageBoxResult> ShowMessage(MessageBoxData messageBoxData)
            {
                this.Shown.Add(messageBoxData.Caption);
                return Task.FromResult(MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// One instance serves both contracts; the constructor exports it as client information and
        /// as image resolver.
        /// </summary>
        private class ClientInformation : IClientInformation, IIdentityProviderImageResolver
        {
            public string UserAgentClientName => "VS";

            public string GetImageUrl(string providerName) => null;
        }

        private readonly Messages messages = new Messages();
        private readonly LocalServer server;
        /// <summary>
        /// Current-user lookups still to be answered with 503; Answer counts it down, so a value of
        /// 1 fails only the first lookup.
        /// </summary>
        private int userLookupsToFail;

        public AuthenticationTests()
        {
            // These types are looked up by name with throwOnError true, so a missing type fails
            // the constructor at once instead of passing null to the server.
            var module = typeof(AuthenticationCookieHandler).Assembly;
            this.server = new LocalServer(
                this.Answer,
                typeof(AuthenticationService),
                typeof(AuthenticationCookieHandler),
                typeof(LoginViewModel),
                module.GetType("Telerik.BlackDragon.Client.Modules.AuthenticationModule.Controllers.SessionExpirationController", true),
                typeof(MenuCommandService),
                typeof(IInteractionContext).Assembly.GetType("Telerik.BlackDragon.Client.ComponentModel.InteractionContext", true),
                typeof(MenuCommandService).Assembly.GetType("Telerik.BlackDragon.Client.Authentication.Commands.LoginMenuCommand", true));
            var information = new ClientInformation();
            // The doubles must be in the container before the first GetExportedValue creates a
            // part that imports them.
            this.server.Container.ComposeExportedValue<IMessageDisplayService>(this.messages);
            this.server.Container.ComposeExportedValue<IClientInformation>(information);
            this.server.Container.ComposeExportedValue<IIdentityProviderImageResolver>(information);

            // A session left in the shared cookie cache by an earlier run must not sign this one in.
            this.Cookies.Clear(new Uri(this.server.Address));
        }

        private CookieContainer Cookies => this.server.Container.GetExportedValue<ICookieManager>().Cookies;

        private AuthenticationService Authentication => this.server.Container.GetExportedValue<AuthenticationService>();

        public void Dispose()
        {
            // Clearing before Save leaves no session in the stored cookies for the next run; the
            // server is disposed last because the calls above still use its container and address.
            this.Cookies.Clear(new Uri(this.server.Address));
            this.server.Container.GetExportedValue<ICookieManager>().Save();
            this.server.Dispose();
        }

        /// <summary>
        /// The current user is the signed-in one only with the session cookie; any call on projects finds the session
        /// expired.
        /// </summary>
        private Tuple<int, string> Answer(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            // For example, with the counter at 1 the first currentUser request gets 503 and drops
            // it to 0; the next gets 200 with a User if the Cookie header holds the session pair,
            // else an AnonymousUser.
            if (path == "/api/authentication/currentUser" && this.userLookupsToFail > 0)
            {
                this.userLookupsToFail--;
                return Tuple.Create(503, (string)null);
            }

            if (path == "/api/authentication/currentUser")
            {
                // The $type value is built from the client's own User and AnonymousUser types and
                // their assembly name, so it follows a rename of those types; the signed-in user
                // comes with eula false, and the first test waits for the agreement to be
                // required.
                var user = (request.Headers["Cookie"] ?? string.Empty).Contains(SessionCookie)
                    ? "{\"$type\":\"" + typeof(User).FullName + ", " + typeof(User).Assembly.GetName().Name + "\",\"email\":\"dev@example.com\",\"uid\":\"7\",\"eula\":false}"
                    : "{\"$type\":\"" + typeof(AnonymousUser).FullName + ", " + typeof(AnonymousUser).Assembly.GetName().Name + "\"}";
                return Tuple.Create(200, user);
            }

            // Any other path succeeds with 204 and no body, which covers the LOGOUT request;
            // /api/projects gets 401 whatever the cookies, so every project call fails as an
            // expired session.
            return Tuple.Create(path == "/api/projects" ? 401 : 204, (string)null);
        }

        /// <summary>
        /// The login page hands its cookies to the client; the client then asks the server for the user with them.
        /// </summary>
        private async Task SignInThroughTheLoginPage()
        {
            var loggedIn = new TaskCompletionSource<bool>();
            // Attached before Notify so a LoggedIn raised during that call is not missed;
            // TrySetResult keeps a second raise from throwing.
            this.Authentication.LoggedIn += (sender, e) => loggedIn.TrySetResult(true);
            // Has MEF create the login view model, if it does not exist yet, before the cookies
            // are handed over; the value itself is not used.
            this.server.Container.GetExportedValue<LoginViewModel>();

            // The URI-escaped JSON that the login page would pass, holding the same name and value
            // as SessionCookie.
            this.server.Container.GetExportedValue<AuthenticationCookieHandler>().Notify(Uri.EscapeDataString("{\"session\":\"s3cret\"}"));

            await LocalServer.Within(loggedIn.Task);
        }

        [Fact]
        public async Task TheLoginPageCookiesSignInAndSigningOutDropsThem()
        {
            var eulaRequired = new TaskCompletionSource<bool>();
            var loggedOut = new TaskCompletionSource<bool>();
            // Both handlers go on before any step that could raise these events.
            this.Authentication.EulaAgreementRequired += (sender, e) => eulaRequired.TrySetResult(true);
            this.Authentication.LoggedOut += (sender, e) => loggedOut.TrySetResult(true);
            var login = this.server.Container.GetExportedValue<LoginViewModel>();

            login.NavigateToLoginPage();
            await this.SignInThroughTheLoginPage();

            // The login URL is built on the local server's address, with client_name matching
            // ClientInformation's VS.
            Assert.Equal(this.server.Address + "/Mist/ClientLogin?client=Desktop&client_name=VS", login.NavigationUrl);
            Assert.Equal("dev@example.com", this.Authentication.User.Email);
            // The agreement is asked for after the sign-in is announced.
            await LocalServer.Within(eulaRequired.Task);

            this.Authentication.Logout();
            await LocalServer.Within(loggedOut.Task);

            Assert.Null(this.Authentication.User);
            // Logout must leave no cookie for the server's address, so a later currentUser lookup
            // would come back anonymous.
            Assert.Equal(0, this.Cookies.GetCookies(new Uri(this.server.Address)).Count);
            // The client ends the session with a LOGOUT request to /api/authentication, which
            // Answer answers with 204.
            Assert.Contains("LOGOUT /api/authentication", this.server.Received);
        }

        [Fact]
        public async Task TheLogInMenuEntryShowsOnlyWhileNoUserIsSignedIn()
        {
            var menu = new MenuCommandRoutingTests.MenuService();
            this.server.Container.ComposeExportedValue<ISelnoRex>(new TestPackage { { typeof(System.ComponentModel.Design.IMenuCommandService), menu } });
            this.server.Container.ComposeExportedValue<IUpdateService>(new UpdateCheck());
            // Asked for only so the container creates the command source once the package and the
            // update check are in place.
            this.server.Container.GetExportedValue<IMenuCommandSource>();
            // The log-in entry is found in the test menu service by its command id, 263; Single
            // throws unless exactly one command has that id.
            var logIn = menu.Commands.Single(command => command.CommandID.ID == 263);
            var loggedOut = new TaskCompletionSource<bool>();
            this.Authentication.LoggedOut += (sender, e) => loggedOut.TrySetResult(true);

            Assert.True(logIn.Visible);
            await this.SignInThroughTheLoginPage();
            Assert.False(logIn.Visible);

            this.Authentication.Logout();
            await LocalServer.Within(loggedOut.Task);
            Assert.True(logIn.Visible);
        }

        [Fact]
        public async Task WithoutASessionTheClientAsksForTheLoginInsteadOfSigningIn()
        {
            var requested = false;
            var loggedIn = false;
            this.Authentication.AuthenticationRequested += (sender, e) => requested = true;
            this.Authentication.LoggedIn += (sender, e) => loggedIn = true;

            // With no session cookie Answer returns an AnonymousUser; the plain bools work because
            // the asserts rely on both events having been raised, or not, by the time the awaited
            // task ends.
            await LocalServer.Within(this.Authentication.Authenticate(true));

            Assert.True(requested);
            Assert.False(loggedIn);
            Assert.False(this.Authentication.User.IsAuthenticated);
        }

        [Fact]
        public async Task ASignInThatFailedCanBeTriedAgain()
        {
            var requested = false;
            this.Authentication.AuthenticationRequested += (sender, e) => requested = true;
            this.userLookupsToFail = 1;

            // Only the first lookup gets 503, and ThrowsAnyAsync also accepts types derived from
            // HttpRequestException; the second Authenticate must start a fresh lookup rather than
            // reuse the failed one, and then finds no session.
            await Assert.ThrowsAnyAsync<System.Net.Http.HttpRequestException>(() => LocalServer.Within(this.Authentication.Authenticate(true)));
            await LocalServer.Within(this.Authentication.Authenticate(true));

            Assert.True(requested);
        }

        [Fact]
        public async Task AnExpiredSessionIsReportedOnceUntilTheNextSignIn()
        {
            // Creates the controllers up front so they exist when the first project call comes
            // back 401.
            this.server.Container.GetExportedValues<IController>().ToArray();
            var projects = this.server.Container.GetExportedValue<IHttpServiceContext>().GetExecutor<IProjectsContract>();

            await this.SignInThroughTheLoginPage();
            await Assert.ThrowsAnyAsync<Exception>(() => projects.ExecuteAsync(service => service.GetProjects()));
            // Two failing calls must yield a single Session expired message: the second 401
            // arrives while the session is already known to be expired.
            await Assert.ThrowsAnyAsync<Exception>(() => projects.ExecuteAsync(service => service.GetProjects()));

            Assert.Equal(new[] { "Session expired" }, this.messages.Shown);
        }

        /// <summary>
        /// Declared here so the test can make a call that Answer always rejects with 401.
        /// </summary>
        [Route("projects")]
        public interface IProjectsContract
        {
            Task GetProjects();
        }
    }
}
