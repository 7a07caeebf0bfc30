/*
 * Tests debugging of cloud code. Showing a debug session twice before its posted work runs creates
 * only one view. Each DevTools page the browser starts loading gets the bundled tweaks script, run
 * once its document is parsed, while other pages get nothing. The constructor points the package
 * cache at a temporary folder for each test instance, and the collection attribute keeps these
 * tests from running in parallel with others in the same collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Modules.DataNavigator;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.DevTools;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataNavigator
{
    /// <summary>
    /// Debugging cloud code opens the DevTools front end over the session's socket, with the data navigator's tweaks
    /// for cloud code run on each DevTools page it loads.
    /// </summary>
    [Collection("Process-wide state")]
    public class CloudCodeDebugTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own cache root.
        /// </summary>
        private readonly string cacheRoot = Path.Combine(Path.GetTempPath(), "cc-" + Guid.NewGuid().ToString("N"));

        public CloudCodeDebugTests()
        {
            PackageCacheHelper.Initialize(this.cacheRoot, "vse", true);
        }

        /// <summary>The package's factory; its view is a WPF window, here a stand-in that only carries the view model.</summary>
        private class ViewFactory : CloudCodeDebugViewFactoryBase
        {
            /// <summary>
            /// Returns a fake view so that Create runs without opening a window.
            /// </summary>
            protected override IDevToolsView CreateView() => Answers<IDevToolsView>.Nothing();
        }

        /// <summary>Runs what is posted to it only when the test says so.</summary>
        private class QueuedContext : SynchronizationContext
        {
            /// <summary>
            /// Post only queues the callback, so nothing posted runs until RunPosted is called.
            /// </summary>
            private readonly Queue<Tuple<SendOrPostCallback, object>> posted = new Queue<Tuple<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) => this.posted.Enqueue(Tuple.Create(d, state));

            /// <summary>
            /// Count is checked on every pass, so callbacks posted while the queue is draining also
            /// run.
            /// </summary>
            public void RunPosted()
            {
                while (this.posted.Count > 0)
                {
                    var next = this.posted.Dequeue();
                    next.Item1(next.Item2);
                }
            }
        }

        [Fact]
        public void ShowingASessionTwiceBeforeItsWindowIsMadeMakesOneWindow()
        {
            var context = new QueuedContext();
            var created = 0;
            // Counts how many views the session asks the factory to create.
            var factory = Answers<ICloudCodeDebugViewFactory>.With(call =>
            {
                created++;
                return Task.FromResult(Answers<IDevToolsView>.Nothing());
            });
            // The queued context is passed in, so the session's posted work waits for the test.
            var session = new DebugSessionUIWrapper(factory, "ws=localhost:8080/debug", context);

            session.Show();
            session.Show();
            // Both Show calls happen before any posted work runs, so the second call must see the
            // pending creation and not start another.
            context.RunPosted();

            Assert.Equal(1, created);
        }

        [Fact]
        public async Task EachDevToolsPageLoadedRunsTheShippedTweaksOnceItsDocumentIsParsed()
        {
            EventHandler<LoadEventArgs> loadStarted = null;
            var scripts = new List<string>();
            // Subscriptions reach the fake as calls to "add_LoadStarted", so the handlers are kept
            // here for the test to raise. Scripts run on the browser are recorded in order.
            var browser = Answers<IWebBrowser>.With(call =>
            {
                if (call.MethodName == "add_LoadStarted")
                {
                    loadStarted += (EventHandler<LoadEventArgs>)call.GetArg(0);
                }
                else if (call.MethodName == "ExecuteScript")
                {
                    scripts.Add((string)call.GetArg(0));
                }

                return null;
            });
            // The catalog holds only the view-model factory. Its imports are supplied through
            // ComposeExportedValue, including the container itself as the ICompositionService.
            var container = new CompositionContainer(new TypeCatalog(typeof(CloudCodeDebugViewModelFactory)));
            container.ComposeExportedValue<ICompositionService>(container);
            container.ComposeExportedValue<IFileSystemHelper>(new FileSystemHelper());
            container.ComposeExportedValue(Answers<IWebBrowserFactory>.With(call => browser));
            container.ComposeExportedValue(Answers<IWebBrowserBootstrapper>.With(call => Task.CompletedTask));
            var factory = new ViewFactory();
            container.SatisfyImportsOnce(factory);
            try
            {
                // Create must subscribe to LoadStarted. If it does not, loadStarted stays null and
                // the next line throws.
                await factory.Create("ws=localhost:8080/debug");
                loadStarted(browser, new LoadEventArgs(true, "chrome-devtools://devtools/inspector.html?ws=localhost:8080/debug"));
                // One DevTools page is loaded, for the session's socket, and one ordinary page, so
                // the single recorded script shows that only the DevTools page is tweaked.
                loadStarted(browser, new LoadEventArgs(true, "http://localhost/app"));

                // The expected tweak text is read from the deployed resources file, so the test
                // follows whatever that file contains.
                var tweaks = File.ReadAllText(Path.Combine(WebBrowserResourcesHelper.DeploymentDirectory, "DevToolsResources", "cloud-code-tweaks.js"));
                var script = Assert.Single(scripts);
                Assert.StartsWith("document.addEventListener('DOMContentLoaded', function() { ", script);
                Assert.Contains(tweaks, script);
            }
            finally
            {
                Directory.Delete(this.cacheRoot, recursive: true);
            }
        }
    }
}
