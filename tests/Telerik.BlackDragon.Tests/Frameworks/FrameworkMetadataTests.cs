/*
 * Checks the NativeScript framework metadata service end to end against a local HTTP server that
 * answers the NativeScript metadata path with the JSON below and every other path with 404. The
 * constructor registers one configuration per framework, each pointing at a temp file named from
 * the shared localCopy prefix. The test finds the service by its TargetFramework export metadata,
 * updates it from the server, then checks the saved file and the version queries. Dispose stops
 * the server and deletes both possible files.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.Cordova;
using Telerik.BlackDragon.Client.Modules.NativeScript;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Tests.Account;
using Xunit;

namespace Telerik.BlackDragon.Tests.Frameworks
{
    /// <summary>
    /// The framework versions a project can move to come from the metadata the server publishes, kept in a local
    /// copy; the general page finds the metadata service of the project's framework by its tag.
    /// </summary>
    [Collection("ServiceLocator")]
    public class FrameworkMetadataTests : IDisposable
    {
        /// <summary>
        /// Version 1.7.0 sits in both lists and 1.5.0 only in the deprecated one, and the
        /// assertions lean on this: the minimum supported is 1.7.0, and a project on 1.5.0 is off
        /// the supported list.
        /// </summary>
        private const string Metadata =
            "{\"SupportedVersions\":[{\"major\":2,\"minor\":0,\"build\":0},{\"major\":1,\"minor\":7,\"build\":0}]," +
            "\"DeprecatedVersions\":[{\"major\":1,\"minor\":7,\"build\":0},{\"major\":1,\"minor\":5,\"build\":0}]}";

        /// <summary>
        /// Only the JSON path and URI are set per framework; the resources path and URI stay null.
        /// </summary>
        private class Configuration : IFrameworkConfiguration
        {
            public string LocalResourcesPath { get; set; }

            public string JsonLocalPath { get; set; }

            public Uri ResourcesRemoteUri { get; set; }

            public Uri JsonRemoteUri { get; set; }
        }

        /// <summary>
        /// xUnit builds a new instance for every test, so each run gets its own random temp prefix;
        /// appending a configuration name gives one file per framework, e.g. the prefix followed by
        /// NativeScriptFrameworkConfiguration.
        /// </summary>
        private readonly string localCopy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly LocalServer server;

        public FrameworkMetadataTests()
        {
            // The handler answers every request with the metadata text but gives status 200 only
            // for /metadata/nativescript.json, so the Cordova URL built below gets 404.
            this.server = new LocalServer(
                request => Tuple.Create(request.Url.AbsolutePath == "/metadata/nativescript.json" ? 200 : 404, Metadata),
                typeof(NativeScriptMetadataService),
                typeof(CordovaMetadataService),
                typeof(FileSystemHelper));
            foreach (var name in new[] { "NativeScriptFrameworkConfiguration", "CordovaFrameworkConfiguration" })
            {
                // The URL path comes from the export name: NativeScriptFrameworkConfiguration
                // loses its FrameworkConfiguration suffix and is lower-cased, giving
                // /metadata/nativescript.json, and the Cordova name gives /metadata/cordova.json.
                var configuration = new Configuration
                {
                    JsonLocalPath = this.localCopy + name,
                    JsonRemoteUri = new Uri(this.server.Address + "/metadata/" + name.Replace("FrameworkConfiguration", string.Empty).ToLowerInvariant() + ".json"),
                };
                // Each configuration is exported with its name as the contract name, so both share
                // the IFrameworkConfiguration type but stay apart.
                this.server.Container.ComposeExportedValue<IFrameworkConfiguration>(name, configuration);
            }

            // A null value still makes an export of the contract, so parts importing these
            // services compose with null instead of failing for want of an export.
            this.server.Container.ComposeExportedValue<IPackageJsonService>(null);
            this.server.Container.ComposeExportedValue<ILocalStorage>(null);
        }

        /// <summary>
        /// File.Delete does not throw for a file that does not exist, so a copy that was never
        /// written needs no check.
        /// </summary>
        public void Dispose()
        {
            this.server.Dispose();
            File.Delete(this.localCopy + "NativeScriptFrameworkConfiguration");
            File.Delete(this.localCopy + "CordovaFrameworkConfiguration");
        }

        [Fact]
        public async Task TheNativeScriptVersionsOfferedComeFromThePublishedMetadata()
        {
            // What the general page does to find the metadata of the project's framework.
            var service = (INativeScriptMetadataService)this.server.Container
                .GetExports<IFrameworkMetadataService, ITargetFrameworkMetadata>()
                .Single(export => export.Metadata.TargetFramework == ProjectFramework.NativeScript).Value;
            // Single has already thrown unless exactly one export carries NativeScript as its
            // target framework; the update then fetches the metadata from the local server.
            await LocalServer.Within(service.UpdateFrameworkMetadata());

            // The local copy holds the served text unchanged.
            Assert.Equal(Metadata, File.ReadAllText(this.localCopy + "NativeScriptFrameworkConfiguration"));
            Assert.Equal(new Version(1, 7, 0), service.GetMinimumSupportedVersion());

            // A project on a version that is still supported keeps the list as published; one on a version no longer
            // supported finds its own version added, marked as deprecated.
            Assert.Equal(new[] { "2.0.0", "1.7.0" }, service.GetSupportedVersions(new Version(1, 7, 0)).Select(version => version.DisplayName));
            // 1.5.0 is not among the supported versions, so it is appended after them with a
            // Deprecated suffix; 1.7.0 above is already listed and adds nothing.
            Assert.Equal(new[] { "2.0.0", "1.7.0", "1.5.0 - Deprecated" }, service.GetSupportedVersions(new Version(1, 5, 0)).Select(version => version.DisplayName));
            // Expected warning counts: one for 1.7.0, which is in both lists, two for 1.5.0, which
            // is only deprecated, and none for 2.0.0, which is only supported.
            Assert.Single(service.GetWarningsForCurrentVersion(new Version(1, 7, 0)));
            Assert.Equal(2, service.GetWarningsForCurrentVersion(new Version(1, 5, 0)).Count());
            Assert.Empty(service.GetWarningsForCurrentVersion(new Version(2, 0, 0)));
        }
    }
}
