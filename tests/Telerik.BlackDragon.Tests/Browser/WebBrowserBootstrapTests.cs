/*
 * Runs the WebBrowser module's bootstrapper once against a fresh temporary package cache and
 * checks which browser files land there. A MEF container holds the bootstrapper and the parts it
 * imports, with answers built by Answers<T> for the application, progress monitor and task
 * descriptor, and ServiceLocator.Current points at that container for the run. Dispose puts the
 * earlier locator back and deletes the cache folder. The class joins the non-parallel
 * "Process-wide state" collection because the locator and PackageCacheHelper are static.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Browser
{
    /// <summary>
    /// The first use of the embedded browser unpacks the browser module's WebBrowser resources into the package
    /// cache (assemblies, locales, the subprocess) before the browser runtime starts.
    /// </summary>
    [Collection("Process-wide state")]
    public class WebBrowserBootstrapTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each run gets its own folder and never sees files
        /// that an earlier run unpacked.
        /// </summary>
        private readonly string cacheRoot = Path.Combine(Path.GetTempPath(), "wb-" + Guid.NewGuid().ToString("N"));
        private readonly IServiceLocator previousLocator = ServiceLocator.Current;

        public void Dispose()
        {
            ServiceLocator.Current = this.previousLocator;
            Directory.Delete(this.cacheRoot, true);
        }

        [Fact]
        public async Task TheBrowserFilesAreUnpackedIntoThePackageCache()
        {
            // The cache has to be initialized at the temporary root before the bootstrapper runs,
            // since the assertions expect the browser folder to lie under this root.
            PackageCacheHelper.Initialize(this.cacheRoot, "vse", true);
            var container = new CompositionContainer(new TypeCatalog(typeof(Telerik.BlackDragon.Client.Modules.WebBrowser.WebBrowserBootstrapper)));
            container.ComposeExportedValue(TaskScheduler.Default);
            // InlineContext runs posted callbacks on the posting thread, so work the bootstrapper
            // posts completes inside the awaited call.
            container.ComposeExportedValue<SynchronizationContext>(new InlineContext());
            container.ComposeExportedValue<IFileSystemHelper>(new FileSystemHelper());
            container.ComposeExportedValue(Answers<IApplicationService>.Nothing());
            IInteractiveTaskDescriptor descriptor = null;
            // The lambda reads the variable only when a call comes in, after the assignment. Any
            // call that returns IInteractiveTaskDescriptor therefore gets the descriptor itself,
            // and chained calls keep returning the same object, while other calls get null.
            descriptor = Answers<IInteractiveTaskDescriptor>.With(call => ((MethodInfo)call.MethodBase).ReturnType == typeof(IInteractiveTaskDescriptor) ? descriptor : null);
            // The progress monitor hands out that same descriptor for every call that returns
            // IInteractiveTaskDescriptor.
            container.ComposeExportedValue(Answers<IProgressMonitor>.With(call => ((MethodInfo)call.MethodBase).ReturnType == typeof(IInteractiveTaskDescriptor) ? descriptor : null));
            ServiceLocator.Current = new CompositionServiceLocator(container);

            await container.GetExportedValue<IWebBrowserBootstrapper>().LoadWebBrowserAssembliesIfNeededAsync();

            var browserFolder = WebBrowserResourcesHelper.DeploymentWebBrowserDirectory;
            Assert.StartsWith(this.cacheRoot, browserFolder);
            Assert.True(File.Exists(Path.Combine(browserFolder, "Telerik.BlackDragon.Client.Modules.WebBrowser.Subprocess.exe")));
            Assert.True(File.Exists(Path.Combine(browserFolder, "Xilium.CefGlue.dll")));
            Assert.True(Directory.Exists(Path.Combine(browserFolder, "locales")));
            Assert.True(PackageCacheHelper.IsCached("WebBrowserPackage"));
        }

        private class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }
    }
}
