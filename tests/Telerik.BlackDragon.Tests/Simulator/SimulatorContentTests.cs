using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Client.Simulator.Sensors;
using Telerik.BlackDragon.Client.Simulator.Services;
using Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Simulator
{
    /// <summary>
    /// What the simulated application meets: its pages served with the simulator's cordova.js bridge, and the bridge's
    /// calls answered by the sensors.
    /// </summary>
    [Collection("Process-wide state")]
    public class SimulatorContentTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "sim-content-" + Guid.NewGuid().ToString("N"));
        private readonly SimulatorConfiguration configuration;
        /// <summary>
        /// Captured at construction, before any test replaces the process-wide locator, so Dispose
        /// can put it back.
        /// </summary>
        private readonly IServiceLocator previousLocator = ServiceLocator.Current;

        public SimulatorContentTests()
        {
            Directory.CreateDirectory(Path.Combine(this.root, "app"));
            // The one configuration every container built by Compose receives; the app's files are
            // read from BasePath.
            this.configuration = new SimulatorConfiguration { BasePath = Path.Combine(this.root, "app"), FrameworkVersion = new Version(3, 5, 0) };
        }

        public void Dispose()
        {
            ServiceLocator.Current = this.previousLocator;
            Directory.Delete(this.root, true);
        }

        /// <summary>
        /// Adds to the given parts the values every test here needs: this configuration, the given
        /// load service, a FileSystemHelper working on the real disk, and path, communication and
        /// network services built with Answers.Nothing.
        /// </summary>
        private CompositionContainer Compose(ComposablePartCatalog catalog, ISimulatorLoadService loadService)
        {
            var container = new CompositionContainer(catalog);
            container.ComposeExportedValue(this.configuration);
            container.ComposeExportedValue(loadService);
            container.ComposeExportedValue<IFileSystemHelper>(new FileSystemHelper());
            container.ComposeExportedValue(Answers<IPathHelper>.Nothing());
            container.ComposeExportedValue(Answers<ICommunicationService>.Nothing());
            container.ComposeExportedValue(Answers<INetworkConnectionService>.Nothing());
            // Parts that import a TaskScheduler get the thread-pool scheduler.
            container.ComposeExportedValue(TaskScheduler.Default);
            return container;
        }

        [Fact]
        public async Task TheProjectsCordovaJsIsServedWithTheSimulatorBridgeAroundIt()
        {
            // The cache is initialized under the temp root with the name "vse-sim" before
            // bootstrapping.
            PackageCacheHelper.Initialize(this.root, "vse-sim", true);
            // The project's own cordova.js, whose text must reappear inside the served file.
            File.WriteAllText(Path.Combine(this.root, "app", "cordova.js"), "/* the project's cordova */");
            // The device comes from the shipped definitions through DeviceDefinitionTests.Read, so
            // its user agent is the one the served script must carry.
            var device = new DeviceDefinitionTests().Read(DeviceDefinitionTests.ReadShipped("DefaultDeviceDefinitions.json")).Single(x => x.Identifier == "IPhoneSimulator");
            // Only DeviceDefinition is answered; every other member gives null.
            var loadService = Answers<ISimulatorLoadService>.With(call => call.MethodName == "get_DeviceDefinition" ? device : null);
            var container = this.Compose(
                new TypeCatalog(typeof(SimulatorBootstrapper), typeof(RequestResourceService), typeof(LocalUrlRequestProcessor), typeof(CordovaSourceProcessor), typeof(LocalResourcesProcessor), typeof(CordovaCorePluginsService), typeof(SimulatorDataService), typeof(SimulatorLogSender)),
                loadService);
            // Every member of the browser bootstrapper answers a completed task.
            container.ComposeExportedValue(Answers<IWebBrowserBootstrapper>.With(call => Task.FromResult(0)));

            // Bootstrapping is awaited before any request is made.
            await container.GetExportedValue<SimulatorBootstrapper>().BootstrapSimulatorIfNeededAsync();
            var request = new Request("local://simulator/cordova.js");
            // ProcessRequest responds through Request.RespondWith, which stores the body and the
            // status for the asserts.
            container.GetExportedValue<IRequestResourceService>().ProcessRequest(request);

            Assert.Equal(HttpStatusCode.OK, request.StatusCode);
            Assert.Contains("/* the project's cordova */", request.Content);
            // The served file holds the project's script together with the bridge that passes
            // service, action and callback id to the execution processor, contains the device's
            // user agent in quotes, and contains no leftover <screenWidth> placeholder.
            Assert.Contains("ICE_CordovaExecutionProcessor.Execute(service, action, callbackId", request.Content);
            Assert.Contains("\"" + device.OsInfo.UserAgent + "\"", request.Content);
            Assert.DoesNotContain("<screenWidth>", request.Content);
        }

        [Fact]
        public void OnABlackBerryKendosMobileStylesAreServedWithTheLightThemeFix()
        {
            Directory.CreateDirectory(Path.Combine(this.root, "app", "styles"));
            File.WriteAllText(Path.Combine(this.root, "app", "styles", "kendo.mobile.all.min.css"), ".km-root{}");
            // A definition with only an identifier and the BlackBerry platform, read through the
            // same converter.
            var device = new DeviceDefinitionTests().Read("[{ \"Identifier\": \"Mine\", \"DevicePlatform\": \"BlackBerry\" }]").Single();
            var loadService = Answers<ISimulatorLoadService>.With(call => call.MethodName == "get_DeviceDefinition" ? device : null);
            var container = this.Compose(
                new TypeCatalog(typeof(RequestResourceService), typeof(LocalUrlRequestProcessor), typeof(KendoStyleSourceProcessor), typeof(LocalResourcesProcessor), typeof(CordovaCorePluginsService), typeof(SimulatorDataService), typeof(SimulatorLogSender)),
                loadService);
            var request = new Request("local://simulator/styles/kendo.mobile.all.min.css");
            container.GetExportedValue<IRequestResourceService>().ProcessRequest(request);

            // The file's own text comes first, and the light theme rules follow directly after it.
            Assert.StartsWith(".km-root{}html .km-wp-light .km-content,", request.Content);
        }

        [Fact]
        public void AFileApiCallIsAnsweredThroughTheExecutionProcessor()
        {
            // The folder the settings report as the persistent storage root, holding one file of
            // eleven characters.
            var storage = Path.Combine(this.root, "storage");
            Directory.CreateDirectory(storage);
            File.WriteAllText(Path.Combine(storage, "note.txt"), "hello world");
            var scripts = new BlockingCollection<string>();
            // Every script passed to ExecuteScript is added to the collection; FileSensor's
            // answers arrive this way.
            var browser = Answers<IWebBrowser>.With(call => { if (call.MethodName == "ExecuteScript") scripts.Add((string)call.GetArg(0)); return null; });
            var loadService = Answers<ISimulatorLoadService>.With(call => call.MethodName == "get_Simulator" ? browser : null);
            // The file plugin's handlers and path helpers (internal to the simulator) stand in one namespace.
            var handlers = typeof(FileSensor).Assembly.GetTypes().Where(type => type.Namespace == typeof(Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects.ICordovaFileObjectsHandler).Namespace);
            // The file handler types, the processor and FileSensor form one catalog.
            var container = this.Compose(new TypeCatalog(handlers.Concat(new[] { typeof(CordovaExecutionProcessor), typeof(FileSensor) })), loadService);
            // Settings answer the storage root and WP8 as the device platform; every other member
            // gives null.
            container.ComposeExportedValue(Answers<ISimulatorSettings>.With(call =>
                call.MethodName == "get_FileStoragePersistentRootFolder" ? storage : call.MethodName == "get_DevicePlatform" ? DevicePlatform.WP8 : null));
            // ServiceLocator.Current now resolves from this container until Dispose restores the
            // previous locator.
            ServiceLocator.Current = new CompositionServiceLocator(container);
            var processor = container.GetExportedValue<CordovaExecutionProcessor>();

            // Arguments are path, encoding and the range 0 to 5; the first five characters of
            // "hello world" are "hello".
            processor.Execute("File", "readAsText", "File1", JsonConvert.SerializeObject(new object[] { Path.Combine(storage, "note.txt"), "UTF-8", 0, 5 }));
            // The same read of a file that does not exist must end in callbackError for File2 with
            // status 9 and message 1.
            processor.Execute("File", "readAsText", "File2", JsonConvert.SerializeObject(new object[] { Path.Combine(storage, "missing.txt"), "UTF-8", 0, 5 }));

            string script;
            var answers = new List<string>();
            // Takes at most two scripts and waits up to ten seconds for each; the asserts use
            // Contains, so the two answers may arrive in either order.
            while (answers.Count < 2 && scripts.TryTake(out script, TimeSpan.FromSeconds(10)))
            {
                answers.Add(script);
            }

            Assert.Contains("cordova.callbackSuccess('File1',{\"status\":1,\"message\":\"hello\",\"keepCallback\":false});", answers);
            Assert.Contains("cordova.callbackError('File2',{\"status\":9,\"message\":1,\"keepCallback\":false});", answers);
        }

        [Fact]
        public void ABinaryStringReadGivesOneCharacterPerByte()
        {
            var storage = Path.Combine(this.root, "storage");
            Directory.CreateDirectory(storage);
            // Three bytes, the last one above 0x7F.
            File.WriteAllBytes(Path.Combine(storage, "data.bin"), new byte[] { 0x2B, 0x41, 0xE9 });
            var scripts = new BlockingCollection<string>();
            var browser = Answers<IWebBrowser>.With(call => { if (call.MethodName == "ExecuteScript") scripts.Add((string)call.GetArg(0)); return null; });
            var loadService = Answers<ISimulatorLoadService>.With(call => call.MethodName == "get_Simulator" ? browser : null);
            var handlers = typeof(FileSensor).Assembly.GetTypes().Where(type => type.Namespace == typeof(Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects.ICordovaFileObjectsHandler).Namespace);
            var container = this.Compose(new TypeCatalog(handlers.Concat(new[] { typeof(CordovaExecutionProcessor), typeof(FileSensor) })), loadService);
            container.ComposeExportedValue(Answers<ISimulatorSettings>.With(call =>
                call.MethodName == "get_FileStoragePersistentRootFolder" ? storage : call.MethodName == "get_DevicePlatform" ? DevicePlatform.WP8 : null));
            ServiceLocator.Current = new CompositionServiceLocator(container);

            // Arguments are path and the range 0 to 3, which covers all three bytes.
            container.GetExportedValue<CordovaExecutionProcessor>().Execute("File", "readAsBinaryString", "File1", JsonConvert.SerializeObject(new object[] { Path.Combine(storage, "data.bin"), 0, 3 }));

            string script;
            Assert.True(scripts.TryTake(out script, TimeSpan.FromSeconds(10)));
            Assert.Equal("cordova.callbackSuccess('File1',{\"status\":1,\"message\":\"+A\u00e9\",\"keepCallback\":false});", script);
        }

        /// <summary>
        /// A request for a fixed URL that keeps its response: the body is read into Content and the
        /// status into StatusCode; the two-argument overload means status OK, and the overload with
        /// headers discards them.
        /// </summary>
        private class Request : RequestResourceEventArgs
        {
            private readonly string url;

            public Request(string url)
            {
                this.url = url;
            }

            public override string Url => this.url;

            public string Content { get; private set; }

            public HttpStatusCode StatusCode { get; private set; }

            public override void RespondWith(Stream stream, string mimeType)
            {
                this.RespondWith(stream, mimeType, null, HttpStatusCode.OK);
            }

            public override void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode)
            {
                // The body is read as text with StreamReader's default UTF-8 decoding.
                this.Content = new StreamReader(stream).ReadToEnd();
                this.StatusCode = statusCode;
            }

            public override void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode, IDictionary<string, string> responseHeaders)
            {
                this.RespondWith(stream, mimeType, statusText, statusCode);
            }
        }
    }
}
