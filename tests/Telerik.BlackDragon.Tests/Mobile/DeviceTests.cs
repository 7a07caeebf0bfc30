/*
 * Composes the device discovery, deployment, device logging and LiveSync storage parts in a MEF
 * container, with small fakes for the IDE services they import, and drives them by plugging and
 * unplugging fake phones. Compose builds the catalog from public types and from internal ones
 * loaded by name, exports the fakes, sets a Cordova project as the deployment context and resolves
 * the device service before any phone appears. Phone writes each uninstall, install and start to
 * its Log, and CloudBuild gives each platform a package whose text names it, so the logs show
 * which package reached which device. Tests that rely on controllers resolve the IController
 * exports first, so the controllers are listening before a phone is plugged. The last test runs a
 * process through /bin/sh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.UI;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.DeviceManagement;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;
using Telerik.Ice.Client.Configuration;
using Telerik.BlackDragon.Tests.Client;
using Xunit;

namespace Telerik.BlackDragon.Tests.Mobile
{
    public class DeviceTests
    {
        /// <summary>
        /// Runs posted work at once, as the UI thread's context would run it later.
        /// </summary>
        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// The base SynchronizationContext.Post queues the callback to the thread pool. Running
            /// it at once makes the work raised by Plug and Unplug finish before those calls
            /// return, so the asserts right after see its effects.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                d(state);
            }
        }

        /// <summary>
        /// A device on the cable: it records what is done to it.
        /// </summary>
        internal class Phone : DeviceBase
        {
            private readonly string identifier;
            private readonly DevicePlatform platform;
            /// <summary>
            /// A copy of the params array, so uninstalling can remove identifiers and later checks
            /// see the change.
            /// </summary>
            private readonly List<string> installed;

            /// <summary>
            /// Entries read uninstall &lt;id&gt;, install &lt;package text&gt; and start &lt;id&gt;
            /// &lt;framework&gt;, in the order the deployment made the calls.
            /// </summary>
            public readonly List<string> Log = new List<string>();

            public Phone(string identifier, DevicePlatform platform, params string[] installed)
            {
                this.identifier = identifier;
                this.platform = platform;
                this.installed = installed.ToList();
            }

            /// <summary>
            /// Set by Dispose; the discovery test checks that losing a device disposes it.
            /// </summary>
            public bool Disposed { get; private set; }

            /// <summary>
            /// When set, DeployPackageAsync throws it from the call itself instead of returning a
            /// faulted task, and logs no install.
            /// </summary>
            public Exception DeployError { get; set; }

            public override string Identifier => this.identifier;

            public override DevicePlatform Platform => this.platform;

            public override string DisplayName => this.identifier;

            public override string Vendor => "Vendor";

            public override string Model => "Model";

            public override Version Version => new Version(1, 0);

            /// <summary>
            /// A LogLines, so Logs can cast it and raise a log line as if the device had sent it.
            /// </summary>
            public override ILogReceiver LogReceiver { get; } = new LogLines();

            public override bool HasWebInspector => false;

            public override IWebInspector WebInspector => null;

            public override bool IsTablet => false;

            /// <summary>
            /// Hands out a copy, so later uninstalls do not change an array a caller already holds.
            /// </summary>
            public override Task<IEnumerable<string>> GetInstalledApplicationIdentifiersAsync() => Task.FromResult<IEnumerable<string>>(this.installed.ToArray());

            public override Task<bool> IsIonApplicationInstalledAsync(ProjectFramework targetFramework) => Task.FromResult(false);

            public override Task<IIonApplication> GetIonApplicationAsync(ProjectFramework targetFramework) => Task.FromResult<IIonApplication>(null);

            public override Task<bool> IsApplicationInstalledAsync(string applicationIdentifier) => Task.FromResult(this.installed.Contains(applicationIdentifier));

            public override Task<IMobileApplication> GetApplicationAsync(string applicationIdentifier, ProjectFramework targetFramework)
            {
                // A fresh App for every call, bound to this phone and to the framework asked for.
                return Task.FromResult<IMobileApplication>(new App(applicationIdentifier, this, targetFramework));
            }

            public override Task UninstallApplicationAsync(string applicationIdentifier)
            {
                this.Log.Add("uninstall " + applicationIdentifier);
                // Removing the identifier makes a later IsApplicationInstalledAsync answer false.
                this.installed.Remove(applicationIdentifier);
                return Task.FromResult(0);
            }

            public override Task DeployPackageAsync(FileInfo package, IProgress<Percentage> progress, CancellationToken cancellationToken)
            {
                if (this.DeployError != null)
                {
                    throw this.DeployError;
                }

                // The package file carries the text of the build's package contents, so the entry
                // reads, for example, install package for Android.
                this.Log.Add("install " + System.IO.File.ReadAllText(package.FullName));
                return Task.FromResult(0);
            }

            protected override void Dispose(bool disposing)
            {
                this.Disposed = true;
                base.Dispose(disposing);
            }

            /// <summary>
            /// A null tag makes a plain line in the device's pane, and any other tag is shown in
            /// brackets, as the pane test expects.
            /// </summary>
            public void Logs(string tag, string message) => ((LogLines)this.LogReceiver).Receive(new MobileLogEventArgs(this, message, tag));

            /// <summary>
            /// Raises the paired-device event; the pane test expects a line naming the paired
            /// watch.
            /// </summary>
            public void Pairs(Phone watch) => this.RaisePairedDeviceFound(watch);
        }

        internal class LogLines : LogReceiverBase
        {
            /// <summary>
            /// Exposes the protected raise so the test can feed in log lines.
            /// </summary>
            public void Receive(MobileLogEventArgs log) => this.RaiseLogReceived(log);
        }

        /// <summary>
        /// The IDE's output window: one pane a writer, holding its lines.
        /// </summary>
        private class OutputWindow : IOutputService
        {
            /// <summary>
            /// Each AddOutput call appends a new pane. The logging test expects one pane after a
            /// reconnect, so the device's pane must be asked for only once.
            /// </summary>
            public readonly List<Pane> Panes = new List<Pane>();

            public event EventHandler<EventArgs<IOutputWriter>> OutputAdded;

            public event EventHandler<EventArgs<IOutputWriter>> OutputRemoved;

            public IOutputWriter AddOutput(OutputInfo outputInfo)
            {
                // The name, the title and whether the pane can be closed are copied from the
                // OutputInfo the caller passes.
                var pane = new Pane { Name = outputInfo.Name, Title = outputInfo.Title, CanClose = outputInfo.CanClose };
                this.Panes.Add(pane);
                return pane;
            }

            public void AddOutput(IOutputWriter outputWriter)
            {
            }

            public void RemoveOutput(IOutputWriter outputWriter)
            {
            }
        }

        private class Pane : IOutputWriter
        {
            public readonly StringWriter Text = new StringWriter();

            public string Name { get; set; }

            public string Title { get; set; }

            public bool CanClose { get; set; }

            /// <summary>
            /// Everything written so far as one text; the logging test splits it into lines.
            /// </summary>
            public object Content => this.Text.ToString();

            public void Write(string text) => this.Text.Write(text);

            public void Clear()
            {
            }
        }

        private class App : MobileApplicationBase
        {
            public App(string identifier, Phone device, ProjectFramework framework)
                : base(identifier, device, framework)
            {
            }

            public override Task<ILiveSyncSettings> GetLiveSyncSettingsAsync()
            {
                // The default protocol version and the Debug configuration; GetStorageAsync takes
                // its configuration from these settings.
                return Task.FromResult<ILiveSyncSettings>(new LiveSyncSettings { ProtocolVersion = LiveSyncSettings.DefaultVersion, Configuration = "Debug" });
            }

            public override Task<IRemoteStorage> GetStorageAsync(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings)
            {
                // This is the storage type the LiveSync test expects to find in the remote storage
                // registry after registration.
                return Task.FromResult<IRemoteStorage>(new LiveSyncTests.DeviceStorage(liveSyncContext, liveSyncSettings.Configuration, ((Phone)this.Device).Platform));
            }

            /// <summary>
            /// The framework comes from the project's metadata, so the line reads start
            /// com.example.app Cordova.
            /// </summary>
            public override Task StartApplicationAsync()
            {
                ((Phone)this.Device).Log.Add("start " + this.Identifier + " " + this.Framework);
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Finds the phones the test plugs in.
        /// </summary>
        [Export(typeof(IDeviceDiscovery))]
        [Export(typeof(UsbDiscovery))]
        internal class UsbDiscovery : DeviceDiscoveryBase<Phone>
        {
            /// <summary>
            /// Both exports come from this one part, and with MEF's default shared creation the
            /// instance a test fetches as UsbDiscovery is the one exported as IDeviceDiscovery. The
            /// discovery test expects a second phone with an identifier already present to raise no
            /// second found event, and an unknown identifier to raise no lost event.
            /// </summary>
            public void Plug(Phone phone) => this.AddDevice(phone);

            public void Unplug(string identifier) => this.RemoveDevice(identifier);
        }

        /// <summary>
        /// The cloud build: one package a platform, whose text names the platform.
        /// </summary>
        private class CloudBuild : IBuildManager
        {
            public event EventHandler BuildStarted;

            public event EventHandler BuildCompleted;

            public event EventHandler BuildCanceled;

            public event EventHandler BuildFailed;

            public BuildSummary LastBuildSummary { get; private set; }

            public Task<BuildSummary> BuildCurrentProjectAndDownloadApplication(BuildRequestData buildRequestData, params DevicePlatform[] devicePlatforms)
            {
                // One package for each platform asked for, whose contents are the text package for
                // <platform>; ToDictionary throws if a platform is named twice.
                this.LastBuildSummary = new BuildSummary
                {
                    Status = TargetResultStatus.Success,
                    BuildResultByPlatform = devicePlatforms.ToDictionary(
                        platform => platform,
                        platform => new PackageBuildResult { LocalPackageContents = new MemoryFileContents("package for " + platform) })
                };
                return Task.FromResult(this.LastBuildSummary);
            }
        }

        private class Analytics : IAnalyticsService
        {
            public Task TrackFeatureUsageAsync(string featureName) => Task.FromResult(0);

            public Task TrackExceptionAsync(Exception exception, string contextMessage) => Task.FromResult(0);

            public void StopTracking()
            {
            }

            public void CloseSession()
            {
            }
        }

        private class OpenProject : IDeploymentContext
        {
            public OpenProject()
            {
                // The AppIdentifier is what the deployment test sees uninstalled, installed and
                // started, and Framework supplies the framework in the start line.
                var metadata = new ProjectMetadataTests.Metadata();
                metadata.SetProperty("AppIdentifier", "com.example.app");
                metadata.SetProperty("Framework", "Cordova");
                this.ProjectMetadata = metadata;
            }

            public event EventHandler ConfigurationChanged;

            public event EventHandler Disposing;

            public IWelmelinProject Project => null;

            public IProjectMetadata ProjectMetadata { get; private set; }

            public ApplicationProjectInfo ProjectInfo => null;

            public IIdentityProvider<string> ProjectIdentity => null;

            public string BuildConfiguration { get; set; }

            public string Configuration { get; set; }

            /// <summary>
            /// The project has no LiveSync token.
            /// </summary>
            public Task<string> GetLiveSyncToken() => Task.FromResult<string>(null);

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// LiveSync switched on for the project on every device and off for the companion app.
        /// </summary>
        private class LiveSyncSwitches : ILiveSyncSettingsService
        {
            public event EventHandler<EventArgs<IMobileDevice>> ProjectLiveSyncDisabled;

            public event EventHandler<EventArgs<IMobileDevice>> ProjectLiveSyncEnabled;

            public event EventHandler<EventArgs<IMobileDevice>> IonLiveSyncDisabled;

            public event EventHandler<EventArgs<IMobileDevice>> IonLiveSyncEnabled;

            public void ResetProjectLiveSyncSettings()
            {
            }

            public Task<bool> IsProjectLiveSyncEnabledAsync(IMobileDevice mobileDevice) => Task.FromResult(true);

            public Task<bool> IsIonLiveSyncEnabledAsync(IMobileDevice mobileDevice) => Task.FromResult(false);

            public Task DisableProjectLiveSyncAsync(IMobileDevice mobileDevice) => Task.FromResult(0);

            public Task DisableIonLiveSyncAsync(IMobileDevice mobileDevice) => Task.FromResult(0);

            public Task EnableProjectLiveSyncAsync(IMobileDevice mobileDevice) => Task.FromResult(0);

            public Task EnableIonLiveSyncAsync(IMobileDevice mobileDevice) => Task.FromResult(0);
        }

        private class ProjectConfigurations : IProjectConfigurationService
        {
            public event EventHandler ActiveConfigurationChanged;

            /// <summary>
            /// Debug is active, the same configuration the fake app's LiveSync settings carry.
            /// </summary>
            public string ActiveConfiguration => "Debug";

            public IEnumerable<string> Configurations => new[] { "Debug", "Release" };

            public bool HasCustomConfigurations => false;
        }

        private class Configuration : IConfigurationService
        {
            public IGeneralSection GeneralSection => null;

            public Task<IRemoteSections> GetRemoteSectionsAsync() => Task.FromResult<IRemoteSections>(null);

            public IDisposable SubscribeForSectionsLoaded(Func<Task> action) => null;
        }

        private class LiveSyncTokens : ILiveSyncService
        {
            public Task<string> GetLiveSyncToken(ApplicationProjectInfo projectInfo) => Task.FromResult<string>(null);

            /// <summary>
            /// URLs come back unchanged.
            /// </summary>
            public Task<string> GetLiveSyncUrl(string longUrl) => Task.FromResult(longUrl);
        }

        private static Type Internal(Type publicTypeBeside, string fullName)
        {
            // GetType with throwOnError set to true makes a wrong name fail at once with a
            // TypeLoadException, where false would return null. The lookup runs in the assembly of
            // the public type given.
            return publicTypeBeside.Assembly.GetType(fullName, true);
        }

        /// <summary>
        /// The parts of device discovery and deployment as the package's container joins them.
        /// </summary>
        private static CompositionContainer Compose()
        {
            // A TypeCatalog holds only the listed types, so these are the only parts built from
            // code; every other import must come from the values exported below.
            var catalog = new TypeCatalog(
                Internal(typeof(DeviceDeploymentService), "Telerik.BlackDragon.Client.Mobile.DeviceManagement.DeviceService"),
                typeof(DeviceDeploymentService),
                Internal(typeof(IBuildAndDeployService), "Telerik.BralaRio.Client.Mobile.Core.UI.BuildAndDeployService"),
                Internal(typeof(DeviceBase), "Telerik.BlackDragon.Client.Mobile.DeploymentContextProvider"),
                Internal(typeof(IProgressMonitor), "Telerik.BlackDragon.Client.Implementation.ProgressService"),
                typeof(UsbDiscovery),
                typeof(DeviceLoggingController),
                Internal(typeof(DeviceBase), "Telerik.BlackDragon.Client.Mobile.Controllers.MobileDevicesStorageController"),
                Internal(typeof(DeviceBase), "Telerik.BlackDragon.Client.Mobile.MobileDevicesStorageService"),
                Internal(typeof(DeviceBase), "Telerik.BlackDragon.Client.Mobile.LiveSyncRegistry"),
                Internal(typeof(IProgressMonitor), "Telerik.BlackDragon.Client.Services.Implementation.RemoteStorageRegistry"));
            var container = new CompositionContainer(catalog);
            // Parts that import a SynchronizationContext get InlineContext, so the work they post
            // runs on the calling thread.
            container.ComposeExportedValue<SynchronizationContext>(new InlineContext());
            container.ComposeExportedValue<ILogger>(new Logger());
            container.ComposeExportedValue<IAnalyticsService>(new Analytics());
            container.ComposeExportedValue<IBuildManager>(new CloudBuild());
            container.ComposeExportedValue<IOutputService>(new OutputWindow());
            container.ComposeExportedValue<ILiveSyncSettingsService>(new LiveSyncSwitches());
            container.ComposeExportedValue<ILiveSyncService>(new LiveSyncTokens());
            container.ComposeExportedValue<IConfigurationService>(new Configuration());
            container.ComposeExportedValue<IProjectConfigurationService>(new ProjectConfigurations());
            // A null value still counts as an export, so importers of IFileContentsProvider
            // compose and receive null.
            container.ComposeExportedValue<IFileContentsProvider>(null);
            // The deployment context is set before anything resolves the device service, so parts
            // reading it see the Cordova project.
            container.GetExportedValue<IContextProvider<IDeploymentContext>>().Context = new OpenProject();

            // The device service controller takes the device service at start, before any device is plugged in.
            container.GetExportedValue<IDeviceService>();
            return container;
        }

        [Fact]
        public void DevicesFoundAndLostByADiscoveryReachTheDeviceService()
        {
            var container = Compose();
            var deviceService = container.GetExportedValue<IDeviceService>();
            var discovery = container.GetExportedValue<UsbDiscovery>();
            var events = new List<string>();
            // The handlers are attached before any plug, so every found and lost event is
            // recorded.
            deviceService.DeviceFound += (sender, e) => events.Add("found " + e.Value.Identifier);
            deviceService.DeviceLost += (sender, e) => events.Add("lost " + e.Value.Identifier);
            var first = new Phone("A1", DevicePlatform.Android);
            var second = new Phone("B2", DevicePlatform.iOS);

            discovery.Plug(first);
            discovery.Plug(second);
            // A new phone whose identifier A1 is already present; the expected events hold no
            // second found A1.
            discovery.Plug(new Phone("A1", DevicePlatform.Android));
            discovery.Unplug("A1");
            // C3 was never plugged, and the expected events hold no lost C3.
            discovery.Unplug("C3");

            Assert.Equal(new[] { "found A1", "found B2", "lost A1" }, events);
            Assert.Equal(new IMobileDevice[] { second }, deviceService.Devices.ToArray());
            // The device service keeps the first A1 it was given and disposes it when A1 is lost,
            // while B2 stays connected and undisposed.
            Assert.True(first.Disposed);
            Assert.False(second.Disposed);
        }

        [Fact]
        public async Task BuildAndDeployInstallsEachPlatformsPackageOnItsDevicesAfterRemovingTheOldApp()
        {
            var container = Compose();
            var discovery = container.GetExportedValue<UsbDiscovery>();
            // Only the Android phone already has com.example.app, so only it expects an uninstall
            // before the install.
            var android = new Phone("A1", DevicePlatform.Android, "com.example.app");
            var iPhone = new Phone("B2", DevicePlatform.iOS);
            discovery.Plug(android);
            discovery.Plug(iPhone);
            var service = container.GetExportedValue<IBuildAndDeployService>();
            var events = new List<string>();
            service.BuildAndDeployStarted += (sender, e) => events.Add("started");
            service.BuildAndDeployCompleted += (sender, e) => events.Add("completed");
            service.BuildAndDeployFailed += (sender, e) => events.Add("failed");

            // Both devices and both platforms go in one run, and CloudBuild makes one package per
            // platform.
            await service.BuildAndRunAsync(new IMobileDevice[] { android, iPhone }, new[] { DevicePlatform.Android, DevicePlatform.iOS }, new BuildRequestData());

            Assert.Equal(new[] { "started", "completed" }, events);
            // Each device gets its own platform's package, after the old app is removed where one
            // was installed, and the app is then started.
            Assert.Equal(new[] { "uninstall com.example.app", "install package for Android", "start com.example.app Cordova" }, android.Log);
            Assert.Equal(new[] { "install package for iOS", "start com.example.app Cordova" }, iPhone.Log);
        }

        [Fact]
        public async Task AFailedInstallOnOneDeviceFailsTheRunButTheOtherDevicesStillGetTheApp()
        {
            var container = Compose();
            var discovery = container.GetExportedValue<UsbDiscovery>();
            // Deploying to A1 throws the IOException, while A2 on the same platform deploys
            // normally.
            var first = new Phone("A1", DevicePlatform.Android) { DeployError = new IOException("no space left") };
            var second = new Phone("A2", DevicePlatform.Android);
            discovery.Plug(first);
            discovery.Plug(second);
            var failures = new List<string>();
            container.GetExportedValue<IDeviceDeploymentService>().ApplicationDeploymentFailed += (sender, e) => failures.Add(e.TargetDevice.Identifier + ": " + e.DeploymentException.Message);
            var service = container.GetExportedValue<IBuildAndDeployService>();
            var events = new List<string>();
            service.BuildAndDeployCompleted += (sender, e) => events.Add("completed");
            service.BuildAndDeployFailed += (sender, e) => events.Add("failed");

            await service.BuildAndRunAsync(new IMobileDevice[] { first, second }, new[] { DevicePlatform.Android }, new BuildRequestData());

            // The run as a whole reports only failed, with no completed. The deployment failure
            // event names A1 with the exception's message, and A2 still installs and starts.
            Assert.Equal(new[] { "failed" }, events);
            Assert.Equal(new[] { "A1: no space left" }, failures);
            Assert.Equal(new[] { "install package for Android", "start com.example.app Cordova" }, second.Log);
        }

        [Fact]
        public void EachDeviceLogsToItsOwnPaneThatOutlivesTheConnection()
        {
            var container = Compose();
            // Resolving the controllers creates them, so they subscribe to the device service
            // before the phone is plugged; the result is not kept.
            container.GetExportedValues<IController>();
            var discovery = container.GetExportedValue<UsbDiscovery>();
            var output = (OutputWindow)container.GetExportedValue<IOutputService>();
            var phone = new Phone("A1", DevicePlatform.iOS);

            discovery.Plug(phone);
            // The phone sends log lines with and without a tag, then finds a paired device, then
            // is disconnected and reconnected.
            phone.Logs("console", "ready");
            phone.Logs(null, "plain");
            phone.Pairs(new Phone("W9", DevicePlatform.iOS));
            discovery.Unplug("A1");
            discovery.Plug(phone);

            // There is still one pane after the reconnect; it is named by the device identifier
            // and cannot be closed.
            var pane = Assert.Single(output.Panes);
            Assert.Equal("A1", pane.Name);
            Assert.False(pane.CanClose);
            // RemoveEmptyEntries drops blank lines, so the indexes count only lines with text.
            var lines = pane.Content.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("[console] ready", lines[0]);
            Assert.Equal("plain", lines[1]);
            Assert.Contains("W9", lines[2]);
            // The disconnect is written into the pane as the fourth line, and the pane itself
            // stays.
            Assert.Equal("===== Disconnected =====", lines[3]);
        }

        [Fact]
        public async Task ADeviceWithTheProjectsAppGetsALiveSyncStorageUntilItIsLost()
        {
            var container = Compose();
            // Kept, unlike in the pane test, because the storage controller is picked from them
            // below to wait on its work queue.
            var controllers = container.GetExportedValues<IController>();
            var storages = container.GetExportedValue<IMobileDevicesStorageService>();
            // Completed on the first synchronize request, so the test can wait for the project's
            // sync to reach the device.
            var registered = new TaskCompletionSource<IMobileApplication>();
            var events = new List<string>();
            storages.StorageRegistered += (sender, e) => events.Add("registered " + e.MobileApplication.Device.Identifier);
            storages.StorageUnregistered += (sender, e) => events.Add("unregistered " + e.MobileApplication.Device.Identifier);
            storages.SynchronizeRequested += (sender, e) => { events.Add("synchronize " + e.MobileApplication.Identifier); registered.TrySetResult(e.MobileApplication); };
            var metadata = new ProjectMetadataTests.Metadata();
            metadata.SetProperty("AppIdentifier", "com.example.app");
            metadata.SetProperty("Framework", "Cordova");
            // Registers a LiveSync context for a Cordova project with app identifier
            // com.example.app, rooted at the temp directory.
            container.GetExportedValue<ILiveSyncRegistry>().Register(new LiveSyncContext(new ApplicationProjectInfo(), metadata, FileSystemReference.CreateDirectory(Path.GetTempPath())));
            var discovery = container.GetExportedValue<UsbDiscovery>();

            // The iPhone lacks the app, and the expected events never name B2; the Android phone
            // has the app and gets a storage.
            discovery.Plug(new Phone("B2", DevicePlatform.iOS));
            discovery.Plug(new Phone("A1", DevicePlatform.Android, "com.example.app"));
            // WhenAny returns whichever task ends first, so Same holds only if synchronize was
            // requested within 10 seconds.
            Assert.Same(registered.Task, await Task.WhenAny(registered.Task, Task.Delay(10000)));
            // The device's own registration, queued behind the project's, has run too before the device is lost.
            var controller = controllers.Single(c => c.GetType().Name == "MobileDevicesStorageController");
            // Reads the controller's private workQueue field by reflection. If the field is
            // renamed, GetField returns null and GetValue throws.
            var queue = (WorkQueue)controller.GetType().GetField("workQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
            // Polls at most 100 times, every 100 ms, for about 10 seconds in all, until the queue
            // is idle.
            for (int wait = 0; queue.IsProcessing && wait < 100; wait++)
            {
                await Task.Delay(100);
            }

            // Exactly one remote storage must be registered before A1 is unplugged.
            var storage = Assert.Single(container.GetExportedValue<IRemoteStorageRegistry>().Items);
            discovery.Unplug("A1");

            // The order is registered, then the synchronize request, then unregistered when A1 is
            // lost; B2 appears nowhere.
            Assert.Equal(new[] { "registered A1", "synchronize com.example.app", "unregistered A1" }, events);
            Assert.IsType<LiveSyncTests.DeviceStorage>(storage);
            Assert.Empty(container.GetExportedValue<IRemoteStorageRegistry>().Items);
        }

        [Fact]
        public async Task AnEmulatorToolThatFailsReportsWhatItWroteToStandardError()
        {
            var failed = new TaskCompletionSource<Exception>();
            // The shell writes listing to standard output and no images found to standard error,
            // with $state expanding to found, then exits with code 3. Output lines are ignored. An
            // error completes the source with the exception, and a completion without error
            // completes it with null, which the message check then cannot read.
            ProcessHelper.StartProcess("/bin/sh", "-c \"state=found; echo listing; echo no images $state >&2; exit 3\"", new Logger())
                .Subscribe(line => { }, error => failed.TrySetResult(error), () => failed.TrySetResult(null));

            // Same holds only if the process ended within 10 seconds.
            Assert.Same(failed.Task, await Task.WhenAny(failed.Task, Task.Delay(10000)));
            // The failure's message includes the text the process wrote to standard error.
            Assert.Contains("no images found", failed.Task.Result.Message);
        }
    }
}
