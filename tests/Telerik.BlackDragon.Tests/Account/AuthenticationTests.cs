using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Models;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Client;
using Telerik.Ice.Client.Configuration;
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
        private const string SessionCookie = "session=s3cret";

        private class Messages : IMessageDisplayService
        {
            public readonly List<string> Shown = new List<string>();

            public Task<MessageBoxResult> ShowMessage(MessageBoxData messageBoxData)
            {
                this.Shown.Add(messageBoxData.Caption);
                return Task.FromResult(MessageBoxResult.OK);
            }
        }

        private class ClientInformation : IClientInformation, IIdentityProviderImageResolver
        {
            public string UserAgentClientName => "VS";

            public string GetImageUrl(string providerName) => null;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        private readonly string configurationPath = Path.GetTempFileName();
        private readonly Messages messages = new Messages();
        private readonly CompositionContainer container;
        private readonly string address;

        public AuthenticationTests()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();

            this.address = "http://127.0.0.1:" + port;
            this.listener.Prefixes.Add(this.address + "/");
            this.listener.Start();
            Task.Run(() => this.Serve());

            File.WriteAllText(this.configurationPath,
                "<configuration><configSections><sectionGroup name=\"Ice\"><section name=\"general\" type=\"" +
                typeof(GeneralSection).AssemblyQualifiedName + "\"/></sectionGroup></configSections>" +
                "<Ice><general serverAddress=\"" + this.address + "\"/></Ice></configuration>");

            // The parts of the authentication module and the server client, composed with what the host hands in.
            var module = typeof(AuthenticationCookieHandler).Assembly;
            this.container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(IHttpServiceContext).Assembly),
                new TypeCatalog(
                    typeof(AuthenticationService),
                    typeof(AuthenticationCookieHandler),
                    typeof(LoginViewModel),
                    module.GetType("Telerik.BlackDragon.Client.Modules.AuthenticationModule.Controllers.SessionExpirationController", true))));
            var information = new ClientInformation();
            this.container.ComposeExportedValue<IHttpClientFactory>(new ServerClientTests.ClientFactory());
            this.container.ComposeExportedValue<IConfigurationService>(new ServerClientTests.FileConfigurationService(this.configurationPath));
            this.container.ComposeExportedValue<IApplicationService>(new ServerClientTests.ApplicationService());
            this.container.ComposeExportedValue<ICompositionService>(this.container);
            this.container.ComposeExportedValue<IMessageDisplayService>(this.messages);
            this.container.ComposeExportedValue<ILogger>(new EmptyLogger());
            this.container.ComposeExportedValue<IClientInformation>(information);
            this.container.ComposeExportedValue<IIdentityProviderImageResolver>(information);
            this.container.ComposeExportedValue(TaskScheduler.Default);
            ServiceLocator.Current = new CompositionServiceLocator(this.container);

            // A session left in the shared cookie cache by an earlier run must not sign this one in.
            this.Cookies.Clear(new Uri(this.address));
        }

        private CookieContainer Cookies => this.container.GetExportedValue<ICookieManager>().Cookies;

        private AuthenticationService Authentication => this.container.GetExportedValue<AuthenticationService>();

        public void Dispose()
        {
            this.Cookies.Clear(new Uri(this.address));
            this.container.GetExportedValue<ICookieManager>().Save();
            this.listener.Close();
            this.container.Dispose();
            File.Delete(this.configurationPath);
        }

        private async Task Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext call;
                try
                {
                    call = await this.listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var path = call.Request.Url.AbsolutePath;
                var signedIn = (call.Request.Headers["Cookie"] ?? string.Empty).Contains(SessionCookie);
                this.received.Enqueue(call.Request.HttpMethod + " " + path);
                string body = null;
                if (path == "/api/authentication/currentUser")
                {
                    body = signedIn
                        ? "{\"$type\":\"" + typeof(User).FullName + ", " + typeof(User).Assembly.GetName().Name + "\",\"email\":\"dev@example.com\",\"uid\":\"7\",\"eula\":false}"
                        : "{\"$type\":\"" + typeof(AnonymousUser).FullName + ", " + typeof(AnonymousUser).Assembly.GetName().Name + "\"}";
                }

                call.Response.StatusCode = path == "/api/projects" ? 401 : body == null ? 204 : 200;
                if (body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    call.Response.ContentType = "application/vnd.welmelin+json";
                    call.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }

                call.Response.Close();
            }
        }

        private static async Task Within(Task task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(20))));
            await task;
        }

        /// <summary>
        /// The login page hands its cookies to the client; the client then asks the server for the user with them.
        /// </summary>
        private async Task SignInThroughTheLoginPage()
        {
            var loggedIn = new TaskCompletionSource<bool>();
            this.Authentication.LoggedIn += (sender, e) => loggedIn.TrySetResult(true);
            this.container.GetExportedValue<LoginViewModel>();

            this.container.GetExportedValue<AuthenticationCookieHandler>().Notify(Uri.EscapeDataString("{\"session\":\"s3cret\"}"));

            await Within(loggedIn.Task);
        }

        [Fact]
        public async Task TheLoginPageCookiesSignInAndSigningOutDropsThem()
        {
            var eulaRequired = false;
            var loggedOut = new TaskCompletionSource<bool>();
            this.Authentication.EulaAgreementRequired += (sender, e) => eulaRequired = true;
            this.Authentication.LoggedOut += (sender, e) => loggedOut.TrySetResult(true);
            var login = this.container.GetExportedValue<LoginViewModel>();

            login.NavigateToLoginPage();
            await this.SignInThroughTheLoginPage();

            Assert.Equal(this.address + "/Mist/ClientLogin?client=Desktop&client_name=VS", login.NavigationUrl);
            Assert.Equal("dev@example.com", this.Authentication.User.Email);
            Assert.True(eulaRequired);

            this.Authentication.Logout();
            await Within(loggedOut.Task);

            Assert.Null(this.Authentication.User);
            Assert.Equal(0, this.Cookies.GetCookies(new Uri(this.address)).Count);
            Assert.Contains("LOGOUT /api/authentication", this.received);
        }

        [Fact]
        public async Task WithoutASessionTheClientAsksForTheLoginInsteadOfSigningIn()
        {
            var requested = false;
            var loggedIn = false;
            this.Authentication.AuthenticationRequested += (sender, e) => requested = true;
            this.Authentication.LoggedIn += (sender, e) => loggedIn = true;

            await Within(this.Authentication.Authenticate(true));

            Assert.True(requested);
            Assert.False(loggedIn);
            Assert.False(this.Authentication.User.IsAuthenticated);
        }

        [Fact]
        public async Task AnExpiredSessionIsReportedOnceUntilTheNextSignIn()
        {
            this.container.GetExportedValues<IController>().ToArray();
            var projects = this.container.GetExportedValue<IHttpServiceContext>().GetExecutor<IProjectsContract>();

            await this.SignInThroughTheLoginPage();
            await Assert.ThrowsAnyAsync<Exception>(() => projects.ExecuteAsync(service => service.GetProjects()));
            await Assert.ThrowsAnyAsync<Exception>(() => projects.ExecuteAsync(service => service.GetProjects()));

            Assert.Equal(new[] { "Session expired" }, this.messages.Shown);
        }

        [Route("projects")]
        public interface IProjectsContract
        {
            Task GetProjects();
        }
    }
}
