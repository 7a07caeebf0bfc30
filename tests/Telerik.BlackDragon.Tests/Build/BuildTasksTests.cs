using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using Microsoft.Build.Framework;
using Telerik.BlackDragon.Client.Build;
using Telerik.BlackDragon.Common.Projects;
using Telerik.BlackDragon.Common.ServiceLocation;
using Xunit;

namespace Telerik.BlackDragon.Tests.Build
{
    [CollectionDefinition("Process-wide state", DisableParallelization = true)]
    public class ProcessWideStateCollection
    {
    }

    /// <summary>
    /// The MSBuild tasks run in the project folder and take their parts from ServiceLocator.Current, which the
    /// package's bootstrapper sets over its container.
    /// </summary>
    [Collection("Process-wide state")]
    public class BuildTasksTests : IDisposable
    {
        private readonly string projectDirectory = Path.Combine(Path.GetTempPath(), "bt-" + Guid.NewGuid().ToString("N"));
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        private readonly IServiceLocator previousLocator = ServiceLocator.Current;

        public BuildTasksTests()
        {
            Directory.CreateDirectory(this.projectDirectory);
            Directory.SetCurrentDirectory(this.projectDirectory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(this.previousDirectory);
            ServiceLocator.Current = this.previousLocator;
            Directory.Delete(this.projectDirectory, true);
        }

        [Fact]
        public void ReadProjectPropertiesTakesTheProjectFileFactoryFromTheServiceLocator()
        {
            File.WriteAllText(Path.Combine(this.projectDirectory, ".abproject"), "{ \"ProjectName\": \"Shop\", \"ProjectGuid\": \"5c1e\", \"AppIdentifier\": \"com.shop\" }");
            File.WriteAllText(Path.Combine(this.projectDirectory, ".release.abproject"), "{ \"AppIdentifier\": \"com.shop.release\" }");

            // As the package bootstrapper composes it.
            var container = new CompositionContainer();
            container.ComposeExportedValue<ICompositionService>(container);
            container.ComposeExportedValue<IJsonProjectFileFactory>(new JsonProjectFileFactory(null));
            ServiceLocator.Current = new CompositionServiceLocator(container);

            var task = new ReadProjectProperties { ProjectConfiguration = "Release", BuildEngine = new RecordingBuildEngine() };

            Assert.True(task.Execute());
            Assert.Equal("Shop", task.ProjectName);
            Assert.Equal("5c1e", task.ProjectGuid);
            Assert.Equal("com.shop.release", task.AppIdentifier);
        }

        [Fact]
        public void WithoutAServiceLocatorATaskWarnsAndFails()
        {
            ServiceLocator.Current = null;
            var engine = new RecordingBuildEngine();
            var task = new CheckProjectFileFormat { JsonProjectFileName = ".abproject", BuildEngine = engine };

            Assert.False(task.Execute());
            Assert.Equal(new[] { "Initialize failed. ServiceLocator should be initialized" }, engine.Warnings);
        }

        private class RecordingBuildEngine : IBuildEngine
        {
            public List<string> Warnings { get; } = new List<string>();

            public bool ContinueOnError => false;

            public int LineNumberOfTaskNode => 0;

            public int ColumnNumberOfTaskNode => 0;

            public string ProjectFileOfTaskNode => "test.proj";

            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => false;

            public void LogCustomEvent(CustomBuildEventArgs e)
            {
            }

            public void LogErrorEvent(BuildErrorEventArgs e)
            {
            }

            public void LogMessageEvent(BuildMessageEventArgs e)
            {
            }

            public void LogWarningEvent(BuildWarningEventArgs e) => this.Warnings.Add(e.Message);
        }
    }
}
