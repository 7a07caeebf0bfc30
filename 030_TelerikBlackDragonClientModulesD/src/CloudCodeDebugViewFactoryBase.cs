using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.DevTools;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator
{
    /// <summary>
    /// Default implementation of the <see cref="ICloudCodeDebugViewFactory"/>.
    /// </summary>
    public abstract class CloudCodeDebugViewFactoryBase : ICloudCodeDebugViewFactory, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Completed only once a WebBrowserBootstrapper import has arrived; Create awaits it, so
        /// without that import every Create call waits indefinitely.
        /// </summary>
        private readonly TaskCompletionSource compositionCompletionSource = new TaskCompletionSource();
        /// <summary>
        /// Lazy so resource extraction runs at most once per factory, on the first Create call, and
        /// every later call awaits the same task.
        /// </summary>
        private readonly Lazy<Task> boostrapTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudCodeDebugViewFactoryBase" /> class.
        /// </summary>
        public CloudCodeDebugViewFactoryBase()
        {
            // Nothing is extracted here; BootstrapCoreAsync runs only when the Lazy value is first
            // read in Create.
            this.boostrapTask = new Lazy<Task>(this.BootstrapCoreAsync);
        }

        /// <summary>
        /// Gets or sets <see cref="IWebBrowserBootstrapper"/> instance.
        /// This is a bootstrapping object that initialize WebBrowser specific components.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IWebBrowserBootstrapper WebBrowserBootstrapper { get; set; }

        /// <summary>
        /// Gets or sets <see cref="IFileSystemHelper"/> instance.
        /// </summary>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Gets or sets <see cref="ICloudCodeDebugViewModelFactory"/> instance.
        /// </summary>
        [Import]
        public ICloudCodeDebugViewModelFactory CloudCodeDebugViewModelFactory { get; set; }

        /// <summary>
        /// Called when the MEF import is satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // We explicitly wait WebBrowserBootstrapper import to be composed. It's not a strict dependency, we can work without this part.
            // In rare cases it can be composed with a short delay, that's why we actually need this hook.
            if (this.WebBrowserBootstrapper != null)
            {
                // OnImportsSatisfied can run again on recomposition, when the source is already
                // completed; TrySetResult leaves it as it is.
                this.compositionCompletionSource.TrySetResult();
            }
        }

        /// <inheritdoc/>
        public async Task<IDevToolsView> Create(string debugSessionSocketUrl)
        {
            // Must come before the bootstrapper call below, because WebBrowserBootstrapper is null
            // until this task completes.
            await this.compositionCompletionSource.Task;
            await this.WebBrowserBootstrapper.LoadWebBrowserAssembliesIfNeededAsync();

            // Resources are extracted before any view exists, so the view always finds them on
            // disk.
            await this.boostrapTask.Value;

            var viewModel = this.CloudCodeDebugViewModelFactory.Create(debugSessionSocketUrl);

            var debugView = this.CreateView();
            debugView.ViewModel = viewModel;

            // The view model lives exactly as long as the view; closing the view disposes it.
            EventHandler handleViewClosed = (sender, args) => viewModel.Dispose();
            // HandleOnce detaches the handler after its first run, so the view keeps no reference
            // to the view model and a second Closed event cannot dispose it twice.
            EventHelper.HandleOnce(
                handleViewClosed,
                (handler) => debugView.Closed += handler,
                (handler) => debugView.Closed -= handler);

            return debugView;
        }

        /// <summary>
        /// Gets <see cref="IDevToolsView"/> instance.
        /// </summary>
        /// <returns><see cref="IDevToolsView"/> instance.</returns>
        protected abstract IDevToolsView CreateView();

        /// <summary>
        /// Copies the "DevToolsResources" embedded resources of this assembly into the web browser
        /// deployment directory.
        /// </summary>
        private Task BootstrapCoreAsync()
        {
            var assembly = Assembly.GetExecutingAssembly();
            return assembly.ExtractResourcesAsync(WebBrowserResourcesHelper.DeploymentDirectory, "DevToolsResources", this.FileSystemHelper);
        }
    }
}
