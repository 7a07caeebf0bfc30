/*
 * The tests compose the real debug-on-device service, bootstrapper, view model factory and
 * transpiler in a MEF container, together with a View part and answering objects for the other
 * services. The browser factory hands out Page's browser, the logger writes into logged, and each
 * View that is shown adds itself to views. Tests raise browser events on Page, run scripts in its
 * JavaScript context, and exchange messages with a Connection that keeps what the page sends and
 * pushes what the device says. The constructor first sets the package cache to a new temp folder
 * and then back to the bootstrapper's folders. Dispose deletes the unpacked resources and the temp
 * folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.DebugOnDevice;
using Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.DevTools;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Javascript;
using Xunit;

namespace Telerik.BlackDragon.Tests.Debugger
{
    /// <summary>
    /// Debugging an app on a device from the device list: DebugOnDeviceService unpacks the DevTools resources, opens
    /// a view over the debug view model, and the view's page talks to the device through DebugOnDeviceBridge with the
    /// scripts the view model runs in it. The window (012's DevToolsWindow) and its Chromium browser (034) are WPF,
    /// which Mono does not run: a view part and a browser whose page scripts run in a JavaScript context stand in.
    /// </summary>
    [Collection("Process-wide state")]
    public class DebugOnDeviceTests : IDisposable
    {
        /// <summary>
        /// A GUID gives each test instance its own folder; Dispose deletes it.
        /// </summary>
        private readonly string cacheRoot = Path.Combine(Path.GetTempPath(), "dod-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every ILogger call lands here as "MethodName: first argument"; tests require it to stay
        /// empty.
        /// </summary>
        private readonly ConcurrentQueue<string> logged = new ConcurrentQueue<string>();
        /// <summary>
        /// Exported into the container so that each View imports this same list and adds itself
        /// when shown; tests count shown views here.
        /// </summary>
        private readonly List<View> views = new List<View>();
        /// <summary>
        /// One Page per test, so every browser the factory opens shares a single script context and
        /// a single set of event handlers.
        /// </summary>
        private readonly Page page = new Page();

        public DebugOnDeviceTests()
        {
            // The bootstrapper keeps the folders of the first package cache it saw, as a process has one cache:
            // the cache is set back to that one.
            PackageCacheHelper.Initialize(this.cacheRoot, "vse", true);
            UseTheBootstrappersCache();
        }

        /// <summary>
        /// Apart from the constructor: Mono runs the bootstrapper's static initializer when it compiles a method that
        /// reads its fields, which must come after the cache is initialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UseTheBootstrappersCache()
        {
            // The resources folder lies three levels below the cache folder; for a path R/N/a/b/c,
            // cacheFolder is R/N and the cache is initialized again with R and N.
            var cacheFolder = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(DebugOnDevicesBootstrapper.DebuggingResourcesFolderPath)));
            PackageCacheHelper.Initialize(Path.GetDirectoryName(cacheFolder), Path.GetFileName(cacheFolder), false);
        }

        public void Dispose()
        {
            // The page goes first, freeing its JavaScript context.
            this.page.Dispose();
            // The unpacked resources live in the bootstrapper's cache and not under cacheRoot, so
            // they are deleted separately; the check covers tests that unpacked nothing.
            if (Directory.Exists(DebugOnDevicesBootstrapper.DebuggingResourcesFolderPath))
            {
                Directory.Delete(DebugOnDevicesBootstrapper.DebuggingResourcesFolderPath, recursive: true);
            }

            if (Directory.Exists(this.cacheRoot))
            {
                Directory.Delete(this.cacheRoot, recursive: true);
            }
        }

        [Fact]
        public async Task TheBootstrapUnpacksThePageScriptsAndTheFourFrontEndPackages()
        {
            await this.Compose().GetExportedValue<DebugOnDevicesBootstrapper>().BootstrapAsync();

            var resources = DebugOnDevicesBootstrapper.DebuggingResourcesFolderPath;
            // Page scripts are expected directly in the resources folder; the file name is the
            // assertion message, so a failure names the missing script.
            foreach (var script in new[] { "devtools-legacy-support.js", "ios-debug-on-device-tweaks.js", "android-debug-on-device-tweaks.js", "disable-screencast.js", "babel-standalone.js" })
            {
                Assert.True(File.Exists(Path.Combine(resources, script)), script);
            }

            // The four packages checked are the WebKit inspector, the NativeScript iOS front end,
            // the NativeScript Android node-inspector and the iOS additional files.
            Assert.True(File.Exists(Path.Combine(DebugOnDevicesBootstrapper.WebkitInspectorFolderPath, "main.html")));
            Assert.True(File.Exists(Path.Combine(DebugOnDevicesBootstrapper.WebkitInspectorFolderPath, "Protocol", "Legacy", "9.3", "InspectorBackendCommands.js")));
            Assert.True(File.Exists(Path.Combine(DebugOnDevicesBootstrapper.NativeScriptiOSFolderPath, "main.html")));
            // Beyond existence, the 9.0 protocol file must register version '9.0'.
            Assert.Contains("'9.0'", File.ReadAllText(Path.Combine(DebugOnDevicesBootstrapper.NativeScriptiOSFolderPath, "Protocol", "Legacy", "9.0", "InspectorBackendCommands.js")));
            Assert.True(File.Exists(Path.Combine(DebugOnDevicesBootstrapper.NativeScriptAndroidFolderPath, "node-inspector", "bin", "inspector.js")));
            Assert.True(File.Exists(Path.Combine(DebugOnDevicesBootstrapper.NativeScriptAndroidFolderPath, "node-inspector", "front-end", "inspector.html")));
            Assert.True(File.Exists(Path.Combine(DebugOnDevicesBootstrapper.iOSAdditionalFilesFolderPath, "dom4.js")));
        }

        [Fact]
        public async Task AnAndroidAppsPageTalksToTheDeviceOverTheBridgeWithoutTheScreencast()
        {
            var connection = new Connection();
            var app = new Debuggable(connection, DevicePlatform.Android, ProjectFramework.Cordova)
            {
                DebuggerType = DebuggerType.WebInspector,
                LocationPrefix = "chrome-devtools://devtools/inspector.html?",
                FrontendStartupAddress = "chrome-devtools://devtools/inspector.html?page=2_1&ws=localhost:9222",
                ResourcesRelativePath = string.Empty,
                AdditionalFilesRelativePath = string.Empty,
            };

            // Exactly one view must open, and its view model must hold this app; the page is
            // opened at the app's startup address.
            await this.Compose().GetExportedValue<IDebugOnDeviceService>().ShowAsync("emulator-5554", new Version(5, 1), app);

            var view = Assert.Single(this.views);
            Assert.Same(app, ((IDebugOnDeviceViewModel)view.ViewModel).RemoteDebuggable);
            Assert.Equal(app.FrontendStartupAddress, this.page.Address);

            // The front end opens its socket; the bridge's connection opens it.
            this.page.Raise("Initialized", EventArgs.Empty);
            // Sets up the page's side: its socket, plus a received array that collects what the
            // socket delivers.
            this.page.Run("var received = []; var socket = new WebSocket('ws://localhost:9222'); socket.onmessage = function (e) { received.push(e.data); };");
            // readyState 1 is OPEN under the WebSocket standard and comes back as a double. The
            // poll waits up to 10 s for both that and the bridge's subscription.
            Assert.True(SpinWait.SpinUntil(() => 1d.Equals(this.page.Run("socket.readyState")) && connection.Relayed, 10000));

            connection.Push("{\"method\":\"Runtime.executionContextCreated\",\"params\":{\"context\":{\"id\":1}}}");
            // Read with no wait, so delivery must be finished by the time Push returns.
            Assert.Equal("{\"method\":\"Runtime.executionContextCreated\",\"params\":{\"context\":{\"id\":1}}}", this.page.Run("received[0]"));
            this.page.Run("socket.send('{\"id\":1,\"method\":\"Runtime.enable\"}')");
            // Next waits up to 10 s for what the page has sent.
            Assert.Equal("{\"id\":1,\"method\":\"Runtime.enable\"}", connection.Next());

            // Android 5 and on: the screencast command is answered in the page and never reaches the device.
            this.page.Raise("LoadCompleted", new LoadEventArgs(true, app.FrontendStartupAddress));
            this.page.Run("socket.send('{\"id\":2,\"method\":\"Page.startScreencast\"}'); socket.send('{\"id\":3,\"method\":\"Page.enable\"}')");
            // Sent keeps its order, so getting id 3 first shows that id 2 was never forwarded.
            Assert.Equal("{\"id\":3,\"method\":\"Page.enable\"}", connection.Next());
            // The empty result for id 2 reaches the page's socket as its second message.
            Assert.Equal("{\"id\":2,\"result\":{}}", this.page.Run("received[1]"));

            // The device ends the session: the view closes.
            connection.Close();
            // Closed fires synchronously inside Close, so the view must already be closed at this
            // point.
            Assert.True(view.IsClosed);
            // Any script error or logged message fails the test.
            Assert.Empty(this.page.Errors);
            Assert.Empty(this.logged);
        }

        [Fact]
        public async Task ATranspiledAsyncFunctionAndGeneratorRunInTheAndroidPageAfterTheLegacySupport()
        {
            var app = new Debuggable(new Connection(), DevicePlatform.Android, ProjectFramework.Cordova) { DebuggerType = DebuggerType.WebInspector, FrontendStartupAddress = "chrome-devtools://devtools/inspector.html?ws=localhost:9222" };
            var container = this.Compose();
            await container.GetExportedValue<IDebugOnDeviceService>().ShowAsync("emulator-5554", new Version(5, 1), app);
            this.page.Raise("Initialized", EventArgs.Empty);

            // The source uses a generator, for-of, let, const, async/await and an arrow function,
            // all of which the transpiler has to lower.
            var es5 = container.GetExportedValue<ITranspilerService>().TranspileJs("function* count(n) { for (let i = 1; i <= n; i++) yield i; } async function total(n) { let sum = 0; for (const i of count(n)) sum += await Promise.resolve(i); return sum; } var result; total(4).then(sum => { result = sum; });");

            // The output relies on regeneratorRuntime, so the page must already provide it after
            // Initialized.
            Assert.Contains("regeneratorRuntime", es5);
            this.page.Run(es5);
            // count(4) yields 1 to 4, so the total is 10. The result is set in a then callback, so
            // the promise chain must settle within that Run.
            Assert.Equal(10d, this.page.Run("result"));
            Assert.Empty(this.page.Errors);
        }

        [Fact]
        public async Task AnIosAppsPageIsServedFromTheUnpackedFrontEndAndReachesTheDeviceThroughItsHost()
        {
            var connection = new Connection();
            var app = new Debuggable(connection, DevicePlatform.iOS, ProjectFramework.Cordova)
            {
                DebuggerType = DebuggerType.WebInspector,
                LocationPrefix = "http://webkit-inspector/",
                FrontendStartupAddress = "http://webkit-inspector/main.html?ws=localhost:8080",
                ResourcesRelativePath = "webkit-inspector",
                AdditionalFilesRelativePath = "ios-additional-files",
            };

            // An iOS 8.4.1 device; the protocol checks below depend on this version.
            await this.Compose().GetExportedValue<IDebugOnDeviceService>().ShowAsync("device-udid", new Version(8, 4, 1), app);
            Assert.Single(this.views);
            this.page.Raise("Initialized", EventArgs.Empty);

            // The front end, the protocol of the device's iOS version and dom4 come from the unpacked packages.
            Assert.Contains("InspectorFrontendHostStub.js", this.page.Request(app.FrontendStartupAddress));
            var protocol = (string)this.page.Run("InspectorFrontendHost.inspectorBackendCommandsURLs()[0]");
            // For 8.4.1 the expected protocol is the 8.0 legacy one.
            Assert.Equal("Protocol/Legacy/8.0/InspectorBackendCommands.js", protocol);
            // That protocol file is served through the same resource request, and it must register
            // '8.0'.
            Assert.Contains("registerProtocol('8.0'", this.page.Request(app.LocationPrefix + protocol));
            // The expected text marks the unpacked dom4.js.
            Assert.Contains("WebReflection", this.page.Request(app.LocationPrefix + "ios-additional-files/dom4.js"));

            // The front end's host is the bridge: a command sent before the connection opens goes once it opens,
            // and the device's answer reaches the front end's InspectorBackend.
            this.page.Run("var received = []; var InspectorBackend = { dispatch: function (message) { received.push(message); } };");
            // The message is sent in the same script that starts the socket; Next shows it still
            // reaches the device.
            this.page.Run("InspectorFrontendHost.initializeWebSocket('ws://localhost:8080'); InspectorFrontendHost.sendMessageToBackend('{\"id\":1,\"method\":\"Runtime.enable\"}');");
            Assert.Equal("{\"id\":1,\"method\":\"Runtime.enable\"}", connection.Next());

            connection.Push("{\"id\":1,\"result\":{}}");
            // The answer reaches InspectorBackend.dispatch as an object whose id reads back as 1d.
            Assert.Equal(1d, this.page.Run("received[0].id"));
            Assert.Empty(this.logged);
        }

        [Fact]
        public async Task AScriptAskedForTranspiledAndAsItIsIsCachedAndServedEachWay()
        {
            // A new GUID in the version segment makes this run's URL unique.
            var versionUrl = "http://devtools.host/Client/Telerik.BlackDragon.Client.ide_1_Release_" + Guid.NewGuid().ToString("N") + "/";
            // The two sources answer with different texts, so the text shows which path served a
            // script.
            var cache = new ResourcesCache(versionUrl + "inspector.html")
            {
                FileSystemHelper = new FileSystemHelper(),
                TranspilerService = Answers<ITranspilerService>.With(call => "transpiled"),
                HttpClientFactory = Answers<IHttpClientFactory>.With(call => new HttpClient(new Server("downloaded"))),
            };
            // Called by hand because no container composes this cache.
            cache.OnImportsSatisfied();
            try
            {
                // A transpiled request gives the transpiler's text, and a plain request for the
                // same URL gives the download. Each form is therefore cached on its own.
                Assert.Equal("transpiled", await Read(cache.GetResourceTask(versionUrl + "script.js", true)));
                Assert.Equal("downloaded", await Read(cache.GetResourceTask(versionUrl + "script.js", false)));
                // The second transpiled request must be served from the cache, with the same text.
                var cached = cache.GetResourceTask(versionUrl + "script.js", true);
                Assert.True(cached.IsCached);
                Assert.Equal("transpiled", await Read(cached));
            }
            finally
            {
                cache.Dispose();
                // The cache wrote under the package cache's DevTools folder, which is not under
                // cacheRoot.
                Directory.Delete(PackageCacheHelper.GetCachePath("DevTools"), recursive: true);
            }
        }

        /// <summary>
        /// Awaits the resource's stream and reads all of it; disposing the reader closes that
        /// stream.
        /// </summary>
        private static async Task<string> Read(IResourceTask resource)
        {
            using (var reader = new StreamReader(await resource.Task))
            {
                return reader.ReadToEnd();
            }
        }

        private CompositionContainer Compose()
        {
            // A new container on every call. The catalog holds the real parts and the View part;
            // the values exported below supply everything else.
            var container = new CompositionContainer(new TypeCatalog(typeof(DebugOnDeviceService), typeof(DebugOnDevicesBootstrapper), typeof(DebugOnDeviceViewModelFactory), typeof(TranspilerService), typeof(View)));
            // Parts that import ICompositionService get this container.
            container.ComposeExportedValue<ICompositionService>(container);
            container.ComposeExportedValue<IFileSystemHelper>(new FileSystemHelper());
            // Every call to the web browser bootstrapper completes at once.
            container.ComposeExportedValue(Answers<IWebBrowserBootstrapper>.With(call => Task.FromResult(0)));
            // Posts from composed parts run at once on the posting thread, with no dispatcher
            // involved.
            container.ComposeExportedValue<SynchronizationContext>(new InlineContext());
            container.ComposeExportedValue(Answers<IResourcesCacheFactory>.Nothing());
            container.ComposeExportedValue(Answers<IMessageDisplayService>.Nothing());
            // Each call on the answering object reaches the delegate as a Call; the logger records
            // it and returns null.
            container.ComposeExportedValue(Answers<ILogger>.With(call => { this.logged.Enqueue(call.MethodName + ": " + call.GetArg(0)); return null; }));
            // The first argument is the address; every browser the factory creates opens the one
            // Page at that address.
            container.ComposeExportedValue(Answers<IWebBrowserFactory>.With(call => this.page.Open((string)call.GetArg(0))));
            container.ComposeExportedValue(this.views);
            return container;
        }

        /// <summary>
        /// The debug view: shown and closed as the window would be.
        /// </summary>
        [Export(typeof(IDevToolsView))]
        [PartCreationPolicy(CreationPolicy.NonShared)]
        public class View : IDevToolsView
        {
            /// <summary>
            /// Raised by Close, the way a closing window raises it.
            /// </summary>
            public event EventHandler Closed;

            /// <summary>
            /// Filled with the list exported in Compose.
            /// </summary>
            [Import]
            public List<View> Opened { get; set; }

            public object ViewModel { get; set; }

            public bool IsClosed { get; private set; }

            public bool Focus() => true;

            /// <summary>
            /// Showing only adds the view to that shared list; this is how tests see it.
            /// </summary>
            public void Show() => this.Opened.Add(this);

            public void Close()
            {
                // The flag is set before Closed is raised, so handlers already see the view as
                // closed.
                this.IsClosed = true;
                this.Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The view's browser as far as its page goes without Chromium: the page's scripts run in one JavaScript
        /// context, the objects bound to the page are its globals, a script error goes to the page's console
        /// (Errors) as a browser's does, and the test raises the browser's events.
        /// </summary>
        private class Page : IDisposable
        {
            /// <summary>
            /// All scripts share one context. Run and RegisterJsObject lock it, because the test
            /// and the page's callers may reach it at the same time.
            /// </summary>
            private readonly JavascriptContext context = new JavascriptContext();
            /// <summary>
            /// Maps each event name to the combined delegate built from the add_ and remove_ calls
            /// on the browser.
            /// </summary>
            private readonly ConcurrentDictionary<string, Delegate> handlers = new ConcurrentDictionary<string, Delegate>();
            /// <summary>
            /// The browser opened last; Raise passes it as the sender.
            /// </summary>
            private IWebBrowser browser;

            public string Address { get; private set; }

            public ConcurrentQueue<string> Errors { get; } = new ConcurrentQueue<string>();

            public IWebBrowser Open(string address)
            {
                this.Address = address;
                return this.browser = Answers<IWebBrowser>.With(this.Answer);
            }

            /// <summary>
            /// Returns the script's value, with numbers as double. A script error propagates to the
            /// test here; it is recorded only on the ExecuteScript path.
            /// </summary>
            public object Run(string script)
            {
                lock (this.context)
                {
                    return this.context.Run(script);
                }
            }

            public void Raise(string eventName, EventArgs args)
            {
                // An event with no subscriber does nothing; after the last handler is removed its
                // entry holds null, which ?. also skips.
                this.handlers.TryGetValue(eventName, out var handler);
                handler?.DynamicInvoke(this.browser, args);
            }

            /// <summary>
            /// What the page gets for a request of the address: the text of the answer, or null when none answers.
            /// </summary>
            public string Request(string url)
            {
                // The page's RequestResource handler answers by calling RespondWith on this
                // request; with no answer, Text stays null.
                var request = new Request(url);
                this.Raise("RequestResource", request);
                return request.Text;
            }

            public void Dispose()
            {
                this.context.Dispose();
            }

            /// <summary>
            /// Every member of the browser returns null; only the event accessors, RegisterJsObject
            /// and ExecuteScript have an effect.
            /// </summary>
            private object Answer(Call call)
            {
                var name = call.MethodName;
                if (name.StartsWith("add_") || name.StartsWith("remove_"))
                {
                    // "add_LoadCompleted" gives "LoadCompleted", the part after the first
                    // underscore.
                    var eventName = name.Substring(name.IndexOf('_') + 1);
                    // The first subscription stores its delegate; on later calls, add_ combines
                    // with the existing delegate and remove_ takes its delegate out.
                    this.handlers.AddOrUpdate(eventName, (Delegate)call.GetArg(0), (key, existing) => name.StartsWith("add_") ? Delegate.Combine(existing, (Delegate)call.GetArg(0)) : Delegate.Remove(existing, (Delegate)call.GetArg(0)));
                }
                else if (name == "RegisterJsObject")
                {
                    lock (this.context)
                    {
                        // A bound object becomes a global of the page's context, under the name it
                        // was bound with.
                        this.context.SetParameter((string)call.GetArg(0), call.GetArg(1));
                    }
                }
                else if (name == "ExecuteScript")
                {
                    try
                    {
                        // ExecuteScript errors are recorded in Errors instead of being thrown, so
                        // tests check Errors.
                        this.Run((string)call.GetArg(0));
                    }
                    catch (JavascriptException exception)
                    {
                        this.Errors.Enqueue(exception.Message);
                    }
                }

                return null;
            }
        }

        private class Request : RequestResourceEventArgs
        {
            public Request(string url)
            {
                this.Url = url;
            }

            public override string Url { get; }

            /// <summary>
            /// Null until a handler responds.
            /// </summary>
            public string Text { get; private set; }

            public override void RespondWith(Stream stream, string mimeType)
            {
                // Both shorter overloads pass on to the full one.
                this.RespondWith(stream, mimeType, "OK", HttpStatusCode.OK, null);
            }

            public override void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode)
            {
                this.RespondWith(stream, mimeType, statusText, statusCode, null);
            }

            public override void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode, IDictionary<string, string> responseHeaders)
            {
                // Reads the whole stream as text and disposes it; status and headers are not kept.
                using (var reader = new StreamReader(stream))
                {
                    this.Text = reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// The device's end of the debug connection: keeps what the page sends, and pushes messages and the end of
        /// the session.
        /// </summary>
        private class Connection : IConnection
        {
            public event EventHandler Closed;

            public event EventHandler<EventArgs<Exception>> Faulted;

            public event EventHandler<EventArgs<string>> MessageReceived;

            /// <summary>
            /// Keeps what the page sends, in send order.
            /// </summary>
            private BlockingCollection<string> Sent { get; } = new BlockingCollection<string>();

            public string Next()
            {
                // Waits up to 10 s and otherwise fails the test with that message.
                Assert.True(this.Sent.TryTake(out var message, 10000), "Nothing was sent to the device.");
                return message;
            }

            /// <summary>The bridge relays the device's messages (it subscribes just after the page sees the socket open).</summary>
            public bool Relayed => this.MessageReceived != null;

            /// <summary>
            /// Raised on the caller's thread; with no subscriber, the message is dropped.
            /// </summary>
            public void Push(string message) => this.MessageReceived?.Invoke(this, new EventArgs<string>(message));

            public void Close() => this.Closed?.Invoke(this, EventArgs.Empty);

            public Task SendAsync(string message)
            {
                // Records the message and completes at once.
                this.Sent.Add(message);
                return Task.FromResult(0);
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The dev tools' server: answers every request with the same text.
        /// </summary>
        private class Server : HttpMessageHandler
        {
            private readonly string text;

            public Server(string text)
            {
                this.text = text;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Answers every request with 200 and the same text, whatever the URL.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(this.text) });
            }
        }

        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Runs posted work at once on the caller's thread, so continuations finish before the
            /// posting call returns.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }
    }
}
