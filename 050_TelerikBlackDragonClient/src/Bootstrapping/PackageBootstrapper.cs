/*
 * Sets up MEF composition for the extension inside Visual Studio. The constructor records the host
 * package and initializes the VS environment from its DTE service. Run lets the base bootstrapper
 * do its work, then hooks assembly resolution and composes the package's own imports. The
 * overrides build the catalog from the DLLs in the extension folder, which are filtered by the
 * running Visual Studio major version. They also register bootstrapper-owned exports: the WPF
 * application, the UI task scheduler and synchronization context, a resource provider and the JSON
 * schema and project-file services.
 */
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Services;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.BlackDragon.Common.Projects;
using Telerik.BlackDragon.Common.Validation;
using Telerik.BlackDragon.Common.Validation.Implementation;

namespace Telerik.BlackDragon.Client.Bootstrapping
{
    internal class PackageBootstrapper : CompositionBootstrapper
    {
        private readonly SelnoRex bootstrapPackage;

        /// <summary>
        /// Keyed by Visual Studio major version; each case-insensitive set lists the DLL file names
        /// kept out of the catalog for that version. For example, on 12 only the 14Specific
        /// integration DLL is skipped, and a version with no key excludes nothing.
        /// </summary>
        private static readonly Dictionary<int, HashSet<string>> excludedIntegrationAssemblies = new Dictionary<int, HashSet<string>>
                                                                                                {
                                                                                                    { 10, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Telerik.BlackDragon.VisualStudio.14Specific.Integration.dll", "Telerik.BlackDragon.VisualStudio.12Specific.Integration.dll", "Telerik.BlackDragon.VisualStudio.11Plus.Integration.dll", "Telerik.BlackDragon.Client.DebuggerEngine.dll", "Telerik.BlackDragon.Client.DebuggerEngine.Core.dll", "Telerik.BlackDragon.Client.DebuggerProcess.dll" } },
                                                                                                    { 11, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Telerik.BlackDragon.VisualStudio.14Specific.Integration.dll", "Telerik.BlackDragon.VisualStudio.12Specific.Integration.dll", "Telerik.BlackDragon.Client.DebuggerEngine.dll", "Telerik.BlackDragon.Client.DebuggerEngine.Core.dll", "Telerik.BlackDragon.Client.DebuggerProcess.dll" } },
                                                                                                    { 12, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Telerik.BlackDragon.VisualStudio.14Specific.Integration.dll" } },
                                                                                                    { 14, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Telerik.BlackDragon.VisualStudio.12Specific.Integration.dll" } }
                                                                                                };
        public PackageBootstrapper(SelnoRex bootstrapPackage)
        {
            this.bootstrapPackage = bootstrapPackage;
            // This must run in the constructor because ConfigureAggregateCatalog reads
            // VSEnvironment.VisualStudioVersion.
            VSEnvironment.Initialize(bootstrapPackage.GetService<EnvDTE.DTE>());
        }

        public override void Run()
        {
            base.Run();
            var currentDomain = AppDomain.CurrentDomain;

            // The resolver is attached before ComposeParts, so assembly loads triggered while the
            // package is composed can fall back to the extension folder.
            currentDomain.AssemblyResolve += this.OnAssemblyResolveDuringBootstrap;
            AttributedModelServices.ComposeParts(this.Container, bootstrapPackage);
        }

        protected override void ConfigureAggregateCatalog()
        {
            var visualStudioVersion = VSEnvironment.VisualStudioVersion.MajorVersion;

            // An unlisted version gets an empty set, which keeps every DLL.
            var excludedAssemblies = excludedIntegrationAssemblies.GetValueOrDefault(
                visualStudioVersion, new HashSet<string>());

            // The filter receives full file paths, which IsExcluded reduces to bare file names
            // before the lookup.
            var directoryCatalog = new FilteringDirectoryCatalog(
                this.bootstrapPackage.ExtensionRootFolder, 
                x => !PackageBootstrapper.IsExcluded(x, excludedAssemblies));

            var catalog = new VSVersionFilteringCatalog(directoryCatalog);

            base.AggregateCatalog.Catalogs.Add(catalog);
        }

        private static bool IsExcluded(string assembly, HashSet<string> excludedAssemblies)
        {
            // A path such as C:\ext\Telerik.BlackDragon.Client.DebuggerProcess.dll becomes
            // Telerik.BlackDragon.Client.DebuggerProcess.dll, which is excluded on versions 10 and
            // 11.
            var assemblyName = Path.GetFileName(assembly);
            return excludedAssemblies.Contains(assemblyName);
        }

        protected override void RegisterBootstrapperProvidedTypes()
        {
            base.RegisterBootstrapperProvidedTypes();

            this.Container.ComposeExportedValue(Application.Current);

            var resourcesProvider = new ApplicationResourcesProvider();
            this.Container.ComposeExportedValue<IApplicationResourcesProvider>(resourcesProvider);
            
            // FromCurrentSynchronizationContext throws if the current thread has no
            // synchronization context, so this registration must run on the UI thread.
            this.Container.ComposeExportedValue(TaskScheduler.FromCurrentSynchronizationContext());

            // One SparingSynchronizationContext wraps the current context and is both exported and
            // assigned to the collections' dispatcher context, so both paths post work through the
            // same instance.
            SynchronizationContext sparingContext = new SparingSynchronizationContext(SynchronizationContext.Current);
            this.Container.ComposeExportedValue(sparingContext);
            
            Collections.SynchronizedObservableCollectionContext.DispatcherSynchronizationContext = sparingContext;
            
            // Schemas are found relative to the folder of the SelnoRex assembly, not the working
            // directory.
            var schemasFolder = Path.Combine(
                Path.GetDirectoryName(typeof(SelnoRex).Assembly.Location),
                @"Resources\ProjectFile\Schemas");
            var schemaResolver = new DefaultJsonSchemaResolver(new JsonSchemasLoader(schemasFolder));
            this.Container.ComposeExportedValue<ISchemaResolver<ISchema>>(schemaResolver);
            // The factory receives the same resolver instance that was exported above.
            var projectFileFactory = new JsonProjectFileFactory(schemaResolver);
            this.Container.ComposeExportedValue<IJsonProjectFileFactory>(projectFileFactory);
        }

        private Assembly OnAssemblyResolveDuringBootstrap(object sender, ResolveEventArgs eventArgs)
        {
            // Satellite resource requests return null at once, so the runtime uses its usual
            // neutral-resource fallback without probing the extension folder.
            if (eventArgs.Name.IndexOf(".resources", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return null;
            }

            AssemblyName name;
            // A display name that AssemblyName cannot parse is logged and treated as not found.
            try
            {
                name = new AssemblyName(eventArgs.Name);
            }
            catch (Exception x)
            {
                this.Logger.LogException(x);
                return null;
            }

            var rootFolder = this.bootstrapPackage.ExtensionRootFolder;
            var targetPath = Path.Combine(rootFolder, name.Name + ".dll");

            if (File.Exists(targetPath))
            {
                return Assembly.LoadFrom(targetPath);
            }

            return null;
        }

        private class ApplicationResourcesProvider : IApplicationResourcesProvider
        {
            /// <summary>
            /// The resource dictionary is built on the first read of Resources and then reused;
            /// Lazy's default mode builds it only once, even across threads.
            /// </summary>
            private readonly Lazy<IDictionary> resources = new Lazy<IDictionary>(
                () =>
                {
                    var uri = new Uri(
                        "pack://application:,,,/Telerik.BlackDragon.SelnoRex;component/Styles/Resources.xaml");
                    var resourceDictionary = new ResourceDictionary { Source = uri };

                    return resourceDictionary;
                });

            public IDictionary Resources => resources.Value;
        }

        /// <summary>
        /// Supplies the client logger that OnAssemblyResolveDuringBootstrap uses through
        /// this.Logger.
        /// </summary>
        protected override ILogger CreateLogger()
        {
            return new ClientLogger();
        }
    }
}
