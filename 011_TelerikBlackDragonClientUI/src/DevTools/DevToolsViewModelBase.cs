namespace Telerik.BlackDragon.Client.UI.DevTools
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;

    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common.Helpers;

    /// <summary>
    /// The base for DevTools view models.
    /// </summary>
    public abstract class DevToolsViewModelBase : DelayBusyViewModel, IDisposable
    {
        /// <summary>
        /// A format string; the placeholder receives the query part of the inspector address.
        /// </summary>
        protected const string DevToolsRequestAddress = "chrome-devtools://devtools/inspector.html?{0}";
        private string title;
        private object content;

        /// <summary>
        /// Gets or sets the web browser factory.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IWebBrowserFactory WebBrowserFactory { get; set; }

        /// <summary>
        /// Gets or sets the file system helper for accessing the file system.
        /// </summary>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Gets or sets the title of the DevTools view.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Gets or sets the actual visual content of the DevTools view.
        /// </summary>
        public object Content
        {
            get
            {
                return this.content;
            }

            set
            {
                if (this.content != value)
                {
                    this.content = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// Gets the web browser used for displaying the DevTools UI.
        /// </summary>
        protected IWebBrowser WebView { get; set; }

        /// <summary>
        /// Gets a value indicating whether the web view has completed loading.
        /// </summary>
        protected bool IsWebViewLoadCompleted { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevToolsViewModelBase" /> class.
        /// </summary>
        public DevToolsViewModelBase()
        {
            // Because of the throttle, the initial busy indication shows only if loading takes
            // more than a second.
            this.SetBusyIndication(null);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public override void Dispose()
        {
            // The throttled subscription is disposed first, so no pending busy state is applied
            // after the view is torn down.
            base.Dispose();

            if (this.WebView != null)
            {
                // Detached before disposal so a late load event cannot reach this instance.
                this.WebView.LoadCompleted -= this.OnWebViewLoadCompleted;
                this.WebView.Dispose();
                this.WebView = null;
            }
        }

        /// <summary>
        /// Initializes the <see cref="WebView" /> for the current value of the <see cref="DevToolsViewModelBase.WebBrowserFactory" />
        /// </summary>
        /// <param name="location">The location to open in the web view.</param>
        protected void InitializeWebView(string location)
        {
            // Throws if no factory was imported, since the import allows a default of null.
            // Calling this twice replaces WebView without disposing the previous one.
            this.WebView = this.WebBrowserFactory.Create(location);
            this.Content = this.WebView.Element;
            // Subscribed after Content is set, so the view is shown before load completion can
            // clear the busy state.
            this.WebView.LoadCompleted += this.OnWebViewLoadCompleted;
        }

        /// <summary>
        /// Loads and returns the content of a file from the DevTools resources directory.
        /// </summary>
        /// <param name="fileName">Name of the file to load.</param>
        /// <returns>
        /// Content of the file.
        /// </returns>
        protected string GetFileContent(string fileName)
        {              
            // Resources are read from a DevToolsResources folder under the deployment directory,
            // not from the current directory.
            var resourcesPath = Path.Combine(WebBrowserResourcesHelper.DeploymentDirectory, "DevToolsResources");
            var path = Path.Combine(resourcesPath, fileName);

            var result = this.FileSystemHelper.ReadFileAsText(path);

            return result;
        }

        private void OnWebViewLoadCompleted(object sender, LoadEventArgs e)
        {
            // The clear request is throttled too, so IsWebViewLoadCompleted becomes true about a
            // second before the busy indicator clears.
            this.ClearBusyIndication();
            this.IsWebViewLoadCompleted = true;
        }
    }
}
