using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.PackageManager;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.NativeScript;
using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.PackageManagement;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.PackageManagement
{
    /// <summary>
    /// The NativeScript plugin marketplace tab of the package manager, composed over the package.json service: the
    /// plugins the project's package.json lists show as installed, and uninstalling one takes it out of the file.
    /// </summary>
    public class PluginMarketplaceTests
    {
        private string packageJson = "{ \"dependencies\": { \"nativescript-toast\": \"1.0.0\", \"lodash\": \"4.0.0\" } }";

        [Fact]
        public async Task UninstallingAPluginRemovesItsDependency()
        {
            var tab = this.ComposeTab();
            await tab.SelectItemAsync("nativescript-toast");
            var plugin = tab.SelectedItem;
            Assert.Equal("1.0.0", plugin.InstalledVersion);
            await WhileBusy(tab);

            tab.UninstallPackageCommand.Execute();
            await WhileBusy(tab);

            Assert.False(tab.PackageUpdateFailed);
            Assert.Null(plugin.InstalledVersion);
            Assert.DoesNotContain("nativescript-toast", this.packageJson);
            Assert.Contains("lodash", this.packageJson);
        }

        private static async Task WhileBusy(NativeScriptPluginMarketplaceTabViewModel tab)
        {
            var watch = Stopwatch.StartNew();
            while (tab.IsBusy && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                await Task.Delay(10);
            }
        }

        private NativeScriptPluginMarketplaceTabViewModel ComposeTab()
        {
            var metadata = Answers<IProjectMetadata>.With(call => call.MethodName == "GetProperty"
                ? ((string)call.GetArg(0) == "Framework" ? "NativeScript" : (string)call.GetArg(0) == "FrameworkVersion" ? "2.0.0" : null)
                : null);
            var folder = FileSystemReference.CreateDirectory("/projects/toast");
            var project = Answers<IWelmelinProject>.With(call =>
            {
                switch (call.MethodName)
                {
                    case "get_Metadata":
                        return metadata;
                    case "get_FileSystemReference":
                        return folder;
                    case "ReadFileAsync":
                        return Task.FromResult<IFileContents>(new MemoryFileContents(this.packageJson));
                    case "WriteFileAsync":
                        this.packageJson = ((IFileContents)call.GetArg(1)).AsString();
                        return Task.FromResult(0);
                    default:
                        return null;
                }
            });
            var toast = new NativeScriptMarketplacePluginVersionsData
            {
                Identifier = "nativescript-toast",
                DefaultVersion = "1.2.0",
                Versions = new[]
                {
                    new NativeScriptMarketplacePluginData { Identifier = "nativescript-toast", Name = "Toast", Version = "1.2.0", Authors = new string[0], Variables = new string[0] },
                    new NativeScriptMarketplacePluginData { Identifier = "nativescript-toast", Name = "Toast", Version = "1.0.0", Authors = new string[0], Variables = new string[0] },
                },
            };

            var container = new CompositionContainer(new TypeCatalog(typeof(PackageJsonService), typeof(PackageJsonModelFactory)));
            container.ComposeExportedValue<ICompositionService>(container);
            container.ComposeExportedValue(Answers<ILogger>.Nothing());
            container.ComposeExportedValue(Answers<IAnalyticsService>.Nothing());
            container.ComposeExportedValue(Answers<IMessageDisplayService>.Nothing());
            container.ComposeExportedValue(Answers<ISolutionExplorerSelectionService>.Nothing());
            container.ComposeExportedValue(Answers<IFileSystemService>.With(call => call.MethodName == "Exists" ? (object)true : null));
            container.ComposeExportedValue(Answers<INpmRegistryService>.With(call => Task.FromResult<NpmPackage>(null)));
            container.ComposeExportedValue(Answers<IPluginMarketplaceService>.With(call => Task.FromResult<IEnumerable<MarketplacePluginVersionsDataBase>>(new[] { toast })));

            var tab = new ProjectTab(project);
            container.SatisfyImportsOnce(tab);
            return tab;
        }

        /// <summary>
        /// The tab on a given project in place of the one selected in Solution Explorer.
        /// </summary>
        private class ProjectTab : NativeScriptPluginMarketplaceTabViewModel
        {
            private readonly IWelmelinProject project;

            public ProjectTab(IWelmelinProject project)
            {
                this.project = project;
            }

            protected override IWelmelinProject ProjectNode => this.project;
        }
    }
}
