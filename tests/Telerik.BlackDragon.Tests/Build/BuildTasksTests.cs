/*
 * Runs three MSBuild tasks directly. Each runs against a MEF container that ServiceLocator.Current
 * points at, inside a fresh temporary project folder that is also made the current directory. The
 * constructor creates and enters that folder, and Dispose restores the directory and the locator
 * and then deletes the folder, so no test sees files or parts left by another. The tasks report
 * through RecordingBuildEngine, which keeps only warnings. The file also defines the "Process-wide
 * state" collection that the classes changing static or process state here join.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Build.Framework;
using TaskItem = Microsoft.Build.Utilities.TaskItem;
using Telerik.BlackDragon.Client.Build;
using Telerik.BlackDragon.Client.Build.Services;
using ILogger = Telerik.BlackDragon.Client.Logging.ILogger;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Projects;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Build
{
    /// <summary>
    /// Tests within one collection already run one after another. DisableParallelization also keeps
    /// this collection from running alongside any other, because the current directory and
    /// ServiceLocator.Current are shared by the whole process.
    /// </summary>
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
            // ReadProjectProperties is given no folder, so it can find .abproject only through the
            // current directory.
            Directory.SetCurrentDirectory(this.projectDirectory);
        }

        public void Dispose()
        {
            // The directory is left before it is deleted, since on Windows a process cannot remove
            // its own current directory.
            Directory.SetCurrentDirectory(this.previousDirectory);
            ServiceLocator.Current = this.previousLocator;
            Directory.Delete(this.projectDirectory, true);
        }

        [Fact]
        public void ReadProjectPropertiesTakesTheProjectFileFactoryFromTheServiceLocator()
        {
            File.WriteAllText(Path.Combine(this.projectDirectory, ".abproject"), "{ \"ProjectName\": \"Shop\", \"ProjectGuid\": \"5c1e\", \"AppIdentifier\": \"com.shop\" }");
            // Name and guid are expected from the base file, while AppIdentifier comes from the
            // Release file, which layers over the base one for the Release configuration.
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
            // With no locator, Execute is expected to return false and log exactly one warning
            // instead of throwing.
            ServiceLocator.Current = null;
            var engine = new RecordingBuildEngine();
            var task = new CheckProjectFileFormat { JsonProjectFileName = ".abproject", BuildEngine = engine };

            Assert.False(task.Execute());
            Assert.Equal(new[] { "Initialize failed. ServiceLocator should be initialized" }, engine.Warnings);
        }

        [Fact]
        public void PrepareBuildPacksTheProjectFilesThatAbIgnoreLeavesIn()
        {
            // The base .abignore drops *.log and the Release one drops debug.js, so of the four
            // files only app.js and index.html are expected in the package.
            File.WriteAllText(Path.Combine(this.projectDirectory, ".abignore"), "*.log\n");
            File.WriteAllText(Path.Combine(this.projectDirectory, ".release.abignore"), "debug.js\n");
            foreach (var name in new[] { "index.html", "app.js", "debug.js", "build.log" })
            {
                File.WriteAllText(Path.Combine(this.projectDirectory, name), name);
            }

            // The filter factory type is loaded by its assembly-qualified name with throwOnError
            // set to true, so a missing assembly fails here rather than passing a null type to the
            // catalog.
            var container = new CompositionContainer(new TypeCatalog(Type.GetType("Telerik.BlackDragon.Client.SelnoRex.Core.BuildPackageFilesFilterFactory, Telerik.BlackDragon.Client.SelnoRex.Core", true), typeof(FileSystemHelper), typeof(PatchUploadService)));
            container.ComposeExportedValue<ICompositionService>(container);
            // Each file's contents are read from the local disk at the path of the
            // FileSystemReference passed as the first argument.
            container.ComposeExportedValue(Answers<IFileContentsProvider>.With(call => Task.FromResult<IFileContents>(new LocalFileContents(((FileSystemReference)call.GetArg(0)).Path))));
            container.ComposeExportedValue(Answers<ILogger>.Nothing());
            container.ComposeExportedValue(Answers<Telerik.BlackDragon.Client.ServerClient.IHttpServiceContext>.Nothing());
            // get_IsAuthenticated is answered with true, and every other member call is answered
            // with the string "Tester".
            var user = Answers<IUser>.With(call => call.MethodName == "get_IsAuthenticated" ? true : "Tester");
            // The tasks import the signed-in service by its class (exported as itself too), not by its interface.
            var authentication = Answers<IAuthenticationService>.With(call => user);
            // The contract name and the type-identity metadata are both those of the
            // AuthenticationService class, which is what a MEF import of that class matches on.
            // The exported value is the IAuthenticationService answer, and each of its calls
            // returns the user.
            var contract = AttributedModelServices.GetContractName(typeof(AuthenticationService));
            var batch = new CompositionBatch();
            batch.AddExport(new Export(new ExportDefinition(contract, new Dictionary<string, object> { { CompositionConstants.ExportTypeIdentityMetadataName, contract } }), () => authentication));
            container.Compose(batch);
            ServiceLocator.Current = new CompositionServiceLocator(container);

            // InputFiles names files relative to ProjectDir, and OutputPath "bin" with ProjectName
            // "Shop" is expected to yield bin\Shop.zip under the project folder.
            var task = new PrepareBuild
            {
                BuildEngine = new RecordingBuildEngine(),
                InputFiles = new[] { "index.html", "app.js", "debug.js", "build.log" }.Select(name => (ITaskItem)new TaskItem(name)).ToArray(),
                ProjectDir = this.projectDirectory,
                ProjectName = "Shop",
                OutputPath = "bin",
                CompressionType = "DeflateLevel5",
                ProjectConfiguration = "Release",
                ProjectGuid = "5c1e"
            };

            Assert.True(task.Execute());
            Assert.Equal(Path.Combine(this.projectDirectory, "bin", "Shop.zip"), task.OutputFile);
            using (var package = ZipFile.OpenRead(task.OutputFile))
            {
                // The entry names are sorted before comparing, so the check does not depend on the
                // order in which the task writes them.
                Assert.Equal(new[] { "app.js", "index.html" }, package.Entries.Select(entry => entry.FullName).OrderBy(name => name).ToArray());
            }
        }

        /// <summary>
        /// Implements IBuildEngine only as far as logging needs: warnings are kept in order, all
        /// other events are dropped, and building another project reports false.
        /// </summary>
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
