using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.PackageManager;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.PackageManagement
{
    /// <summary>
    /// When a project's package.json model is made, its dependencies are installed: npm runs in the project folder
    /// with the node tools first on its PATH, and what it writes goes to the package's npm output.
    /// </summary>
    public class NpmInstallerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "npm-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public async Task ANewModelInstallsTheDependenciesInTheProjectFolder()
        {
            var tools = Path.Combine(this.folder, "tools");
            var project = Path.Combine(this.folder, "shop");
            Directory.CreateDirectory(tools);
            Directory.CreateDirectory(project);
            var packageJson = "{ \"dependencies\": { \"tns-core-modules\": \"2.1.0\" } }";
            File.WriteAllText(Path.Combine(project, "package.json"), packageJson);
            var npm = Path.Combine(tools, "npm");
            File.WriteAllText(npm, "#!/bin/sh\necho \"$1 in $(pwd) with $(command -v node)\"\n");
            File.WriteAllText(Path.Combine(tools, "node"), "#!/bin/sh\n");
            Process.Start("chmod", "+x " + npm + " " + Path.Combine(tools, "node")).WaitForExit();

            var parts = typeof(FilteringDirectoryCatalog).Assembly;
            var catalog = new TypeCatalog(typeof(PackageJsonService), typeof(PackageJsonModelFactory),
                parts.GetType("Telerik.BlackDragon.Client.Mobile.Controllers.NpmInstallerController", true),
                parts.GetType("Telerik.BlackDragon.Client.Mobile.PackageManager.NpmInstallerService", true));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue<ICompositionService>(container);
                container.ComposeExportedValue(Answers<ILogger>.Nothing());
                container.ComposeExportedValue(Answers<IFileSystemService>.With(call => call.MethodName == "Exists" ? (object)true : null));
                container.ComposeExportedValue(Answers<INodeToolsBootstrapper>.With(call => call.MethodName == "GetToolPath" ? npm : tools));
                var output = new BlockingCollection<string>();
                container.GetExportedValue<INpmInstallerService>().NpmOutputReceived += (sender, e) => output.Add(e.Value);
                container.GetExportedValues<IController>();

                var shop = Answers<IWelmelinProject>.With(call =>
                    call.MethodName == "get_FileSystemReference" ? FileSystemReference.CreateDirectory(project)
                    : call.MethodName == "ReadFileAsync" ? Task.FromResult<IFileContents>(new MemoryFileContents(packageJson)) : null);
                await container.GetExportedValue<IPackageJsonLifecycleService>().CreatePackageJsonModelAsync(shop);

                var lines = output.GetConsumingEnumerable(new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token).Take(3).ToArray();
                Assert.Equal(new[] { "npm install in " + project, "install in " + project + " with " + Path.Combine(tools, "node"), "npm install exited with code 0" }, lines);
            }
        }
    }
}
