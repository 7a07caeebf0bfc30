/*
 * Checks that the files shipped in the build output are found and read by the package's own parts.
 * packageParts looks up four part types by name. The first is composed alone to read the shipped
 * configuration, and the others are combined with the metadata services to read framework data
 * behind a LocalServer that serves nothing. The tutorial tests compose TutorialsService over a
 * TestPackage rooted at PackageFolder. One lists the start page links. The other uses a fake
 * browser to check that scripts wait for page loads and survive the browser factory being
 * replaced. Sharing the ServiceLocator collection keeps these tests from running in parallel with
 * the others in it.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Documentation;
using Telerik.BlackDragon.Client.Modules.Cordova;
using Telerik.BlackDragon.Client.Modules.NativeScript;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.StartPage.ViewModels.Sidebar;
using Telerik.BlackDragon.Client.Tutorials.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Account;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// The files the package ships beside its assembly, read by the parts that read them in the package.
    /// </summary>
    [Collection("ServiceLocator")]
    public class PackageFilesTests
    {
        /// <summary>
        /// Looked up by full name with throwOnError true; index 0 is the configuration service that
        /// the first test composes alone, and Skip(1) hands the other three to the framework data
        /// test.
        /// </summary>
        private static readonly Type[] packageParts = new[]
        {
            "Telerik.SelnoRex.Services.PackageConfigurationService",
            "Telerik.BlackDragon.Client.Mobile.CordovaConfiguration",
            "Telerik.BlackDragon.Client.Mobile.NativeScriptConfiguration",
            "Telerik.BlackDragon.Client.Services.CordovaPluginsService",
        }.Select(name => typeof(FilteringDirectoryCatalog).Assembly.GetType(name, true)).ToArray();

        /// <summary>
        /// The build output, where the shipped files are; the test run may load the package's assembly from a shadow
        /// copy elsewhere.
        /// </summary>
        private static string PackageFolder => AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void TheShippedConfigurationPointsTheServerClientAtThisMachine()
        {
            // The configuration is expected beside the loaded package assembly, with its extension
            // changed to .config.
            var besideAssembly = Path.ChangeExtension(typeof(FilteringDirectoryCatalog).Assembly.Location, "config");
            var shipped = Path.Combine(PackageFolder, Path.GetFileName(besideAssembly));
            // Full paths are compared case-insensitively; when the assembly was loaded from
            // elsewhere, such as a shadow copy, the shipped file is copied beside it and any older
            // copy is overwritten, and when the paths are the same the copy is skipped.
            if (!string.Equals(Path.GetFullPath(besideAssembly), Path.GetFullPath(shipped), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(shipped, besideAssembly, true);
            }

            // The whole assembly declaring IHttpServiceContext is aggregated with the single
            // configuration part, so both can be composed in one container.
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(IHttpServiceContext).Assembly), new TypeCatalog(packageParts[0]));
            using (var container = new CompositionContainer(catalog))
            {
                // These values are exports that the catalog's parts can import, the remote
                // configuration one as null; MEF rejects a part whose required import has no
                // export at all.
                container.ComposeExportedValue<IRemoteConfigurationService>(null);
                container.ComposeExportedValue<IHttpClientFactory>(new LocalServer.ClientFactory());
                container.ComposeExportedValue<IApplicationService>(new LocalServer.ApplicationService());
                // The container exports itself as the composition service.
                container.ComposeExportedValue<ICompositionService>(container);

                var address = container.GetExportedValue<IConfigurationService>().GeneralSection.ServerAddress;
                // The documentation link that Documentation (309) opens.
                var documentation = new DocumentationLinks(container.GetExportedValue<IConfigurationService>()).GetLink(DocumentationLinks.AppBuilder);

                Assert.True(new Uri(address).IsLoopback);
                Assert.True(new Uri(documentation).IsLoopback);
                // Resolving the HTTP context also checks that its own imports compose against this
                // configuration.
                Assert.NotNull(container.GetExportedValue<IHttpServiceContext>());
            }
        }

        [Fact]
        public void TheShippedFrameworkDataIsWhatAProjectMigratesBy()
        {
            // Every request gets a 404 with no body, so the assertions hold only if the parts read
            // their data without a successful server response.
            using (var server = new LocalServer(request => Tuple.Create(404, (string)null), packageParts.Skip(1).Concat(new[] { typeof(CordovaMetadataService), typeof(NativeScriptMetadataService), typeof(FileSystemHelper) }).ToArray()))
            {
                // The package root is the build output, where the shipped data files are.
                server.Container.ComposeExportedValue<ISelnoRex>(new TestPackage { ExtensionRootFolder = PackageFolder });
                // Composed as null to satisfy imports; any part that called through them in this
                // test would throw NullReferenceException.
                server.Container.ComposeExportedValue<IPackageJsonService>(null);
                server.Container.ComposeExportedValue<Telerik.BlackDragon.Client.IO.ILocalStorage>(null);
                var cordova = server.Container.GetExportedValue<ICordovaMetadataService>().GetFrameworkMetadata();
                var nativeScript = server.Container.GetExportedValue<INativeScriptMetadataService>().GetFrameworkMetadata();
                var plugins = server.Container.GetExportedValue<ICordovaPluginsService>();

                // What a Cordova project moving from 4.0.0 to 5.0.0 does with its plugins, and what a NativeScript
                // project moving to 2.0.0 takes as its modules version.
                var from = new Version(4, 0, 0);
                var to = new Version(5, 0, 0);
                // The old camera plugin id must come back as cordova-plugin-camera, judged by the
                // plugin lists for both versions.
                var migrated = cordova.MigrateProjectPlugins(new[] { "org.apache.cordova.camera" }, from, to, plugins.GetPlugins(from), plugins.GetPlugins(to));

                Assert.Equal(new[] { "cordova-plugin-camera" }, migrated);
                // Both the platforms and their order are asserted for 5.0.0.
                Assert.Equal(new[] { "iOS", "Android", "WP8", "BlackBerry" }, cordova.GetSupportedPlatforms(to).Select(platform => platform.ToString()));
                // For NativeScript 2.0.0 the modules version must also be 2.0.0.
                Assert.Equal(new Version(2, 0, 0), nativeScript.GetVersionModulesVersion(new Version(2, 0, 0)));
            }
        }

        [Fact]
        public void TheShippedTutorialsAreListedOnTheStartPage()
        {
            // The sidebar view model is resolved with the tutorials service and file helper it
            // works with.
            var catalog = new TypeCatalog(typeof(TutorialsService), typeof(SidebarTutorialsViewModel), typeof(FileSystemHelper));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue<ISelnoRex>(new TestPackage { ExtensionRootFolder = PackageFolder });
                // The menu command source is composed as null, so listing the links must not call
                // through it.
                container.ComposeExportedValue<IMenuCommandSource>(null);

                var sidebar = container.GetExportedValue<SidebarTutorialsViewModel>();

                // Exactly one tutorial link is expected, matched by its name.
                Assert.Equal(new[] { "Your first Cordova app" }, sidebar.Links.Select(link => link.Name));
            }
        }

        /// <summary>
        /// The tutorials page runs in the web browser whose parts the container may compose again; a script sent before
        /// the page has loaded runs once it loads, and the page may load again, after a reload or a navigation.
        /// </summary>
        [Fact]
        public async Task TheTutorialsPageRunsItsScriptsAfterRecompositionAndReloads()
        {
            // A BlockingCollection lets the test wait up to ten seconds for a script that may be
            // executed on another thread.
            var scripts = new BlockingCollection<string>();
            EventHandler<LoadEventArgs> loaded = null;
            // The fake browser keeps the LoadCompleted handler that is subscribed and records
            // every executed script; every call returns null.
            var browser = Answers<IWebBrowser>.With(call =>
            {
                if (call.MethodName == "add_LoadCompleted")
                {
                    // Each subscription overwrites the last, so after recomposition this holds the
                    // most recently subscribed handler.
                    loaded = (EventHandler<LoadEventArgs>)call.GetArg(0);
                }
                else if (call.MethodName == "ExecuteScript")
                {
                    scripts.Add((string)call.GetArg(0));
                }

                return null;
            });
            using (var container = new CompositionContainer(new TypeCatalog(typeof(TutorialsService), typeof(FileSystemHelper))))
            {
                var batch = new CompositionBatch();
                batch.AddExportedValue<ISelnoRex>(new TestPackage { ExtensionRootFolder = PackageFolder });
                // The browser bootstrapper completes at once.
                batch.AddExportedValue(Answers<IWebBrowserBootstrapper>.With(call => Task.FromResult(0)));
                // The returned part is kept so the factory can be removed from the container
                // later.
                var factory = batch.AddExportedValue(Answers<IWebBrowserFactory>.With(call => browser));
                container.Compose(batch);
                // The service is resolved before recomposition, and this same instance is used
                // after the factory is swapped.
                var tutorials = container.GetExportedValue<ITutorialsService>();

                batch = new CompositionBatch();
                // Removing the factory and adding a new one recomposes the parts that import it;
                // the service must keep running scripts afterwards.
                batch.RemovePart(factory);
                batch.AddExportedValue(Answers<IWebBrowserFactory>.With(call => browser));
                container.Compose(batch);

                // The script is sent before any load event, so it must be held until loaded is
                // raised.
                await tutorials.ExecuteScript("app.start()");
                // Raises the subscribed handler; if nothing subscribed, loaded is null and this
                // call throws.
                loaded(browser, new LoadEventArgs(true, "http://tutorials/index.html"));
                Assert.True(scripts.TryTake(out var script, TimeSpan.FromSeconds(10)));
                Assert.Equal("app.start()", script);

                // A second load stands for a reload or navigation; a script sent after it must run
                // too.
                loaded(browser, new LoadEventArgs(true, "http://tutorials/index.html"));
                await tutorials.ExecuteScript("app.next()");
                Assert.True(scripts.TryTake(out script, TimeSpan.FromSeconds(10)));
                Assert.Equal("app.next()", script);
            }
        }
    }
}
