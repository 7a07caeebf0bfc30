/*
 * Composes the transpiler service through MEF with a real file system helper and a logger fake,
 * then checks two things: an ES2015 class becomes script that a JavaScript context can run, and
 * input that does not parse throws and is logged once. The constructor first points the package
 * cache at a new temporary root. The test then unpacks the embedded DevTools resources, and the
 * finally block deletes both folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.DebugOnDevice;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Javascript;
using Xunit;

namespace Telerik.BlackDragon.Tests.Debugger
{
    /// <summary>
    /// Debugging on a device serves the app's ES2015 sources transpiled by the Babel that the
    /// debug-on-device resources ship.
    /// </summary>
    [Collection("Process-wide state")]
    public class TranspilerTests
    {
        /// <summary>
        /// A new GUID in the name gives each test instance its own cache folder, so repeated runs
        /// never reuse leftover files.
        /// </summary>
        private readonly string cacheRoot = Path.Combine(Path.GetTempPath(), "tr-" + Guid.NewGuid().ToString("N"));

        public TranspilerTests()
        {
            // Before the test's code is compiled, which reads the resources folder from the cache.
            PackageCacheHelper.Initialize(this.cacheRoot, "vse", true);
        }

        [Fact]
        public async Task AnEs2015ClassIsTranspiledToScriptThatRunsAsEs5AndCodeThatDoesNotParseIsAnError()
        {
            var resources = DebugOnDevicesBootstrapper.DebuggingResourcesFolderPath;
            // Unpacks the assembly's embedded DevToolsResources into the parent of the debugging
            // resources folder before any service is composed.
            await typeof(TranspilerService).Assembly.ExtractResourcesAsync(Path.GetDirectoryName(resources), "DevToolsResources", new FileSystemHelper());
            try
            {
                // The catalog holds only TranspilerService, so every import it has must be met by
                // the two values composed next, or composition fails.
                var container = new CompositionContainer(new TypeCatalog(typeof(TranspilerService)));
                container.ComposeExportedValue<IFileSystemHelper>(new FileSystemHelper());
                var logged = new List<object>();
                // Every logger call stores its first argument, whatever the method, so the list
                // counts calls of any kind and level.
                container.ComposeExportedValue(Answers<ILogger>.With(call => { logged.Add(call.GetArg(0)); return null; }));
                var transpiler = container.GetExportedValue<ITranspilerService>();

                string es5 = transpiler.TranspileJs("class Point { constructor(x) { this.x = x; } get twice() { return this.x * 2; } }");

                // Having no logged entries shows that the valid input went through without any
                // call to the logger.
                Assert.Empty(logged);
                Assert.DoesNotContain("class Point", es5);
                using (var context = new JavascriptContext())
                {
                    // The constructor gets 3 and twice returns 3 * 2 = 6, which the context hands
                    // back as a double.
                    Assert.Equal(6d, context.Run(es5 + "; new Point(3).twice"));
                }

                // The error is logged and reaches the caller, which would otherwise keep an empty script.
                Assert.ThrowsAny<JavascriptException>(() => transpiler.TranspileJs("class {"));
                // Exactly one logger call is made for the failed input, on top of none before it.
                Assert.Single(logged);
            }
            finally
            {
                // Both folders are removed even when an assertion above fails.
                Directory.Delete(resources, recursive: true);
                Directory.Delete(this.cacheRoot, recursive: true);
            }
        }
    }
}
