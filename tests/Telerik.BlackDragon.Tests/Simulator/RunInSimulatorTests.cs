/*
 * Builds a project whose metadata, folder and platforms come from a lambda that answers by member
 * name, and composes the simulator configuration and notification services over it in a MEF
 * container. The first test turns the produced configuration into a command line with
 * SimulatorService's non-public static GetArguments. It then splits and parses that line and
 * rebuilds the configuration, so every value must survive the round trip. The second test raises a
 * metadata change through the handler the project captured, and the notification service must send
 * the new configuration on the channel named by the running simulator's process id. Each instance
 * works in its own temp folder, which Dispose deletes.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Analytics;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Mobile.Simulator.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Tests.Client;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Simulator
{
    /// <summary>
    /// Run in simulator, the package's side: the project becomes the simulator's configuration, handed over as the
    /// simulator program's command line, and its later changes go to the running simulator on its channels.
    /// </summary>
    [Collection("Process-wide state")]
    public class RunInSimulatorTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder under the temp path.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "sim-run-" + Guid.NewGuid().ToString("N"));
        private readonly ProjectMetadataTests.Metadata metadata = new ProjectMetadataTests.Metadata("Debug", "Release");
        private readonly CompositionContainer container;
        /// <summary>
        /// Filled when something subscribes to the project's MetadataPropertyChanged, so the second
        /// test can raise that event itself.
        /// </summary>
        private EventHandler<MetadataPropertyChangedEventArgs> metadataChanged;
        private readonly IWelmelinProject project;

        public RunInSimulatorTests()
        {
            Directory.CreateDirectory(Path.Combine(this.root, "app"));
            File.WriteAllText(Path.Combine(this.root, "app", ".abproject"), "{}");
            this.metadata.SetProperty("Framework", "Cordova");
            this.metadata.SetProperty("FrameworkVersion", "3.5.0");
            // AppIdentifier and CorePlugins are set only for Debug, the configuration the project
            // configuration service reports as active, so seeing them on the received side shows
            // the active configuration was used.
            this.metadata.SetProperty("AppIdentifier", "com.example.shop", "Debug");
            this.metadata.SetProperty("BundleVersion", "2.1");
            // Two plugin names joined by a semicolon; the received configuration lists them as two
            // entries.
            this.metadata.SetProperty("CorePlugins", "org.apache.cordova.camera;org.apache.cordova.file", "Debug");
            this.metadata.SetProperty("DeviceOrientations", "Portrait");
            this.metadata.SetProperty("iOSStatusBarStyle", "BlackOpaque");
            var folder = FileSystemReference.CreateDirectory(Path.Combine(this.root, "app"));
            this.project = Answers<IWelmelinProject>.With(call =>
            {
                switch (call.MethodName)
                {
                    case "get_Metadata": return this.metadata;
                    case "get_FileSystemReference": return folder;
                    case "GetSupportedPlatforms": return new[] { DevicePlatform.iOS, DevicePlatform.Android };
                    // The add accessor's handler is kept, not called; the accessor returns
                    // nothing, so the answer is null.
                    case "add_MetadataPropertyChanged": this.metadataChanged = (EventHandler<MetadataPropertyChangedEventArgs>)call.GetArg(0); return null;
                    default: return null;
                }
            });

            // The provider is found by its full name in the simulator services assembly and placed
            // in the catalog beside the other three parts.
            var provider = typeof(SimulatorService).Assembly.GetType("Telerik.BlackDragon.Client.Simulator.Services.SimulatorConfigurationProvider");
            this.container = new CompositionContainer(new TypeCatalog(typeof(SimulatorConfigurationService), provider, typeof(SimulatorChangeNotification), typeof(SimulatorNotificationService)));
            // Only ActiveConfiguration is answered, with "Debug"; every other member answers null.
            this.container.ComposeExportedValue(Answers<IProjectConfigurationService>.With(call => call.MethodName == "get_ActiveConfiguration" ? "Debug" : null));
            // The plugin cache path lies under the temp root and comes back as CorePluginsPath;
            // every other call gets a completed task.
            this.container.ComposeExportedValue(Answers<IPluginsLoadService>.With(call => call.MethodName == "get_CachePath" ? Path.Combine(this.root, "plugins") : Task.FromResult(0)));
            // Members whose names contain AccountCode answer "a1b2"; all others answer a task of
            // true, which is what both tracking flags asserted below receive.
            this.container.ComposeExportedValue(Answers<IAnalyticsConfigurationProvider>.With(call => call.MethodName.Contains("AccountCode") ? Task.FromResult("a1b2") : Task.FromResult(true)));
        }

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        [Fact]
        public async Task TheSimulatorProgramGetsTheProjectsWholeConfigurationOnItsCommandLine()
        {
            // The package cache is initialized under the temp root with the name "vse", which the
            // parsed arguments carry back as CacheFolder.
            PackageCacheHelper.Initialize(this.root, "vse", true);
            var configuration = await this.container.GetExportedValue<ISimulatorConfigurationService>().GetConfigurationAsync(this.project);

            var getArguments = typeof(SimulatorService).GetMethod("GetArguments", BindingFlags.NonPublic | BindingFlags.Static);
            var commandLine = (string)getArguments.Invoke(null, new object[] { configuration });
            // A double-quoted run is one argument with its quotes trimmed, otherwise whitespace
            // separates; for example --basePath "C:\a b" --x 1 gives four arguments: --basePath,
            // C:\a b, --x and 1.
            var args = Regex.Matches(commandLine, "\"[^\"]*\"|\\S+").Cast<Match>().Select(match => match.Value.Trim('"'));
            var arguments = new CommandLineArguments();
            string errorMessage;
            // The program file name goes first, ahead of the split arguments; a parse failure
            // fails the test with the parser's own message.
            Assert.True(CommandLineArgumentsHelper.TryParseArguments(new[] { "Welmelin.Simulator.exe" }.Concat(args).ToArray(), arguments, out errorMessage), errorMessage);
            var received = SimulatorConfigurationFactory.CreateConfiguration(arguments);

            Assert.Equal(Path.Combine(this.root, "app"), received.BasePath);
            Assert.Equal("index.html", received.IndexFileName);
            Assert.Equal("Debug", received.Configuration);
            Assert.Equal("Cordova", received.Framework);
            Assert.Equal(new Version(3, 5, 0), received.FrameworkVersion);
            Assert.Equal("com.example.shop", received.ApplicationIdentifier);
            Assert.Equal("2.1", received.ApplicationVersion);
            Assert.Equal(Path.Combine(this.root, "plugins"), received.CorePluginsPath);
            Assert.Equal(new[] { "org.apache.cordova.camera", "org.apache.cordova.file" }, received.Plugins);
            Assert.Equal(new[] { DevicePlatform.iOS, DevicePlatform.Android }, received.SupportedPlatforms.ToArray());
            Assert.Equal(MobileInterfaceOrientations.Portrait, received.Orientations);
            Assert.Equal(iOSStatusBarStyle.BlackOpaque, received.StatusBarStyle);
            Assert.Equal("a1b2", received.AnalyticsAccountCode);
            Assert.True(received.IsFeatureTrackingEnabled && received.IsExceptionTrackingEnabled);
            Assert.Equal("vse", arguments.CacheFolder);
        }

        [Fact]
        public void AChangedPropertySendsTheRunningSimulatorItsNewConfiguration()
        {
            // With no synchronization context, awaited continuations resume on the thread pool, so
            // the message can arrive while this thread blocks in TryTake.
            SynchronizationContext.SetSynchronizationContext(null);
            // A random id of at least 100000 makes the channel prefix unlikely to match another
            // listener's.
            var processId = new Random().Next(100000, int.MaxValue);
            // Reports that id as the running process; any other member gets the result of
            // comparing its name with IsSimulatorRunning, which is true for that getter and false
            // for everything else.
            this.container.ComposeExportedValue(Answers<ISimulatorService>.With(call => call.MethodName == "get_RunningSimulatorProcessId" ? processId : call.MethodName == "get_IsSimulatorRunning"));
            this.container.ComposeExportedValue<ICommunicationService>(new CommunicationService());
            // The receiving end: a second CommunicationService prefixed with the process id,
            // listening on the configuration channel and putting each message into a blocking
            // collection.
            var simulator = new CommunicationService { ChannelPrefix = processId.ToString() };
            var received = new BlockingCollection<CommunicationMessage>();
            simulator.Messages.Subscribe(received.Add);
            simulator.StartListening(CommunicationConstants.SimulatorConfigChannel);

            // metadataChanged stays null until the project's event gets a subscriber, so the
            // monitor is started before the change is raised.
            this.container.GetExportedValue<ISimulatorNotificationService>().StartMonitor(this.project);
            // The new value is stored before the event is raised, so anything that reads the
            // metadata on the change already sees 3.7.0.
            this.metadata.SetProperty("FrameworkVersion", "3.7.0");
            this.metadataChanged(this.project, new MetadataPropertyChangedEventArgs("FrameworkVersion", "3.5.0", "3.7.0", null));

            CommunicationMessage message;
            // Waits up to ten seconds for the message; a timeout fails the test.
            Assert.True(received.TryTake(out message, TimeSpan.FromSeconds(10)));
            // The message body is JSON, read with the simulator's own VersionConverter for the
            // Version fields.
            var configuration = JsonConvert.DeserializeObject<SimulatorConfiguration>(message.Message, new Telerik.BlackDragon.Client.Simulator.Converters.VersionConverter());
            Assert.Equal(new Version(3, 7, 0), configuration.FrameworkVersion);
            Assert.Equal(Path.Combine(this.root, "app"), configuration.BasePath);
        }
    }
}
