/*
 * Tests two parts of the plugin integration. First, the two code snippet pages fill in the key
 * passed to OnNavigating. Second, the plugin view model provider is composed with MEF, and every
 * service it imports is a fake from Answers. The project has an obsolete plugin enabled, the
 * marketplace lists nothing, and the plugin must stay listed without an update. The Collection
 * attribute groups the class with other tests of that name, and xUnit runs those tests one after
 * another, not in parallel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Modules.Cordova;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;
using Telerik.BlackDragon.Client.Modules.Cordova.ViewModels;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Tests.Client;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.PackageManagement
{
    /// <summary>
    /// The last page of the plugin integration wizard: the code snippet is read from the template the module ships
    /// and carries the project key the wizard navigated with. The project's plugin list keeps the integrated plugins
    /// it has enabled.
    /// </summary>
    [Collection("Process-wide state")]
    public class PluginIntegrationTests
    {
        [Fact]
        public void TheSnippetPagesFillTheirTemplatesWithTheProjectKey()
        {
            var feedback = new AppFeedbackPluginIntegrationCodeSnippetPageViewModel();
            var analytics = new EqatecPluginIntegrationCodeSnippetPageViewModel();

            // Each page gets a different key, so one page's key cannot satisfy the other page's
            // assertion.
            feedback.OnNavigating("feedback-key");
            analytics.OnNavigating("analytics-key");

            // The key appears wrapped in single quotes in the filled snippet.
            Assert.Contains("'feedback-key'", feedback.CodeSnippet);
            Assert.Contains("'analytics-key'", analytics.CodeSnippet);
            // No unreplaced placeholder may remain in either snippet.
            Assert.DoesNotContain("{projectKey}", feedback.CodeSnippet + analytics.CodeSnippet);
        }

        [Fact]
        public async Task AnEnabledObsoletePluginWhoseReplacementTheMarketplaceDoesNotListStaysInTheList()
        {
            // The "N" format gives 32 hex digits without hyphens, so every run gets its own cache
            // folder.
            var cacheRoot = Path.Combine(Path.GetTempPath(), "pl-" + Guid.NewGuid().ToString("N"));
            PackageCacheHelper.Initialize(cacheRoot, "vse", true);
            try
            {
                // The provider is looked up by name rather than referenced by type.
                var provider = typeof(IPluginViewModelProvider).Assembly.GetType("Telerik.BlackDragon.Client.Modules.Cordova.ViewModels.PluginViewModelProvider");
                // The catalog holds only the provider, so each of its imports must be satisfied by
                // the values composed below.
                var container = new CompositionContainer(new TypeCatalog(provider));
                var obsoleted = new Dictionary<string, ObsoletedPluginData> { { "org.old", new ObsoletedPluginData { ObsoletedBy = "org.new" } } };
                // Each call on the metadata service returns a second fake. On that fake, only the
                // ObsoletedIntegratedPlugins getter answers, giving the map from org.old to
                // org.new; its other calls return null or the return type's default.
                container.ComposeExportedValue(Answers<ICordovaMetadataService>.With(call => Answers<ICordovaVersionsMetadata>.With(inner => inner.MethodName == "get_ObsoletedIntegratedPlugins" ? obsoleted : null)));
                // The remote service lists only org.old at version 1.0.0.
                container.ComposeExportedValue(Answers<IRemotePluginsService>.With(call => Task.FromResult<IEnumerable<CordovaPluginData>>(new[] { new CordovaPluginData { Identifier = "org.old", Version = "1.0.0", Name = "Old" } })));
                // The marketplace lists no plugins, so org.new cannot be found there.
                container.ComposeExportedValue(Answers<IPluginMarketplaceService>.With(call => Task.FromResult(Enumerable.Empty<MarketplacePluginVersionsDataBase>())));
                container.ComposeExportedValue(Answers<IFileEnumerationService>.With(call => Enumerable.Empty<FileSystemReference>()));
                container.ComposeExportedValue(Answers<IFileContentsProvider>.Nothing());
                container.ComposeExportedValue(Answers<ILogger>.Nothing());
                var metadata = new ProjectMetadataTests.Metadata("Debug", "Release");
                metadata.SetProperty("FrameworkVersion", "3.7.0");
                // The obsolete plugin is enabled in the Debug configuration only.
                metadata.InstallPlugin("org.old", "Debug");

                var plugins = await container.GetExportedValue<IPluginViewModelProvider>().GetPluginsAsync(metadata, new FileSystemReference(cacheRoot, FileSystemReferenceKind.Directory));

                var plugin = Assert.Single(plugins);
                Assert.Equal("org.old@1.0.0", plugin.ProjectKey);
                // No update is expected while the replacement is missing from the marketplace.
                Assert.False(plugin.HasUpdate);
            }
            finally
            {
                // The recursive delete also removes anything written under the cache root, and the
                // finally block runs it even when an assertion fails.
                Directory.Delete(cacheRoot, recursive: true);
            }
        }
    }
}
