/*
 * Windows-specific startup for the simulator shell. It adds this assembly and three UI and
 * web-browser assemblies to the MEF catalog. It registers the application, UI synchronization,
 * scheduler and settings objects in the container and creates the Windows shell. Each override
 * calls the base first, so the base catalogs and registrations are already in place.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using System.Windows;
using System.Windows.Shell;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.WebBrowser;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Client.Simulator.Data;
using Telerik.BlackDragon.Client.Simulator.Bootstrapping;
using Telerik.BlackDragon.Client.Simulator.Properties;
using System.Windows.Threading;
using System.Resources;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Markup;

namespace Telerik.BlackDragon.Client.Shell
{
    public class WindowsSimulatorShellBootstrapper : SimulatorShellBootstrapper
    {
        public WindowsSimulatorShellBootstrapper(SimulatorConfiguration configuration) : base(configuration)
        {
        }

        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            // This collection belongs to the base aggregate catalog, so adding to it widens what
            // MEF discovers.
            ICollection<ComposablePartCatalog> catalogs = base.AggregateCatalog.Catalogs;
            catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
            catalogs.Add(new AssemblyCatalog(typeof(ObservableObject<>).Assembly));//Telerik.BlackDragon.Client.Core.UI
            catalogs.Add(new AssemblyCatalog(typeof(ImportExtension).Assembly)); //Telerik.BlackDragon.Client.Core.UI.Xaml
            catalogs.Add(new AssemblyCatalog(typeof(WebBrowserBootstrapper).Assembly));// - Telerik.BlackDragon.Client.Modules.WebBrowser
        }

        protected override void RegisterBootstrapperProvidedTypes()
        {
            base.RegisterBootstrapperProvidedTypes();

            Application current = Application.Current;
            AttributedModelServices.ComposeExportedValue<Application>(this.Container, current);
            // This must run on the UI thread so that SynchronizationContext.Current is the
            // dispatcher's context. The wrapper is created once and shared.
            var dsync = new SparingSynchronizationContext(SynchronizationContext.Current);
            // The same wrapper instance is exported here and assigned to
            // SynchronizedObservableCollectionContext below, so imports and synchronized
            // collections use one context.
            AttributedModelServices.ComposeExportedValue<SynchronizationContext>(this.Container, dsync);
            // The scheduler is built from the current context, not the wrapper.
            // FromCurrentSynchronizationContext throws if the thread has no context.
            AttributedModelServices.ComposeExportedValue(this.Container, TaskScheduler.FromCurrentSynchronizationContext());
            SynchronizedObservableCollectionContext.DispatcherSynchronizationContext = dsync;
            
            // Settings.Default is exported under two contracts, so both imports get the same
            // settings object.
            AttributedModelServices.ComposeExportedValue(this.Container, (ISimulatorSettings)Settings.Default);
            AttributedModelServices.ComposeExportedValue(this.Container, (ISimulatorDataProvider)Settings.Default);
        }

        protected override ISimulatorShell CreateShell()
        {
            return new WindowsSimulatorShell();
        }
    }
}
