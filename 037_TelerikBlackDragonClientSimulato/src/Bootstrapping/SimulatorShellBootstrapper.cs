using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Telerik.BlackDragon.Client.Bootstrapping;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Bootstrapping;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Bootstrapping
{
    /// <summary>
    /// Composes the simulator program: the parts of the simulator and of the client layers below it,
    /// the configuration given on the command line, the plugin script builder, and the shell that
    /// shows the simulator window.
    /// Once Run has finished, the exported <see cref="IApplicationService"/> starts the simulator.
    /// </summary>
    public abstract class SimulatorShellBootstrapper : CompositionBootstrapper
    {
        private readonly SimulatorConfiguration configuration;

        protected SimulatorShellBootstrapper(SimulatorConfiguration configuration)
        {
            this.configuration = configuration;
        }

        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            var catalogs = this.AggregateCatalog.Catalogs;
            catalogs.Add(new AssemblyCatalog(typeof(SimulatorShellBootstrapper).Assembly));
            catalogs.Add(new AssemblyCatalog(typeof(CompositionBootstrapper).Assembly)); // Telerik.BlackDragon.Client.Core
            catalogs.Add(new AssemblyCatalog(typeof(BootstrapperBase).Assembly)); // Telerik.BlackDragon.Common
            catalogs.Add(new AssemblyCatalog(typeof(IWebBrowserBootstrapper).Assembly)); // Telerik.BlackDragon.Client.Core.UI
            catalogs.Add(new AssemblyCatalog(typeof(Telerik.BlackDragon.Client.Analytics.IAnalyticsConfigurationProvider).Assembly));
        }

        protected override void RegisterBootstrapperProvidedTypes()
        {
            base.RegisterBootstrapperProvidedTypes();

            this.Container.ComposeExportedValue(this.configuration);
            var fileSystemHelper = this.Container.GetExportedValue<IFileSystemHelper>();
            this.Container.ComposeExportedValue<ICordovaPluginsHelper>(new CordovaPluginsHelper(fileSystemHelper));
            var applicationService = new SimulatorApplicationService(this.Container, this.CreateShell(), this.configuration);
            this.Container.ComposeExportedValue<IApplicationService>(applicationService);
        }

        protected override ILogger CreateLogger()
        {
            return new ClientLogger();
        }

        /// <summary>
        /// The windows of the program that the simulator runs in.
        /// </summary>
        protected abstract ISimulatorShell CreateShell();
    }
}
