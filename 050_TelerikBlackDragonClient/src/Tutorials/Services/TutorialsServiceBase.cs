namespace Telerik.BlackDragon.Client.Tutorials.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Common.Helpers;
    using UI;
    using UI.Helpers;

    public abstract class TutorialsServiceBase : ITutorialsServiceBase, IPartImportsSatisfiedNotification
    {
        protected const string TutorialsLocationPrefix = "http://tutorials/";
        protected const string TutorialsDefaultFile = "index.html";

        protected const string TutorialsWebResourcesFolderName = "TutorialsWebApp";

        /// <summary>
        /// Lazy, so only the first caller starts creation, and every caller awaits the same task.
        /// </summary>
        private readonly Lazy<Task<IWebBrowser>> webViewTask;
        /// <summary>
        /// Completed once both browser imports are present; browser creation waits on it, so it
        /// stays pending until composition supplies them.
        /// </summary>
        private readonly TaskCompletionSource webBrowserBootstraperAndFactoryComposition;
        private readonly object locker = new object();
        private bool isWebViewLoaded;
        /// <summary>
        /// Set to null after the page loads, which tells ExecuteScript to run scripts directly.
        /// </summary>
        private ICollection<string> pendingScriptsToExecute;
        
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IWebBrowserBootstrapper WebBrowserBootstrapper { get; set; }

        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IWebBrowserFactory WebBrowserFactory { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        public string TutorialsWebResourcesBasePath { get; private set; }

        protected virtual string WebViewDefaultFile
        {
            get
            {
                return TutorialsDefaultFile;
            }
        }

        public TutorialsServiceBase()
        {
            this.pendingScriptsToExecute = new List<string>();
            this.webBrowserBootstraperAndFactoryComposition = new TaskCompletionSource();
#pragma warning disable VSTHRD011 // the browser is created once, on the first call
            this.webViewTask = new Lazy<Task<IWebBrowser>>(() => this.CreateWebViewAsync());
#pragma warning restore VSTHRD011
        }

        public void OnImportsSatisfied()
        {
            // Set only on the first call, so recomposition does not change the base path.
            if (this.TutorialsWebResourcesBasePath == null)
            {
                this.TutorialsWebResourcesBasePath = Path.Combine(this.SelnoRex.ExtensionRootFolder, TutorialsWebResourcesFolderName);
            }

            if (this.WebBrowserBootstrapper != null && this.WebBrowserFactory != null)
            {
                // OnImportsSatisfied may run again on recomposition; TrySetResult ignores every
                // completion after the first.
                this.webBrowserBootstraperAndFactoryComposition.TrySetResult();
            }
        }

        public async Task<IWebBrowser> GetWebViewAsync()
        {
            var webView = await this.webViewTask.Value.ConfigureAwait(false);
            return webView;
        }

        /// <summary>
        /// Awaiting the web view first means the first script sent also triggers browser creation.
        /// </summary>
        public async Task ExecuteScript(string script)
        {
            var webView = await this.GetWebViewAsync().ConfigureAwait(false);

            var shouldAddScriptToPending = false;
            lock (this.locker)
            {
                // Before load the list exists and the script is queued; after load the list is
                // null, so the script runs at once.
                shouldAddScriptToPending = !this.isWebViewLoaded && this.pendingScriptsToExecute != null;
                if (shouldAddScriptToPending)
                {
                    this.pendingScriptsToExecute.Add(script);
                }
            }

            if (!shouldAddScriptToPending)
            {
                webView.ExecuteScript(script);
            }
        }

        private async Task<IWebBrowser> CreateWebViewAsync()
        {
            await this.webBrowserBootstraperAndFactoryComposition.Task.ConfigureAwait(false);
            await this.WebBrowserBootstrapper.LoadWebBrowserAssembliesIfNeededAsync().ConfigureAwait(false);

            var webView = this.WebBrowserFactory.Create(TutorialsLocationPrefix + this.WebViewDefaultFile);

            webView.LoadCompleted += this.OnWebViewLoadCompleted;
            webView.RequestResource += this.OnWebViewRequestResource;

            return webView;
        }

        private void OnWebViewLoadCompleted(object sender, EventArgs e)
        {
            this.isWebViewLoaded = true;

            IEnumerable<string> pendingScriptsToExecute;
            lock (this.locker)
            {
                // The queue is copied and cleared under the lock, so every script lands either in
                // this snapshot or is run directly, never both.
                pendingScriptsToExecute = this.pendingScriptsToExecute?.ToArray() ?? Array.Empty<string>();
                this.pendingScriptsToExecute = null;
            }

            // The lazy task has already completed here, so the continuation gets the same browser
            // and replays the scripts in the order they were queued.
            this.GetWebViewAsync().ContinueWith(task => 
            {
                var webView = task.Result;

                foreach (var script in pendingScriptsToExecute)
                {
                    webView.ExecuteScript(script);
                }
            });
        }

        private void OnWebViewRequestResource(object sender, RequestResourceEventArgs e)
        {
            // Only tutorial URLs are answered; other URLs, and tutorial files that do not exist,
            // get no response from this handler.
            if (e.Url.StartsWith(TutorialsLocationPrefix))
            {
                var resourceNameWithoutQuery = ResourceNameHelper.TrimQuery(e.Url);

                var resourceName = resourceNameWithoutQuery.Substring(TutorialsLocationPrefix.Length);
                var resourcePath = Path.Combine(this.TutorialsWebResourcesBasePath, PathEx.Normalize(resourceName));

                if (this.FileSystemHelper.FileExists(resourcePath))
                {
                    var fileStream = this.FileSystemHelper.TryOpenFileForReading(resourcePath, 10);
                    // The MIME type is taken from the file extension of the query-free URL.
                    var mimeType = MimeTypeHelper.GetMimeType(Path.GetExtension(resourceNameWithoutQuery.Trim(Path.AltDirectorySeparatorChar)));
                    e.RespondWith(fileStream, mimeType);
                }
            }
        }
    }
}
