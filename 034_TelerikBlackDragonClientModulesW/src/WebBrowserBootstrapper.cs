/*
 * Prepares the embedded Chromium runtime: it extracts the browser binaries from embedded resources
 * and zip packages, loads the browser assemblies, initializes CEF on the synchronization context's
 * thread and later shuts it down there. Extraction, loading and initialization all report to one
 * determinate progress task, created lazily from the imported monitor. Each step opens its own
 * subtask under it.
 */
using Welmelin.CefGlue.WPF;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xilium.CefGlue;

namespace Telerik.BlackDragon.Client.Modules.WebBrowser
{
    using System.ComponentModel.Composition;
    using System.Threading;
    using Common.Helpers;
    using Telerik.BlackDragon.Client.UI;

    [Export(typeof(IWebBrowserBootstrapper))]
    public class WebBrowserBootstrapper : WebBrowserBootstrapperBase
    {
        /// <summary>
        /// Marks on the shared unpack task: 70 after extraction and 90 after the assemblies are
        /// loaded.
        /// </summary>
        private const int ResourcesExtractedPercentage = 70;
        private const int AssembliesLoadedPercentage = 90;

        private readonly Lazy<IInteractiveTaskDescriptor> unpackTaskDescriptor;

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        private IInteractiveTaskDescriptor UnpackTaskDescriptor
        {
            get
            {
                return this.unpackTaskDescriptor.Value;
            }
        }

        public WebBrowserBootstrapper()
        {
            // Deferred because MEF sets the imported ProgressMonitor only after construction; Lazy
            // then caches the one descriptor for every later use.
            this.unpackTaskDescriptor = new Lazy<IInteractiveTaskDescriptor>(() => { return this.ProgressMonitor.BeginDeterminateTask("Unpacking Web Browser"); });
        }

        protected override Task InitializeAsync()
        {
            var taskFactory = TaskFactories.DefaultFactory;

            // The steps run in order inside one task. Assemblies must be loaded before CEF is
            // initialized.
            var task = taskFactory.StartNew(() =>
            {
                this.LoadWebBrowserAssemblies();

                this.UnpackTaskDescriptor.Report((Percentage)AssembliesLoadedPercentage);

                // Initialization is only posted to the synchronization context, so the maximum is
                // reported and the descriptor disposed before CEF may have finished starting.
                this.InitializeWebBrowser(this.UnpackTaskDescriptor);

                this.UnpackTaskDescriptor.Report(Percentage.MaxValue);

                this.UnpackTaskDescriptor.Dispose();
            });

            return task;
        }

        protected override void Terminate()
        {
            // Send blocks until Shutdown has run on the context's thread, the same thread the
            // initialization was posted to.
            this.SynchronizationContext.Send(CefRuntime.Shutdown);
        }

        protected override async Task ExtractWebBrowserBinariesCoreAsync()
        {
            var currentAssembly = Assembly.GetExecutingAssembly();

            // Awaited before the packages are unpacked, because they are read from the deployment
            // browser directory.
            await currentAssembly.ExtractResourcesAsync(WebBrowserResourcesHelper.DeploymentDirectory, "WebBrowser", this.FileSystemHelper);

            // locales.zip unpacks into a locales subfolder, while the empty subdirectory puts
            // subprocess.zip's contents next to the package.
            this.ExtractPackage("locales.zip", "locales\\");

            this.ExtractPackage("subprocess.zip", string.Empty);

            this.UnpackTaskDescriptor.Report((Percentage)ResourcesExtractedPercentage);
        }

        private void ExtractPackage(string packageName, string extractionSubdirectory)
        {
            string subprocessPackage = Path.Combine(WebBrowserResourcesHelper.DeploymentWebBrowserDirectory, packageName);
            // Example: package D\locales.zip with "locales\" gives D\locales\. With string.Empty,
            // Path.Combine returns D itself.
            string extractionDirectory = Path.Combine(Path.GetDirectoryName(subprocessPackage), extractionSubdirectory);

            // With the trailing separator, GetDirectoryName returns D\locales, which gets created.
            // For subprocess.zip the extraction directory is D, so only D's parent is ensured.
            this.FileSystemHelper.EnsureDirectoryExists(Path.GetDirectoryName(extractionDirectory));

            // Disposing the subtask ends it once extraction returns.
            using (this.UnpackTaskDescriptor.BeginDeterminateSubtask("Unpacking resources."))
            {
                PackageHelper.ExtractPackage(subprocessPackage, extractionDirectory, this.FileSystemHelper);
            }
        }

        private void LoadWebBrowserAssemblies()
        {
            using (var webBrowserAssembliesTask = this.UnpackTaskDescriptor.BeginDeterminateSubtask("Loading web browser assemblies."))
            {
                // The extracted CefGlue, NLog and Welmelin assemblies are loaded by path from the
                // deployment folder.
                Assembly.LoadFrom(Path.Combine(WebBrowserResourcesHelper.DeploymentWebBrowserDirectory, "Xilium.CefGlue.dll"));
                Assembly.LoadFrom(Path.Combine(WebBrowserResourcesHelper.DeploymentWebBrowserDirectory, "Xilium.CefGlue.WPF.dll"));
                Assembly.LoadFrom(Path.Combine(WebBrowserResourcesHelper.DeploymentWebBrowserDirectory, "NLog.dll"));
                Assembly.LoadFrom(Path.Combine(WebBrowserResourcesHelper.DeploymentWebBrowserDirectory, "Welmelin.CefGlue.WPF.dll"));

                webBrowserAssembliesTask.Report(Percentage.MaxValue);
            }
        }

        private void InitializeWebBrowser(IInteractiveTaskDescriptor mainUnpackProgress)
        {
            using (mainUnpackProgress.BeginDeterminateSubtask("Initializing web browser."))
            {
                // Post queues the work and returns at once, so the subtask below is disposed
                // before CEF starts.
                this.SynchronizationContext.Post(() =>
                {
                    // Load must run before Initialize.
                    CefRuntime.Load();

                    var mainArgs = new CefMainArgs(new string[0]);
                    var app = new WelmelinWpfCefApp();
                    var subprocessPath = Path.Combine(WebBrowserResourcesHelper.DeploymentWebBrowserDirectory, "Telerik.BlackDragon.Client.Modules.WebBrowser.Subprocess.exe");

                    var logFileName = LogHelper.CreateLogFileName("Native-Browser-Control");
                    var logFileDirectory = Path.GetDirectoryName(logFileName);

                    this.FileSystemHelper.EnsureDirectoryExists(logFileDirectory);

                    // With SingleProcess off, CEF starts separate processes from subprocessPath.
                    // The multithreaded message loop lets CEF run its own loop instead of needing
                    // the UI thread to pump it. Only errors are written to the log file.
                    var settings = new CefSettings
                    {
                        JavaScriptFlags = "--harmony",
                        NoSandbox = true,
                        BrowserSubprocessPath = subprocessPath,
                        SingleProcess = false,
                        LogSeverity = CefLogSeverity.Error,
                        LogFile = logFileName,
                        MultiThreadedMessageLoop = true,
                        RemoteDebuggingPort = 0,
                        CachePath = WebBrowserResourcesHelper.DeploymentWebBrowserCacheDirectory
                    };

                    CefRuntime.Initialize(mainArgs, settings, app, IntPtr.Zero);
                    return;
                });
            }
        }
    }
}
