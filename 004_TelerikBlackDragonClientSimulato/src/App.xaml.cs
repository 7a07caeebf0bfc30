/*
 * Starts the simulator application. The constructor parses the command line into arguments kept
 * for the app's lifetime and hooks assembly resolution. OnStartup then initializes the package
 * cache, builds the simulator configuration from those arguments, runs the shell bootstrapper and
 * starts the application service. The parsed assembly paths serve as extra probe folders whenever
 * the runtime cannot find a dependency, and a class-level Loaded handler applies window sizing
 * hooks and the error mode to each window the process opens.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Telerik.BlackDragon.Client;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Shell;
    using Telerik.BlackDragon.Client.Shell.Services;
    using Telerik.BlackDragon.Client.Simulator.Helpers;
    using Telerik.BlackDragon.Client.UI;
    using Telerik.BlackDragon.Client.UI.Helpers;
    using Telerik.BlackDragon.Client.UI.Services;
    using Telerik.BlackDragon.Common.ServiceLocation;
    using Telerik.BlackDragon.Controls.Utils;

    public partial class App
    {
        /// <summary>
        /// Filled once in the constructor and read later by both the assembly resolver and
        /// OnStartup, so the parsing has to happen before either of them runs.
        /// </summary>
        private readonly CommandLineArguments commandLineArguments;
        private WindowsSimulatorShellBootstrapper bootstrapper;

        static App()
        {
            // Registered in the static constructor, as a class handler for the Window type, so it
            // covers every Window instance including ones created before any App instance code
            // runs.
            EventManager.RegisterClassHandler(typeof(Window), Window.LoadedEvent, new RoutedEventHandler(OnWindowLoaded));
        }

        public App()
        {
            var args = Environment.GetCommandLineArgs();
            this.commandLineArguments = new CommandLineArguments();
            string errorMessage;
            // A parse failure is only written to the console; startup goes on with whatever the
            // arguments object holds.
            if (!CommandLineArgumentsHelper.TryParseArguments(args, this.commandLineArguments, out errorMessage))
            {
                Console.WriteLine(errorMessage);
            }

            // Subscribed in the constructor, before OnStartup touches configuration and
            // bootstrapper types that may need the extra probe folders.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Satellite resource lookups return null, so the runtime falls back to neutral
            // resources instead of probing the argument folders.
            if (args.Name.IndexOf(".resources", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return null;
            }

            var assemblyName = new AssemblyName(args.Name).Name;
            // An assembly already loaded under the same simple name is returned as is, whatever
            // version was requested.
            var loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => assemblyName == a.GetName().Name);

            if (loadedAssembly == null)
            {
                // Folders are probed in argument order and the first existing name.dll wins; if
                // none exists the result stays null and the load fails.
                foreach (var assemblyDirectory in this.commandLineArguments.ParsedAssemblyPaths)
                {
                    var path = Path.Combine(assemblyDirectory, assemblyName + ".dll");
                    if (File.Exists(path))
                    {
                        var assembly = Assembly.LoadFrom(path);
                        return assembly;
                    }
                }
            }

            return loadedAssembly;
        }

        private static void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            var window = (Window)sender;
            WindowSizingHelper.AddWindowSizeHook(window);

            WindowsAPINativeMethods.SetErrorMode(ErrorModes.SEM_NOGPFAULTERRORBOX);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
           
            RadControlsUtils.DisableRadControlsTrialCheck();

            // For example, a cache folder of cache gives the path cache-sim.
            var path = string.Format("{0}-{1}", this.commandLineArguments.CacheFolder, "sim");
            PackageCacheHelper.Initialize(path);

            var configuration = SimulatorConfigurationFactory.CreateConfiguration(this.commandLineArguments);
            
            this.bootstrapper = new WindowsSimulatorShellBootstrapper(configuration);

            this.bootstrapper.Run();

            // Resolved only after the bootstrapper has run.
            var applicationService = ServiceLocator.Current.GetInstance<IApplicationService>();
            applicationService.Start();
        }

        /// <summary>
        /// Exported through the composition attribute so other parts get the application-wide
        /// resource dictionary without referencing Application directly.
        /// </summary>
        [Export(typeof(IApplicationResourcesProvider))]
        private class ApplicationResourcesProvider : IApplicationResourcesProvider
        {
            System.Collections.IDictionary IApplicationResourcesProvider.Resources
            {
                get { return System.Windows.Application.Current.Resources; }
            }
        }
    }
}
