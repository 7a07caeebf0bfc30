/*
 * Tests the download of cloud files for a linked project, and the controller that starts that
 * download for projects opened while the user is signed in. In the first test a LocalServer
 * answers each request from a dictionary keyed by the last URL segment, or with 404. Handler logs
 * what the service passes on and supplies the local contents to compare against. In the second
 * test every dependency is a fake built by Answers. The test captures the handlers the controller
 * adds to the project registry and invokes them by hand with a project. Both tests share the
 * "ServiceLocator" collection, so xUnit runs them one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.CloudProjects.Controllers;
using Telerik.BlackDragon.Client.CloudProjects.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Tests.Account;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// A linked project is brought in step with its cloud copy: each listed file is downloaded, and only what differs
    /// from the local copy, or what the server lacks, reaches the handler that resolves it.
    /// </summary>
    [Collection("ServiceLocator")]
    public class FileSynchronizationTests
    {
        /// <summary>
        /// Logs each callback in order. Its TryGetContents reports a local copy for every path.
        /// </summary>
        private class Handler : IFileSynchronizationHandler
        {
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// The whole received stream is read as text into the log line.
            /// </summary>
            public void OnFileContentsReceived(FileSystemReference fileReference, Stream contentStream) =>
                this.Calls.Add("changed " + fileReference.Path + ": " + new StreamReader(contentStream).ReadToEnd());

            public void OnRemoteFileNotFound(FileSystemReference fileReference) => this.Calls.Add("local only " + fileReference.Path);

            public bool TryGetContents(FileSystemReference reference, out IFileContents contents)
            {
                // index.html is given a local copy that differs from the cloud one. Every other
                // path gets "body {}", which matches style.css on the server.
                contents = new MemoryFileContents(reference.Path.EndsWith("index.html") ? "<p>local</p>" : "body {}");
                return true;
            }

            public Task OnSynchronizeFilesAsync()
            {
                this.Calls.Add("resolve");
                return Task.FromResult(0);
            }
        }

        [Fact]
        public async Task OnlyTheFilesThatDifferFromTheCloudCopyAreHandedOn()
        {
            // app.js is left out, so the server answers 404 for it.
            var files = new Dictionary<string, string> { { "index.html", "<p>cloud</p>" }, { "style.css", "body {}" } };
            // The service type is loaded by name with throwOnError set to true, so a missing type
            // fails the test at once.
            using (var server = new LocalServer(
                request => files.TryGetValue(request.Url.Segments.Last(), out var body) ? Tuple.Create(200, body) : Tuple.Create(404, (string)null),
                Type.GetType("Telerik.BlackDragon.Client.Services.FileSynchronizationService, Telerik.BlackDragon.Client.Services", true)))
            {
                var service = server.Container.GetExportedValue<IFileSynchronizationService>();
                var handler = new Handler();
                var synchronized = new List<string>();
                service.FilesSynchronized += (sender, e) => synchronized.AddRange(e.Value);

                var paths = new[] { Path.Combine("app", "index.html"), Path.Combine("app", "style.css"), Path.Combine("app", "app.js") };
                await LocalServer.Within(service.SynchronizeFilesAsync(new ApplicationInfo { AppId = "shop" }, paths, Telerik.BlackDragon.Client.Progress<Percentage>.None, handler));

                // index.html comes through with the cloud body, and style.css is left out because
                // it matches. app.js is local only, and resolve runs last.
                Assert.Equal(new[] { "changed " + paths[0] + ": <p>cloud</p>", "local only " + paths[2], "resolve" }, handler.Calls);
                // The event lists all three paths, whether they changed, matched or were missing
                // on the server.
                Assert.Equal(paths, synchronized);
                // The busy flag must be cleared once the run ends.
                Assert.False(service.IsSynchronizing);
            }
        }

        /// <summary>
        /// A user who is signed in when the package starts and then opens a project gets that project brought in step.
        /// </summary>
        [Fact]
        public void AProjectOpenedWhileTheUserIsSignedInIsSynchronized()
        {
            // Only IsAuthenticated answers, with true. Other members of the user return null.
            var user = Answers<IUser>.With(call => call.MethodName == "get_IsAuthenticated" ? true : null);
            // Collects every handler the controller adds through the Registered event's add
            // accessor.
            var registry = new List<EventHandler<EventArgs<WelmelinProjectNode>>>();
            var synchronized = new List<object>();
            var controller = new InitialSynchronizationController
            {
                AuthenticationService = Answers<IAuthenticationService>.With(call => call.MethodName == "get_User" ? user : null),
                ProjectRegistry = Answers<IWelmelinProjectRegistry>.With(call =>
                {
                    if (call.MethodName == "add_Registered")
                    {
                        registry.Add((EventHandler<EventArgs<WelmelinProjectNode>>)call.GetArg(0));
                    }

                    return null;
                }),
                SelectionService = Answers<ISolutionExplorerSelectionService>.With(call => new Microsoft.VisualStudioTools.Project.CommonProjectNode[0]),
                ProjectSynchronizationService = Answers<IProjectSynchronizationService>.With(call =>
                {
                    synchronized.Add(call.GetArg(0));
                    return Task.FromResult(0);
                }),
            };
            // The expectations rely on the controller subscribing to the registry here.
            controller.OnImportsSatisfied();

            // GetUninitializedObject creates the project node without running its constructor,
            // which the test doesn't need.
            var project = (WelmelinProjectNode)FormatterServices.GetUninitializedObject(typeof(CordovaProjectNode));
            // Raises the registration event by hand, once for each captured handler.
            registry.ForEach(handler => handler(null, new EventArgs<WelmelinProjectNode>(project)));

            // The project must be synchronized exactly once.
            Assert.Equal(new object[] { project }, synchronized);
        }
    }
}
