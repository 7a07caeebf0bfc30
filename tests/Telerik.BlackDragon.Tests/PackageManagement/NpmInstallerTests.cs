/*
 * Runs the npm installer parts against a shell script named npm placed first on PATH, so the
 * expected output can be traced exactly. The package.json model is created, a dependency is added
 * and saved, and the model is updated; the test expects one install after creation and one after
 * the update, with their lines coming through NpmOutputReceived. PATH is changed process-wide and
 * restored in Dispose, where the temporary folder is also deleted. A second test checks that
 * ProcessService.RunProcess stops a process that outlives its timeout.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.PackageManager;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.PackageManagement
{
    /// <summary>
    /// When a project's package.json model is made, and when a read finds a dependency added, its dependencies are
    /// installed: npm runs in the project folder with the node tools (the folder on PATH holding node) first on its
    /// PATH, and what it writes goes to the package's npm output.
    /// </summary>
    [Collection("Process-wide state")]
    public class NpmInstallerTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance, so runs don't share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "npm-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// PATH as it was before the test, restored in Dispose.
        /// </summary>
        private readonly string path = Environment.GetEnvironmentVariable("PATH");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", this.path);
            // Delete throws if the folder is missing, which is why each test creates it.
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public async Task ANamedPackageInstallsItsDependenciesWhenItsModelIsMadeAndWhenOneIsAdded()
        {
            var tools = Path.Combine(this.folder, "tools");
            var project = Path.Combine(this.folder, "shop");
            Directory.CreateDirectory(tools);
            Directory.CreateDirectory(project);
            var packageJson = "{ \"name\": \"shop\", \"version\": \"1.0.0\", \"dependencies\": { \"tns-core-modules\": \"2.1.0\" } }";
            File.WriteAllText(Path.Combine(project, "package.json"), packageJson);
            var npm = Path.Combine(tools, "npm");
            // The script prints its first argument, its working folder and the node that PATH
            // finds, so the output shows where and how npm was run.
            File.WriteAllText(npm, "#!/bin/sh\necho \"$1 in $(pwd) with $(command -v node)\"\n");
            File.WriteAllText(Path.Combine(tools, "node"), "#!/bin/sh\n");
            // Needs a Unix-like system with chmod and sh; without the execute bit the scripts
            // can't start.
            Process.Start("chmod", "+x " + npm + " " + Path.Combine(tools, "node")).WaitForExit();
            // Prepending tools makes this npm and node the first ones found.
            Environment.SetEnvironmentVariable("PATH", tools + Path.PathSeparator + this.path);

            var parts = typeof(FilteringDirectoryCatalog).Assembly;
            var catalog = new TypeCatalog(typeof(PackageJsonService), typeof(PackageJsonModelFactory),
                parts.GetType("Telerik.BlackDragon.Client.Mobile.Controllers.NpmInstallerController", true),
                parts.GetType("Telerik.BlackDragon.Client.Mobile.PackageManager.NpmInstallerService", true),
                parts.GetType("Telerik.BlackDragon.Client.Mobile.PackageManager.NodeToolsBootstrapper", true));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue<ICompositionService>(container);
                container.ComposeExportedValue(Answers<ILogger>.Nothing());
                // Exists answers true for any path; every other call answers null.
                container.ComposeExportedValue(Answers<IFileSystemService>.With(call => call.MethodName == "Exists" ? true : null));
                var output = new BlockingCollection<string>();
                // Subscribed before anything can start an install, so no line is lost.
                container.GetExportedValue<INpmInstallerService>().NpmOutputReceived += (sender, e) => output.Add(e.Value);
                // Enumerating the exports creates the controllers; nothing else in the test asks
                // for them.
                container.GetExportedValues<IController>();

                var shop = Answers<IWelmelinProject>.With(call =>
                {
                    switch (call.MethodName)
                    {
                        case "get_FileSystemReference":
                            return FileSystemReference.CreateDirectory(project);
                        case "ReadFileAsync":
                            return Task.FromResult<IFileContents>(new MemoryFileContents(packageJson));
                        case "WriteFileAsync":
                            // Saves land in packageJson, so later reads see the added dependency.
                            packageJson = ((IFileContents)call.GetArg(1)).AsString();
                            return Task.FromResult(0);
                        default:
                            return null;
                    }
                });
                var lifecycle = container.GetExportedValue<IPackageJsonLifecycleService>();
                await lifecycle.CreatePackageJsonModelAsync(shop);
                var model = await container.GetExportedValue<IPackageJsonService>().GetPackageJsonModelAsync(shop);
                await model.AddDependency("lodash", "4.0.0", null).SaveAsync();
                await lifecycle.UpdatePackageJsonModelAsync(shop);

                // Waits up to 20 seconds for six lines; if fewer arrive, the token cancels and the
                // enumeration throws OperationCanceledException.
                var lines = output.GetConsumingEnumerable(new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token).Take(6).ToArray();
                // Expected for each install: given the argument install, the script echoes
                // "install in <project> with <tools>/node", which falls between a start line and
                // an exit-code line.
                var install = new[] { "npm install in " + project, "install in " + project + " with " + Path.Combine(tools, "node"), "npm install exited with code 0" };
                // Two installs, one after creation and one after the added dependency, in that
                // order.
                Assert.Equal(install.Concat(install), lines);
                // Saving kept name and version and wrote the new dependency.
                var saved = JObject.Parse(packageJson);
                Assert.Equal("shop", (string)saved["name"]);
                Assert.Equal("1.0.0", (string)saved["version"]);
                Assert.Equal("4.0.0", (string)saved["dependencies"]["lodash"]);
            }
        }

        [Fact]
        public void AToolStillRunningAtItsTimeoutIsStoppedAndReportsAFailedExit()
        {
            Directory.CreateDirectory(this.folder);
            var start = new ProcessStartInfo("sleep", "30") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };

            // With a 200 ms limit, sleep 30 is still running, so the result must be non-zero.
            Assert.NotEqual(0, new ProcessService().RunProcess(start, 200));
        }
    }
}
