/*
 * Exercises the IProjectMetadata extension methods for plugins, name, framework and configurations
 * over Metadata, an in-memory dictionary keyed by property name and configuration. The extensions
 * work only through GetProperty, SetProperty and Configurations, so the expected strings show how
 * they store lists and versions in plain properties. Add and remove calls are expected to write
 * per configuration, while reads fall back to the base value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Project;
using Xunit;

namespace Telerik.BlackDragon.Tests.Client
{
    public class ProjectMetadataTests
    {
        /// <summary>
        /// Project properties kept per build configuration, a null configuration being the base one.
        /// </summary>
        internal class Metadata : IProjectMetadata
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public Metadata(params string[] configurations)
            {
                this.Configurations = configurations;
            }

            public event EventHandler<MetadataPropertyChangedEventArgs> PropertyChanged;

            public IEnumerable<string> Configurations { get; private set; }

            public string GetProperty(string propertyName, string buildConfiguration = null)
            {
                string value;
                // The key is the name, a bar, then the configuration. A null configuration
                // concatenates as empty, so the base value of CorePlugins sits under
                // "CorePlugins|".
                return this.values.TryGetValue(propertyName + "|" + buildConfiguration, out value) ? value : null;
            }

            public void SetProperty(string propertyName, string propertyValue, string buildConfiguration = null)
            {
                this.values[propertyName + "|" + buildConfiguration] = propertyValue;
            }

            public void RemoveProperty(string propertyName)
            {
                // Only the base value is removed, and the per-configuration entries stay.
                this.values.Remove(propertyName + "|");
            }

            public void SuspendNotifications()
            {
            }

            public void ResumeNotifications()
            {
            }
        }

        [Fact]
        public void PluginsAreWrittenAndReadPerConfiguration()
        {
            var metadata = new Metadata("Debug", "Release");
            // The base list is separated by semicolons: a core plugin id followed by b.
            metadata.SetProperty("CorePlugins", "org.apache.cordova.core.camera;b");

            metadata.InstallPlugin("A", "Debug");
            metadata.InstallPlugin("com.x.maps@1.2.0", "Release");
            metadata.InstallPlugin("com.x.maps@1.10.0", "Debug");
            metadata.UninstallPlugin("b");

            // Only the two Debug installs appear, in install order. The 1.2.0 install went to the
            // Release value.
            Assert.Equal("A;com.x.maps@1.10.0", metadata.GetProperty("CorePlugins", "Debug"));
            // The lookup ignores case: "A" was installed and "a" is found.
            Assert.True(metadata.IsPluginInstalled("a", "Debug"));
            // The id stored with a ".core" segment is expected back without it, and b is gone
            // after UninstallPlugin.
            Assert.Equal(new[] { "org.apache.cordova.camera" }, metadata.GetInstalledPlugins().ToArray());
            Assert.Equal(new[] { "A", "org.apache.cordova.camera" }, metadata.GetInstalledCoreAndIntegratedPlugins().ToArray());
            // Marketplace plugins are stored as id@version and read back as a map from id to
            // version.
            Assert.Equal("1.10.0", metadata.GetInstalledMarketplacePlugins()["com.x.maps"]);
        }

        [Fact]
        public void NameTypeAndFrameworkAreReadFromTheirProperties()
        {
            var metadata = new Metadata();
            metadata.SetProjectName("Shop");
            // ProjectTypeGuids is a list separated by semicolons, and the framework is expected to
            // be found from the known guid even when it follows an unrelated one.
            metadata.SetProperty("ProjectTypeGuids", Guid.NewGuid() + ";" + ProjectTypeIdentifiers.NativeScriptProjectTypeGuid);

            Assert.Equal("Shop", metadata.GetProjectName());
            Assert.Equal(ProjectFramework.NativeScript, metadata.GetFramework());

            metadata.SetProperty("Framework", "Cordova");
            // Once it is set, the Framework property is expected to take precedence over the type
            // guids.
            Assert.Equal(ProjectFramework.Cordova, metadata.GetFramework());

            // With neither property set, GetFramework throws rather than returning a default.
            Assert.Throws<NotSupportedException>(() => new Metadata().GetFramework());
        }

        [Fact]
        public void ProjectsWithoutConfigurationsUseTheBuiltInOnes()
        {
            // With no configurations of its own, the project reports Debug and Release.
            Assert.Equal(new[] { "Debug", "Release" }, new Metadata().GetConfigurations().ToArray());
            // Names compare without case, so a lone "debug" does not count as custom.
            Assert.False(new Metadata("debug").HasCustomConfigurations());
            Assert.True(new Metadata("Debug", "Staging").HasCustomConfigurations());
            // The base configuration comes first as null, followed by the project's own
            // configurations.
            Assert.Equal(new string[] { null, "Staging" }, new Metadata("Staging").GetAllConfigurations().ToArray());
        }
    }
}
