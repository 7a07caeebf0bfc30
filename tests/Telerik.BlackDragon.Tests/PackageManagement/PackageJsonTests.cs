/*
 * Composes PackageJsonService and PackageJsonModelFactory over an IWelmelinProject whose file
 * reads and writes go to one string field. Each test sets the file's text, drives the lifecycle or
 * the model, and checks what was saved or which change flags DependenciesChanged raised. Create
 * and Update on the lifecycle service read the file again and compare it with the previous read,
 * while the model's edits are written back with SaveAsync. Two tests build package-manager view
 * models on the same project, and one calls PluginMarketplaceService directly with a remote
 * service that fails once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.PackageManager;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.DependencyVariables;
using Telerik.BlackDragon.Common.Data.NativeScript;
using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.PackageManagement;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.PackageManagement
{
    /// <summary>
    /// The package.json of a project as the package service composes it: read through the project, edited and
    /// compared with the last read to tell what changed.
    /// </summary>
    public class PackageJsonTests
    {
        /// <summary>
        /// The file's text: reads return it and writes replace it, and null means no file, since
        /// Exists answers packageJson != null.
        /// </summary>
        private string packageJson;

        private readonly IWelmelinProject project;

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own container and composed
        /// parts.
        /// </summary>
        private readonly CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(PackageJsonService), typeof(PackageJsonModelFactory)));

        public PackageJsonTests()
        {
            var folder = FileSystemReference.CreateDirectory("/projects/shop");
            // GetProperty answers NativeScript for Framework, 2.0.0 for FrameworkVersion and null
            // for any other name; other members answer null.
            var metadata = Answers<IProjectMetadata>.With(call => call.MethodName == "GetProperty"
                ? ((string)call.GetArg(0) == "Framework" ? "NativeScript" : (string)call.GetArg(0) == "FrameworkVersion" ? "2.0.0" : null)
                : null);
            this.project = Answers<IWelmelinProject>.With(call =>
            {
                switch (call.MethodName)
                {
                    case "get_Metadata":
                        return metadata;
                    case "get_FileSystemReference":
                        return folder;
                    case "ReadFileAsync":
                        // Each read returns the field's current text, so assigning it between
                        // calls acts as an edit to the file.
                        return Task.FromResult<IFileContents>(new MemoryFileContents(this.packageJson));
                    case "WriteFileAsync":
                        // Takes the contents from the second argument and keeps them as the new
                        // text.
                        this.packageJson = ((IFileContents)call.GetArg(1)).AsString();
                        return Task.FromResult(0);
                    default:
                        return null;
                }
            });
            // Exports the container itself as ICompositionService for parts that import one.
            this.container.ComposeExportedValue<ICompositionService>(this.container);
            this.container.ComposeExportedValue(Answers<ILogger>.Nothing());
            this.container.ComposeExportedValue(Answers<IFileSystemService>.With(call => call.MethodName == "Exists" ? (this.packageJson != null) : null));
        }

        [Fact]
        public async Task EachReadTellsWhichDependenciesChanged()
        {
            var lifecycle = this.container.GetExportedValue<IPackageJsonLifecycleService>();
            var flags = new List<PackageJsonFlags>();
            this.container.GetExportedValue<IPackageJsonService>().DependenciesChanged += (sender, e) => flags.Add(e.Flags);

            this.packageJson = "{ \"dependencies\": { \"tns-core-modules\": \"2.0.0\", \"lodash\": \"4.0.0\" } }";
            await lifecycle.CreatePackageJsonModelAsync(this.project);
            this.packageJson = "{ \"dependencies\": { \"tns-core-modules\": \"2.1.0\", \"lodash\": \"4.0.0\" }, \"devDependencies\": { \"typescript\": \"2.0.0\" } }";
            await lifecycle.UpdatePackageJsonModelAsync(this.project);
            await lifecycle.UpdatePackageJsonModelAsync(this.project);
            this.packageJson = "{ \"dependencies\": { \"tns-core-modules\": \"2.1.0\" }, \"devDependencies\": { \"typescript\": \"2.0.0\" } }";
            await lifecycle.UpdatePackageJsonModelAsync(this.project);

            var all = PackageJsonFlags.DependenciesAdded | PackageJsonFlags.DependenciesRemoved | PackageJsonFlags.DependenciesVersionChanged;
            // Trace: creation with tns-core-modules and lodash counts as all three flags; the
            // first update moves tns-core-modules from 2.0.0 to 2.1.0 and adds typescript under
            // devDependencies, giving VersionChanged with Added; the second update reads the same
            // text and raises no event, which is why only three entries are expected; the last
            // drops lodash, giving Removed.
            Assert.Equal(new[] { all, PackageJsonFlags.DependenciesVersionChanged | PackageJsonFlags.DependenciesAdded, PackageJsonFlags.DependenciesRemoved }, flags.ToArray());
        }

        [Fact]
        public async Task ABrokenFileIsInvalidAndAFixedOneCountsAsAllChanged()
        {
            var lifecycle = this.container.GetExportedValue<IPackageJsonLifecycleService>();
            var flags = new List<PackageJsonFlags>();
            this.container.GetExportedValue<IPackageJsonService>().DependenciesChanged += (sender, e) => flags.Add(e.Flags);

            var all = PackageJsonFlags.DependenciesAdded | PackageJsonFlags.DependenciesRemoved | PackageJsonFlags.DependenciesVersionChanged;
            this.packageJson = "{ \"dependencies\": { \"lodash\": \"4.0.0\" } }";
            await lifecycle.CreatePackageJsonModelAsync(this.project);
            // Truncated JSON that can't be parsed.
            this.packageJson = "{ \"dependencies\": ";
            var broken = await lifecycle.UpdatePackageJsonModelAsync(this.project);
            this.packageJson = "{ \"dependencies\": { \"lodash\": \"4.0.0\" } }";
            await lifecycle.UpdatePackageJsonModelAsync(this.project);

            Assert.False(broken.IsValid);
            // Backslashes are turned to slashes so the path check also holds with Windows
            // separators.
            Assert.StartsWith("Error parsing /projects/shop/package.json", broken.ErrorMessage.Replace('\\', '/'));
            // Creation gives all flags, the broken read only Invalid, and the fixed read all flags
            // again even though its dependencies equal the last valid read.
            Assert.Equal(new[] { all, PackageJsonFlags.Invalid, all }, flags.ToArray());
        }

        [Fact]
        public async Task AnAddedPluginKeepsItsSetVariablesAndTakesTheDefaultsOfTheOthers()
        {
            // Existing variables: API_KEY empty, SENDER set, and OLD, which the plugin doesn't
            // name.
            this.packageJson = "{ \"dependencies\": { }, \"nativescript\": { \"nativescript-push-variables\": { \"API_KEY\": \"\", \"SENDER\": \"mine\", \"OLD\": \"x\" } } }";
            var model = await this.container.GetExportedValue<IPackageJsonService>().GetPackageJsonModelAsync(this.project);

            // The plugin's variables with their defaults; CHANNEL is new and its default is empty.
            var defaults = new DependencyVariables(new Dictionary<string, string> { { "API_KEY", "abc" }, { "SENDER", "default" }, { "CHANNEL", "" } });
            await model.AddDependency("nativescript-push", "1.0.0", defaults).SaveAsync();

            var saved = JObject.Parse(this.packageJson);
            Assert.Equal("1.0.0", (string)saved["dependencies"]["nativescript-push"]);
            // DeepEquals needs the exact object: the empty API_KEY took its default abc, SENDER
            // kept mine, CHANNEL was added empty, and OLD, which the defaults don't name, is gone.
            Assert.True(JToken.DeepEquals(
                JObject.Parse("{ \"API_KEY\": \"abc\", \"SENDER\": \"mine\", \"CHANNEL\": \"\" }"),
                saved["nativescript"]["nativescript-push-variables"]));
        }

        /// <summary>
        /// The NativeScript plugin marketplace tab of the package manager: the plugins package.json lists show as
        /// installed, and uninstalling one takes it out of the file.
        /// </summary>
        [Fact]
        public async Task UninstallingAMarketplacePluginRemovesItsDependency()
        {
            this.packageJson = "{ \"dependencies\": { \"nativescript-toast\": \"1.0.0\", \"lodash\": \"4.0.0\" } }";
            // The marketplace offers 1.2.0 as default while the file has 1.0.0.
            var tab = this.ComposeMarketplaceTab(new NativeScriptMarketplacePluginVersionsData
            {
                Identifier = "nativescript-toast",
                DefaultVersion = "1.2.0",
                Versions = new[]
                {
                    new NativeScriptMarketplacePluginData { Identifier = "nativescript-toast", Name = "Toast", Version = "1.2.0", Authors = new string[0], Variables = new string[0] },
                    new NativeScriptMarketplacePluginData { Identifier = "nativescript-toast", Name = "Toast", Version = "1.0.0", Authors = new string[0], Variables = new string[0] },
                },
            });
            await tab.SelectItemAsync("nativescript-toast");
            var plugin = tab.SelectedItem;
            // The installed version comes from package.json, not from the marketplace default.
            Assert.Equal("1.0.0", plugin.InstalledVersion);
            // Waits for work the selection started before uninstalling.
            await WhileBusy(tab);

            tab.UninstallPackageCommand.Execute();
            // The checks wait until IsBusy clears, for up to ten seconds.
            await WhileBusy(tab);

            Assert.False(tab.PackageUpdateFailed);
            Assert.Null(plugin.InstalledVersion);
            // The toast dependency has left the saved text while lodash stayed.
            Assert.DoesNotContain("nativescript-toast", this.packageJson);
            Assert.Contains("lodash", this.packageJson);
        }

        /// <summary>
        /// A package of the NPM tab: another version can be chosen while the registry cannot be reached. The test is
        /// synchronous, so that an error in the update the choice starts in the background fails it.
        /// </summary>
        [Fact]
        public void AVersionIsChosenWhileTheRegistryCannotBeReached()
        {
            this.packageJson = "{ \"dependencies\": { \"lodash\": \"4.0.0\" } }";
            // GetResult blocks here since the test is synchronous.
            var model = this.container.GetExportedValue<IPackageJsonService>().GetPackageJsonModelAsync(this.project).GetAwaiter().GetResult();
            // Every registry call fails as if offline.
            var registry = Answers<INpmRegistryService>.With(call => Task.FromException<NpmPackage>(new HttpRequestException("offline")));
            var package = new NpmPackageExtendedViewModel("lodash", "4.0.0", null, model, registry, Answers<INpmDownloadsService>.Nothing(), Answers<ILogger>.Nothing());

            package.Version = "4.1.0";

            // Setting the version must not throw, and the chosen value is kept.
            Assert.Equal("4.1.0", package.Version);
        }

        /// <summary>
        /// The plugin marketplace asks the server again after a lookup that failed.
        /// </summary>
        [Fact]
        public async Task AFailedMarketplaceLookupIsAskedAgain()
        {
            // Counts lookups; only the first one fails.
            var lookups = 0;
            var plugin = new NativeScriptMarketplacePluginVersionsData { Identifier = "nativescript-toast", Versions = new NativeScriptMarketplacePluginData[0] };
            var marketplace = new PluginMarketplaceService
            {
                RemotePluginsService = Answers<IRemotePluginsService>.With(call => ++lookups == 1
                    ? Task.FromException<IEnumerable<MarketplacePluginVersionsDataBase>>(new HttpRequestException("offline"))
                    : Task.FromResult<IEnumerable<MarketplacePluginVersionsDataBase>>(new[] { plugin })),
            };

            // The first call passes the HttpRequestException on to the caller.
            await Assert.ThrowsAsync<HttpRequestException>(() => marketplace.GetPluginsAsync(ProjectFramework.NativeScript, null));
            // The second call has to reach the remote service again; a failure kept from the first
            // call would throw here.
            var plugins = await marketplace.GetPluginsAsync(ProjectFramework.NativeScript, null);

            Assert.Equal(new[] { "nativescript-toast" }, plugins.Select(item => item.Identifier).ToArray());
        }

        /// <summary>
        /// Polls IsBusy every 10 ms for up to 10 seconds and then returns either way, so a tab that
        /// stays busy fails the later asserts instead of hanging.
        /// </summary>
        private static async Task WhileBusy(NativeScriptPluginMarketplaceTabViewModel tab)
        {
            var watch = Stopwatch.StartNew();
            while (tab.IsBusy && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                await Task.Delay(10);
            }
        }

        /// <summary>
        /// Adds the tab's imports to this test's container, with the marketplace answering every
        /// call with the given plugins and the registry with a null package, then fills the tab's
        /// imports with SatisfyImportsOnce.
        /// </summary>
        private NativeScriptPluginMarketplaceTabViewModel ComposeMarketplaceTab(params MarketplacePluginVersionsDataBase[] plugins)
        {
            this.container.ComposeExportedValue(Answers<IAnalyticsService>.Nothing());
            this.container.ComposeExportedValue(Answers<IMessageDisplayService>.Nothing());
            this.container.ComposeExportedValue(Answers<ISolutionExplorerSelectionService>.Nothing());
            this.container.ComposeExportedValue(Answers<INpmRegistryService>.With(call => Task.FromResult<NpmPackage>(null)));
            this.container.ComposeExportedValue(Answers<IPluginMarketplaceService>.With(call => Task.FromResult<IEnumerable<MarketplacePluginVersionsDataBase>>(plugins)));

            var tab = new ProjectMarketplaceTab(this.project);
            this.container.SatisfyImportsOnce(tab);
            return tab;
        }

        /// <summary>
        /// The tab on a given project in place of the one selected in Solution Explorer.
        /// </summary>
        private class ProjectMarketplaceTab : NativeScriptPluginMarketplaceTabViewModel
        {
            private readonly IWelmelinProject project;

            public ProjectMarketplaceTab(IWelmelinProject project)
            {
                this.project = project;
            }

            /// <summary>
            /// Fixes the project to the test's own, which the tab reads through ProjectNode.
            /// </summary>
            protected override IWelmelinProject ProjectNode => this.project;
        }
    }
}
