/*
 * Tests the JSON-backed project metadata against a throwaway folder. The constructor writes a base
 * .abproject and a Debug configuration file. Each test loads them through JsonProjectFileFactory
 * and WelmelinProjectMetadata.FromJsonProject, and Dispose deletes the folder. The first test
 * edits values while listening to PropertyChanged, saves, and reloads from disk to confirm that
 * the edits persisted. The second rewrites the base file with only a template name and reads the
 * framework version from that name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.Projects;
using Xunit;

namespace Telerik.BlackDragon.Tests.ProjectSystem
{
    /// <summary>
    /// The client project's metadata over its JSON project files (.abproject and one file per
    /// configuration): values read per configuration, lists kept as lists, and each change
    /// reported with its old and new text unless notifications are suspended.
    /// (The metadata over the MSBuild project file is not tested here: Mono's MSBuild evaluation
    /// does not read a project's properties.)
    /// </summary>
    public class ProjectMetadataTests : IDisposable
    {
        /// <summary>
        /// A random folder for each test instance, since xUnit builds a new instance for every
        /// test; Dispose removes it recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProjectMetadataTests()
        {
            Directory.CreateDirectory(this.folder);
            File.WriteAllText(Path.Combine(this.folder, ".abproject"), "{ \"FrameworkVersion\": \"3.5\", \"CorePlugins\": [ \"camera\", \"file\" ], \"AppIdentifier\": \"com.example.app\" }");
            // The Debug file overrides only AppIdentifier, so Configurations lists just Debug, and
            // a read without a configuration still returns the base value.
            File.WriteAllText(Path.Combine(this.folder, ".debug.abproject"), "{ \"AppIdentifier\": \"com.example.debug\" }");
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void JsonMetadataReadsPerConfigurationAndReportsChangesAsText()
        {
            var projectFile = JsonProjectFileFactory.Load(this.folder);
            var metadata = WelmelinProjectMetadata.FromJsonProject(projectFile);
            var changes = new List<string>();
            // Each change is flattened to Name[configuration]:old->new, so a change made without a
            // configuration shows as empty brackets.
            metadata.PropertyChanged += (sender, e) => changes.Add(e.PropertyName + "[" + e.BuildConfiguration + "]:" + e.OldValue + "->" + e.NewValue);

            Assert.Equal(new[] { "Debug" }, metadata.Configurations);
            Assert.Equal("com.example.debug", metadata.GetProperty("AppIdentifier", "Debug"));
            Assert.Equal("com.example.app", metadata.GetProperty("AppIdentifier"));
            // The JSON array ["camera", "file"] is read back as one semicolon-joined string.
            Assert.Equal("camera;file", metadata.GetProperty("CorePlugins"));

            metadata.SetProperty("CorePlugins", "camera;file;geolocation");
            metadata.SetProperty("AppIdentifier", "com.example.test", "Debug");
            // The FrameworkVersion change made while suspended raises no event, and resuming does
            // not replay it, so only two entries are recorded; the value is still written, as the
            // reload shows.
            metadata.SuspendNotifications();
            metadata.SetProperty("FrameworkVersion", "4.0");
            metadata.ResumeNotifications();

            Assert.Equal(new[] { "CorePlugins[]:camera;file->camera;file;geolocation", "AppIdentifier[Debug]:com.example.debug->com.example.test" }, changes);

            // Save writes the in-memory edits back to the files, and the reload builds fresh
            // objects, so the asserts below read what was stored.
            projectFile.Save();
            var reloaded = WelmelinProjectMetadata.FromJsonProject(JsonProjectFileFactory.Load(this.folder));
            Assert.Equal("4.0", reloaded.GetProperty("FrameworkVersion"));
            Assert.Equal("camera;file;geolocation", reloaded.GetProperty("CorePlugins"));
            Assert.Equal("com.example.test", reloaded.GetProperty("AppIdentifier", "Debug"));
        }

        [Fact]
        public void ACordovaTemplateAppNameGivesTheFrameworkVersion()
        {
            // Overwrites the constructor's base file; with no FrameworkVersion key, the version is
            // taken from TemplateAppName, here Cordova350 giving 3.5.0.
            File.WriteAllText(Path.Combine(this.folder, ".abproject"), "{ \"TemplateAppName\": \"Cordova350\" }");
            var metadata = WelmelinProjectMetadata.FromJsonProject(JsonProjectFileFactory.Load(this.folder));

            Assert.Equal(new Version(3, 5, 0), metadata.GetFrameworkVersion());
        }
    }
}
