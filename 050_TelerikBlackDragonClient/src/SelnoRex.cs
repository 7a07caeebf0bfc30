using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Attributes;
using Telerik.BlackDragon.Client.Authentication.Views;
using Telerik.BlackDragon.Client.Bootstrapping;
using Telerik.BlackDragon.Client.Controls;
using Telerik.BlackDragon.Client.Identifiers;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.StartPage.Views;
using Telerik.SelnoRex.DataNavigator.Views;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The Visual Studio package. Initialize composes the extension's parts from the package's
    /// folder (the package itself is composed too, so its imports start the controllers and the
    /// command routing), registers the project factories and raises Initialized. VsInitialized follows once the
    /// shell has left its zombie state, that is when the DTE can be used. The container holds this one sited
    /// instance only: the class is not a catalog part, its exports come from composing it. Visual Studio loads it in the
    /// background (auto-load), and InitializeAsync runs Initialize on the main thread.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [Guid(SelnoRexIdentifiers.SelnoRexGuid)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideAutoLoad(UIContextGuids80.NoSolution, PackageAutoLoadFlags.BackgroundLoad)]
    [ProvideAutoLoad(UIContextGuids80.SolutionExists, PackageAutoLoadFlags.BackgroundLoad)]
    [ProvideToolWindow(typeof(StartPageToolWindow))]
    [SetToolWindowDockingOptions(typeof(StartPageToolWindow))]
    [ProvideToolWindow(typeof(PlatformNotificationsToolWindow))]
    [ProvideToolWindow(typeof(CloudCodeDebugToolWindow))]
    [ProvideFrameControl(SelnoRexIdentifiers.PlatformNotificationsFactoryGuid, SelnoRexIdentifiers.PlatformNotificationsFactoryName, SelnoRexIdentifiers.SelnoRexGuid, SelnoRexIdentifiers.PlatformNotificationsElementId)]
    [PartNotDiscoverable]
    [Export(typeof(ISelnoRex))]
    [Export(typeof(IToolWindowContainer))]
    public sealed partial class SelnoRex : CommonProjectPackage, ISelnoRex, IToolWindowContainer, IVsShellPropertyEvents
    {
        private PackageBootstrapper bootstrapper;
        private uint shellPropertyEventsCookie;

        public event EventHandler Initialized;
        public event EventHandler VsInitialized;
        public event EventHandler Disposing;

        public DTE DTE
        {
            get { return this.GetService<DTE>(); }
        }

        /// <summary>
        /// The folder of the package's assembly; the other parts and resources ship beside it.
        /// </summary>
        public string ExtensionRootFolder
        {
            get { return Path.GetDirectoryName(typeof(SelnoRex).Assembly.Location); }
        }

        public bool IsVsInitialized { get; private set; }

        /// <summary>
        /// Importing the command source creates the service that hands every [MenuCommand]
        /// export to the shell.
        /// </summary>
        [Import]
        internal IMenuCommandSource MenuCommandSource { get; set; }

        /// <summary>
        /// Importing the controllers creates them, so each one subscribes to the package's and
        /// the application's events before Initialized is raised.
        /// </summary>
        [ImportMany]
        internal IEnumerable<IController> Controllers { get; set; }

        public TToolWindow FindToolWindow<TToolWindow>(int id)
            where TToolWindow : ToolWindowPane
        {
            return (TToolWindow)this.FindToolWindow(typeof(TToolWindow), id, true);
        }

        /// <summary>
        /// Satisfies the imports of the window's content from the package's container.
        /// </summary>
        public void InitToolWindow<TToolWindow>(TToolWindow toolWindow)
            where TToolWindow : ToolWindowPane
        {
            if (toolWindow.Content != null)
            {
                this.bootstrapper.Container.SatisfyImportsOnce(toolWindow.Content);
            }
        }

        protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            await this.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            this.Initialize();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The package's cache folder, which the parts' cache paths are under, is set before they are composed.
            PackageCacheHelper.Initialize(PackageCacheHelper.VseCache);
            this.bootstrapper = new PackageBootstrapper(this);
            this.bootstrapper.Run();
            // Creating the frame-control factory registers it with the shell's UI factories, so
            // the shell can make the notifications badge this package provides.
            this.bootstrapper.Container.GetExportedValue<PlatformNotificationsFactory>();
            this.RegisterProjectFactories();

            this.Initialized?.Invoke(this, EventArgs.Empty);

            this.WatchVsInitialization();
        }

        /// <summary>
        /// Creates the project factories, satisfies their imports and registers them with the
        /// shell; the project-system files hold it.
        /// </summary>
        partial void RegisterProjectFactories();

        /// <summary>
        /// The shell is initialized when it is no longer a zombie. If it already is, VsInitialized
        /// is raised at once; otherwise when the shell reports the change.
        /// </summary>
        private void WatchVsInitialization()
        {
            var shell = this.GetService<IVsShell, SVsShell>();
            object isZombie;
            ErrorHandler.ThrowOnFailure(shell.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out isZombie));
            if ((bool)isZombie)
            {
                ErrorHandler.ThrowOnFailure(shell.AdviseShellPropertyChanges(this, out this.shellPropertyEventsCookie));
            }
            else
            {
                this.OnVsInitialized();
            }
        }

        public int OnShellPropertyChange(int propid, object var)
        {
            if (propid == (int)__VSSPROPID.VSSPROPID_Zombie && !(bool)var)
            {
                this.StopWatchingShell();
                this.OnVsInitialized();
            }

            return VSConstants.S_OK;
        }

        private void OnVsInitialized()
        {
            this.IsVsInitialized = true;
            this.VsInitialized?.Invoke(this, EventArgs.Empty);
        }

        private void StopWatchingShell()
        {
            if (this.shellPropertyEventsCookie != 0)
            {
                var shell = this.GetService<IVsShell, SVsShell>();
                shell?.UnadviseShellPropertyChanges(this.shellPropertyEventsCookie);
                this.shellPropertyEventsCookie = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Disposing?.Invoke(this, EventArgs.Empty);
                this.StopWatchingShell();
            }

            base.Dispose(disposing);
        }
    }
}
