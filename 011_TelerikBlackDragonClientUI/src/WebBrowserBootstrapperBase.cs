/*
 * Prepares the embedded web browser once per instance. The first call to
 * LoadWebBrowserAssembliesIfNeededAsync creates a task that extracts the browser binaries when the
 * package cache lacks them and then runs the subclass initialization; later calls get that same
 * task. Once MEF imports are satisfied, the class subscribes to application exit and calls
 * Terminate on exit only if bootstrapping has started.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Services;

    public interface IWebBrowserBootstrapper
    {
        Task LoadWebBrowserAssembliesIfNeededAsync();
    }

    public abstract class WebBrowserBootstrapperBase : IWebBrowserBootstrapper, IPartImportsSatisfiedNotification
    {
        protected const string WebBrowserPackageIdentifier = "WebBrowserPackage";

        private readonly Lazy<Task> boostrapTask;

        public WebBrowserBootstrapperBase()
        {
            // A Lazy in its default thread-safe mode runs BootstrapAsync at most once, even with
            // concurrent callers. A faulted task is kept as well, so a failed bootstrap is not
            // retried.
            this.boostrapTask = new Lazy<Task>(this.BootstrapAsync);
        }

        [Import]
        public Telerik.BlackDragon.Common.Helpers.IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public IApplicationService ApplicationService { get; set; }

        public void OnImportsSatisfied()
        {
            this.ApplicationService.Exited += this.OnApplicationServiceExited;
        }

        public Task LoadWebBrowserAssembliesIfNeededAsync()
        {
            return this.boostrapTask.Value;
        }

        private async Task BootstrapAsync()
        {
            await this.ExtractWebBrowserBinariesAsync();
            await InitializeAsync();
        }

        private async Task ExtractWebBrowserBinariesAsync()
        {
            if (!PackageCacheHelper.IsCached(WebBrowserPackageIdentifier))
            {
                PackageCacheHelper.PurgeCachePath(WebBrowserPackageIdentifier);
                await this.ExtractWebBrowserBinariesCoreAsync();
            }
        }

        private void OnApplicationServiceExited(object sender, ApplicationExitedEventArgs e)
        {
            // IsValueCreated becomes true as soon as the task exists, not when it finishes, so
            // Terminate can run while bootstrapping is still in progress.
            if (this.boostrapTask.IsValueCreated)
            {
                Terminate();
            }
        }

        protected abstract Task InitializeAsync();

        protected abstract Task ExtractWebBrowserBinariesCoreAsync();

        protected abstract void Terminate();
    }
}
