/*
 * Runs the simulator program's startup in process and checks its steps. A command line is parsed
 * into a SimulatorConfiguration, then a SimulatorShellBootstrapper subclass is run. Its catalog
 * keeps only the types whose MEF parts load here, and its container receives settings, a
 * scheduler, and objects that answer by member name for the file dialog, browser, dialogs,
 * credentials and screenshots. Start leads every test except the resources one. The browser
 * factory records each address it opens and the browser records each script it executes, both into
 * this instance's fields, which the bootstrapper reaches through its test reference. The tests
 * then check the opened page, and the answers to status bar, vibration, file and upload calls made
 * through CordovaExecutionProcessor. They also check the dev tools unload and the message box
 * icons against the compiled resources. Dispose restores the service locator and deletes the temp
 * folder.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Client.Simulator.Bootstrapping;
using Telerik.BlackDragon.Client.Simulator.Data;
using Telerik.BlackDragon.Client.Simulator.Screenshot;
using Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors;
using Telerik.BlackDragon.Client.Simulator.ViewModels;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Helpers;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;
using SimulatorSettings = Telerik.BlackDragon.Client.Simulator.Properties.Settings;

namespace Telerik.BlackDragon.Tests.Simulator
{
    /// <summary>
    /// The simulator program started as App starts it, with no arguments or on an address: its configuration from the
    /// command line, composed on SimulatorShellBootstrapper over the assemblies the program catalogs (their types that
    /// load without WPF, with the values WindowsSimulatorShellBootstrapper adds and stand-ins for the WPF services: file
    /// dialog, browser, dialogs, credentials, screenshots); then the shell's steps: the start-page prompt (without a
    /// project), the simulator window's view model, the device list that loads the app.
    /// </summary>
    [Collection("Process-wide state")]
    public class SimulatorProgramTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "sim-program-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before any test replaces the process-wide locator, so Dispose can restore it.
        /// </summary>
        private readonly IServiceLocator previousLocator = ServiceLocator.Current;
        /// <summary>
        /// Every address the browser factory is asked to create a browser for, in order.
        /// </summary>
        private readonly List<string> browsedTo = new List<string>();
        /// <summary>
        /// Every script the browser is asked to execute; tests wait on it through Take.
        /// </summary>
        private readonly BlockingCollection<string> scripts = new BlockingCollection<string>();
        /// <summary>
        /// Set by Start from the bootstrapper once Run has finished; tests resolve further parts
        /// from it.
        /// </summary>
        private CompositionContainer container;
        /// <summary>
        /// What the browser's IsInitialized answers: false until a test sets it.
        /// </summary>
        private bool browserInitialized;

        public SimulatorProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(this.root, "app"));
            // The one file the file dialog returns when the prompt runs without a project.
            File.WriteAllText(Path.Combine(this.root, "app", "start.html"), "<html></html>");
        }

        public void Dispose()
        {
            ServiceLocator.Current = this.previousLocator;
            Directory.Delete(this.root, true);
        }

        /// <summary>
        /// Returns the simulator window's view model after bootstrapping and filling its device
        /// list, with container set for the caller.
        /// </summary>
        private SimulatorDialogViewModel Start(params string[] commandLine)
        {
            // App: the cache "<cache folder>-sim", then the configuration of the command line (empty: no project).
            PackageCacheHelper.Initialize(this.root, "-sim", true);
            var arguments = new CommandLineArguments();
            string errorMessage;
            // The program file name goes first, ahead of the arguments; a parse failure fails the
            // test with the parser's own message.
            Assert.True(CommandLineArgumentsHelper.TryParseArguments(new[] { "Welmelin.Simulator.exe" }.Concat(commandLine).ToArray(), arguments, out errorMessage), errorMessage);
            var configuration = SimulatorConfigurationFactory.CreateConfiguration(arguments);
            // The tests pass either no arguments or a base URL with an index file name, and only
            // the latter must count as valid startup info.
            Assert.Equal(commandLine.Length > 0, configuration.HasValidStartupInfo());

            // The bootstrapper receives this test so that what it composes can write into
            // browsedTo and scripts and read browserInitialized.
            var bootstrapper = new Bootstrapper(configuration, this);
            bootstrapper.Run();
            this.container = bootstrapper.Container;

            // The prompt, when no project was given: the tester browses to the start page.
            if (!configuration.HasValidStartupInfo())
            {
                var prompt = this.container.GetExportedValue<SelectWorkingFolderViewModel>();
                var chosen = false;
                // CloseDoalog's value tells whether a choice was made; with the file dialog
                // answering start.html, the prompt must close with true.
                prompt.CloseDoalog += (sender, e) => chosen = e.Value;
                prompt.BrowseForFolderCommand.Execute();
                Assert.True(chosen);
            }

            // The simulator window: its view model, then (ShowSimulator) the content and the device list.
            var dialog = this.container.GetExportedValue<SimulatorDialogViewModel>();
            // Waits synchronously for bootstrapping, then fills SimulatorInfos, which the tests
            // select devices from.
            dialog.SimulatorBootstrapper.BootstrapSimulatorIfNeededAsync().Wait();
            dialog.UpdateSupportedDevices();
            return dialog;
        }

        [Fact]
        public void StartedWithoutAProjectTheSimulatorOpensOnThePageChosenInThePrompt()
        {
            var dialog = this.Start();

            Assert.Equal(new[] { "local://simulator/start.html" }, this.browsedTo);
            Assert.Contains(dialog.SimulatorInfos, device => device.DevicePlatform == DevicePlatform.Android);
            // Bootstrapping without a project must still leave cordova_plugins.js in the Plugins
            // cache for iOS at the minimum supported Cordova version.
            var version = Telerik.BlackDragon.Common.CordovaPlugins.CordovaVersionsMetadataExtensions.MinimumSupportedVersion.ToString();
            var cordovaPlugins = Path.Combine(PackageCacheHelper.GetCachePath("Plugins"), "iOS", version, "cordova_plugins.js");
            Assert.True(File.Exists(cordovaPlugins), cordovaPlugins);
        }

        [Fact]
        public void StartedOnAnAddressTheSimulatorOpensOnItsIndexPageWithNoConfigurations()
        {
            // The server answers every request with status 200 and an empty page.
            using (var server = new Account.LocalServer(request => Tuple.Create(200, "<html></html>")))
            {
                // A base URL with an index file name skips the prompt; the browser opens the
                // server address followed by /index.html.
                var dialog = this.Start("--baseUrl", server.Address, "--indexFileName", "index.html");

                Assert.Equal(new[] { server.Address + "/index.html" }, this.browsedTo);
                // The opened address is real: downloading it returns the server's page.
                Assert.Equal("<html></html>", new System.Net.WebClient().DownloadString(this.browsedTo.Single()));
                // A start on an address lists no configurations.
                Assert.Empty(dialog.Configurations);
            }
        }

        [Fact]
        public void TheAppsStatusBarCallsRaiseTheChangesTheDeviceViewApplies()
        {
            var dialog = this.Start();
            // The status bar calls are made with the iPhone 6 definition selected.
            dialog.SelectedSimulatorInfo = dialog.SimulatorInfos.Single(device => device.Identifier == "IPhone6Simulator");
            var statusBar = this.container.GetExportedValue<Telerik.BlackDragon.Client.Simulator.Services.IStatusBarService>();
            var changes = new BlockingCollection<string>();
            // Handlers add to a blocking collection so the test can wait for the raised changes.
            statusBar.VisibilityChanged += (sender, e) => changes.Add("visible " + e.Value);
            statusBar.BackgroundColorChanged += (sender, e) => changes.Add("background " + e.Value);
            var processor = this.container.GetExportedValue<CordovaExecutionProcessor>();

            processor.Execute("StatusBar", "hide", "StatusBar1", "[]");
            processor.Execute("StatusBar", "backgroundColorByHexString", "StatusBar2", "[\"#FF0000\"]");

            // The changes are sorted before comparing, so either arrival order passes: "background
            // #FF0000" sorts before "visible False".
            Assert.Equal(new[] { "background #FF0000", "visible False" }, Take(changes, 2).OrderBy(change => change));
        }

        [Fact]
        public void AVibrateCallMakesTheSimulatedDeviceVibrate()
        {
            var dialog = this.Start();
            var vibrations = new BlockingCollection<string>();
            dialog.SimulatorViewModel.Vibrating += (sender, e) => vibrations.Add("vibrating");

            // One vibrate call of 500 must raise Vibrating; Take waits for exactly one raise.
            this.container.GetExportedValue<CordovaExecutionProcessor>().Execute("Vibration", "vibrate", "Vibration1", "[500]");

            Assert.Equal(new[] { "vibrating" }, Take(vibrations, 1));
        }

        [Fact]
        public void AFileWriteAtAPositionKeepsTheHeadAndATruncateKeepsTheStart()
        {
            this.Start();
            var file = Path.Combine(this.root, "note.txt");
            File.WriteAllText(file, "hello world");
            var processor = this.container.GetExportedValue<CordovaExecutionProcessor>();

            // Writing "WORLD" at position 6 of "hello world" replaces characters 6 to 10 and keeps
            // "hello ", and the answer reports 5 characters written.
            processor.Execute("File", "write", "File1", JsonConvert.SerializeObject(new object[] { file, "WORLD", 6, false }));
            Assert.Contains("cordova.callbackSuccess('File1',{\"status\":1,\"message\":5,", Take(this.scripts, 1).Single());
            Assert.Equal("hello WORLD", File.ReadAllText(file));

            // Truncating to 5 keeps "hello", and the answer's message is 5.
            processor.Execute("File", "truncate", "File2", JsonConvert.SerializeObject(new object[] { file, 5 }));
            Assert.Contains("cordova.callbackSuccess('File2',{\"status\":1,\"message\":5,", Take(this.scripts, 1).Single());
            Assert.Equal("hello", File.ReadAllText(file));
        }

        [Fact]
        public void DevToolsClosedBeforeTheirWindowAppearedAreUnloaded()
        {
            var dialog = this.Start();
            // From here IsInitialized answers true, before dev tools are opened.
            this.browserInitialized = true;
            var unloaded = false;
            dialog.SimulatorLoadService.DevToolsUnloaded += (sender, e) => unloaded = true;

            // Closing right after opening, before any dev tools window could appear, must still
            // raise DevToolsUnloaded.
            dialog.OpenDevTools();
            dialog.CloseDevTools();

            Assert.True(unloaded);
        }

        [Fact]
        public void AnUploadTheServerRefusesIsReportedAsAnError()
        {
            this.Start();
            var file = Path.Combine(this.root, "photo.jpg");
            File.WriteAllText(file, "jpeg");
            // The server answers every request with status 500.
            using (var server = new Account.LocalServer(request => Tuple.Create(500, "{}")))
            {
                // Uploads the file to the server's /upload address with POST.
                this.container.GetExportedValue<CordovaExecutionProcessor>().Execute("FileTransfer", "upload", "FileTransfer1",
                    JsonConvert.SerializeObject(new object[] { file, server.Address + "/upload", "file", "photo.jpg", "image/jpeg", null, false, false, null, 1, "POST" }));

                // A 500 answer must end in callbackError for this callback id.
                Assert.StartsWith("cordova.callbackError('FileTransfer1',", Take(this.scripts, 1).Single());
            }
        }

        [Fact]
        public void MessageBoxIconsComeFromTheSimulatorsApplicationResources()
        {
            // The application resources as App.xaml declares them, and the resources compiled into the program.
            var appXaml = XDocument.Load(Path.Combine(Package.VisualStudioExtensionTests.RepositoryRoot(), "004_TelerikBlackDragonClientSimulato", "src", "App.xaml"));
            // x:Key in the XAML namespace; every element carrying it becomes an entry mapping the
            // key to the element's text.
            var key = XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml");
            var resources = new Hashtable();
            foreach (var resource in appXaml.Descendants().Where(element => element.Attribute(key) != null))
            {
                // A later element with the same key overwrites the earlier entry.
                resources[resource.Attribute(key).Value] = resource.Value;
            }

            var program = typeof(SimulatorSettings).Assembly;
            // The resources WPF compiles into the program assembly sit in "<assembly
            // name>.g.resources"; their keys are compared below with lower-cased paths.
            var compiled = new ResourceReader(program.GetManifestResourceStream(program.GetName().Name + ".g.resources")).Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToArray();
            // Every call on the provider answers the table parsed from App.xaml.
            var provider = Answers<IApplicationResourcesProvider>.With(call => resources);
            // ServiceLocator.Current answers GetInstance with that provider and every other member
            // with null.
            ServiceLocator.Current = Answers<IServiceLocator>.With(call => call.MethodName == "GetInstance" ? provider : null);

            // The pack scheme of the application's resources, which WPF registers.
            Assert.Equal("pack", System.IO.Packaging.PackUriHelper.UriSchemePack);
            // Each of the four image locations is a pack URI; the path after ";component/" (11
            // characters), lower-cased, must be a compiled key, so ".../X;component/Img/A.png"
            // must match "img/a.png".
            foreach (var image in new[] { NotificationImage.Information, NotificationImage.Error, NotificationImage.Warning, NotificationImage.Question })
            {
                var location = new Uri(NotificationImageHelper.GetImageLocation(image));
                Assert.Contains(location.AbsolutePath.Substring(location.AbsolutePath.IndexOf(";component/") + 11).ToLowerInvariant(), compiled);
            }
        }

        /// <summary>
        /// Takes up to count items and waits up to ten seconds for each; on a timeout it returns
        /// what it has, so a short array fails the caller's assertion instead of blocking forever.
        /// </summary>
        private static string[] Take(BlockingCollection<string> collection, int count)
        {
            var taken = new List<string>();
            string item;
            while (taken.Count < count && collection.TryTake(out item, TimeSpan.FromSeconds(10)))
            {
                taken.Add(item);
            }

            return taken.ToArray();
        }

        /// <summary>
        /// Runs the shell bootstrapper's own steps with this class's catalog, registered values and
        /// shell.
        /// </summary>
        private class Bootstrapper : SimulatorShellBootstrapper
        {
            private readonly SimulatorProgramTests test;

            public Bootstrapper(SimulatorConfiguration configuration, SimulatorProgramTests test)
                : base(configuration)
            {
                this.test = test;
            }

            /// <summary>
            /// The catalog is built per assembly from only the types LoadableParts accepts, not
            /// from whole assemblies.
            /// </summary>
            protected override void ConfigureAggregateCatalog()
            {
                var assemblies = new[]
                {
                    typeof(SimulatorShellBootstrapper).Assembly, typeof(Telerik.BlackDragon.Client.Bootstrapping.CompositionBootstrapper).Assembly,
                    typeof(Telerik.BlackDragon.Common.Bootstrapping.BootstrapperBase).Assembly, typeof(IWebBrowserBootstrapper).Assembly,
                    typeof(Telerik.BlackDragon.Client.Analytics.IAnalyticsConfigurationProvider).Assembly, typeof(SimulatorSettings).Assembly,
                };
                foreach (var assembly in assemblies)
                {
                    // Each assembly gets its own TypeCatalog inside the aggregate catalog.
                    this.AggregateCatalog.Catalogs.Add(new TypeCatalog(LoadableParts(assembly)));
                }
            }

            protected override void RegisterBootstrapperProvidedTypes()
            {
                // The base registrations come first; the values below are added to them.
                base.RegisterBootstrapperProvidedTypes();
                // A plain SynchronizationContext, whose Post queues work to the thread pool.
                this.Container.ComposeExportedValue(new SynchronizationContext());
                this.Container.ComposeExportedValue(TaskScheduler.Default);
                // The program's Settings.Default answers both the settings and the data provider
                // imports.
                this.Container.ComposeExportedValue<ISimulatorSettings>(SimulatorSettings.Default);
                this.Container.ComposeExportedValue<ISimulatorDataProvider>(SimulatorSettings.Default);

                var page = new FileInfoWrapper(new FileInfo(Path.Combine(this.test.root, "app", "start.html")));
                // BrowseForFiles returns the one start page; every other member gives null.
                this.Container.ComposeExportedValue(Answers<IFileDialogService>.With(call => call.MethodName == "BrowseForFiles" ? new IFileSystemEntry[] { page } : null));
                // The single browser every Create call returns: it records executed scripts and
                // answers IsInitialized from the test's flag.
                var browser = Answers<IWebBrowser>.With(call =>
                {
                    if (call.MethodName == "ExecuteScript")
                    {
                        this.test.scripts.Add((string)call.GetArg(0));
                    }

                    return call.MethodName == "get_IsInitialized" ? this.test.browserInitialized : null;
                });
                this.Container.ComposeExportedValue(Answers<IWebBrowserFactory>.With(call =>
                {
                    if (call.MethodName != "Create")
                    {
                        return null;
                    }

                    // Create's first argument is the address the browser is created for.
                    this.test.browsedTo.Add((string)call.GetArg(0));
                    return browser;
                }));
                this.Container.ComposeExportedValue(Answers<IWebBrowserBootstrapper>.With(call => Task.FromResult(0)));
                this.Container.ComposeExportedValue(Answers<IDialogService>.Nothing());
                this.Container.ComposeExportedValue(Answers<ICredentialStoreService>.Nothing());
                this.Container.ComposeExportedValue(Answers<IScreenshotProvider>.Nothing());
            }

            protected override ISimulatorShell CreateShell()
            {
                // No window type is created; the shell comes from
                // Answers<ISimulatorShell>.Nothing.
                return Answers<ISimulatorShell>.Nothing();
            }

            /// <summary>
            /// Building a TypeCatalog for one type and turning its parts' export and import
            /// definitions into an array forces them to load; any exception on the way excludes
            /// that type.
            /// </summary>
            private static IEnumerable<Type> LoadableParts(Assembly assembly)
            {
                // A part whose exports or imports name a WPF type does not load here.
                return Package.VisualStudioExtensionTests.TypesOf(assembly).Where(type =>
                {
                    try
                    {
                        foreach (var part in new TypeCatalog(type).Parts)
                        {
                            part.ExportDefinitions.Concat<object>(part.ImportDefinitions).ToArray();
                        }

                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
            }
        }
    }
}
