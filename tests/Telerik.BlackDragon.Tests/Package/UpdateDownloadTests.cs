/*
 * Checks two ways an update download can fail. The first composes the update service alone in a
 * MEF container and answers its imports so that every remote-file call fails with a
 * TimeoutException. It points the process-wide ServiceLocator at that container for the call, then
 * checks that the notification the service posts has no leftover brace. The second has a real
 * RemoteFileHelper download from a local TCP listener that never replies, and checks that a 300 ms
 * cancellation ends the download.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// A failed update download is told in a notice whose text reads whole.
    /// </summary>
    [Collection("Process-wide state")]
    public class UpdateDownloadTests
    {
        [Fact]
        public async Task AFailedDownloadIsNoticedInPlainWords()
        {
            // GetType with true throws if the type is not found, so the test fails at once rather
            // than composing an empty catalog.
            var catalog = new TypeCatalog(typeof(MenuCommandBase).Assembly.GetType("Telerik.BlackDragon.Client.Services.UpdateService", true));
            var previousLocator = ServiceLocator.Current;
            using (var container = new CompositionContainer(catalog))
            {
                Notification notice = null;
                // Every call on the general section answers with the loopback URL, whatever member
                // is asked.
                var general = Answers<IGeneralSection>.With(call => "http://127.0.0.1");
                container.ComposeExportedValue(Answers<IConfigurationService>.With(call => general));
                // Each remote-file call hands back an already faulted task, so the download fails
                // without touching the network.
                container.ComposeExportedValue(Answers<IRemoteFileHelper>.With(call => Task.FromException(new TimeoutException())));
                // Records the notification passed as the first argument; if none is posted, notice
                // stays null and the final assert throws NullReferenceException.
                container.ComposeExportedValue(Answers<INotificationService>.With(call => notice = (Notification)call.GetArg(0)));
                container.ComposeExportedValue(Answers<IProgressMonitor>.With(call => Answers<IInteractiveTaskDescriptor>.Nothing()));
                container.ComposeExportedValue(Answers<IProgressDialogService>.Nothing());
                container.ComposeExportedValue(Answers<IHttpClientFactory>.Nothing());
                container.ComposeExportedValue(Answers<ILogger>.Nothing());
                container.ComposeExportedValue(TaskScheduler.Default);
                ServiceLocator.Current = new CompositionServiceLocator(container);
                try
                {
                    await container.GetExportedValue<IUpdateService>().DownloadVsixAndPromptToInstallAsync();
                }
                finally
                {
                    // ServiceLocator.Current is global, so it is restored even when the download
                    // throws; the collection attribute keeps tests that share such state from
                    // running in parallel.
                    ServiceLocator.Current = previousLocator;
                }

                // An unexpanded format placeholder would leave a brace in the text.
                Assert.DoesNotContain("{", notice.Content);
            }
        }

        [Fact]
        public async Task ACancelledDownloadEndsThoughTheServerNeverAnswers()
        {
            // The listener takes the connection but never reads the request or answers it.
            var server = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the OS pick a free port, which is then read back from LocalEndpoint.
            server.Start();
            try
            {
                var uri = new Uri(string.Format("http://127.0.0.1:{0}/app.vsix", ((IPEndPoint)server.LocalEndpoint).Port));
                var helper = new RemoteFileHelper { HttpClientFactory = Answers<IHttpClientFactory>.With(call => new HttpClient()), FileSystemHelper = Answers<IFileSystemHelper>.Nothing() };
                using (var cancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(300)))
                {
                    var download = helper.DownloadFileAsync(uri, "app.vsix", Answers<IProgress<Percentage>>.Nothing(), cancellation.Token);
                    // Racing the download against a 10-second delay turns a hang into a failed
                    // assert instead of a stuck test.
                    Assert.Same(download, await Task.WhenAny(download, Task.Delay(TimeSpan.FromSeconds(10))));
                    // Cancellation must end the task as canceled, not as faulted.
                    Assert.True(download.IsCanceled);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
