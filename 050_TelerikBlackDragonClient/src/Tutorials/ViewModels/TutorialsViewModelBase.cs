/*
 * Base view model that hosts a web view for the tutorials page and exposes native bridge objects
 * to its script. After the imports are set, it subscribes to the lifecycle bridge's AppReady event
 * and starts loading the web view. Loading gets the view from the derived class, registers the
 * bridges, and only then publishes the view's element through Content. The model stays busy from
 * construction until the page raises AppReady.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Tutorials.NativeJsBridges;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Tutorials.ViewModels
{
    public abstract class TutorialsViewModelBase : BusyViewModel, IPartImportsSatisfiedNotification
    {
        private IWebBrowser webView;

        private object content;

        protected abstract Task<IWebBrowser> GetWebViewAsync();

        [Import]
        public LifeCycleBridge LifeCycleBridge { get; set; }

        [Import]
        public AnalyticsBridge AnalyticsBridge { get; set; }

        [Import]
        public OverlaysBridge OverlaysBridge { get; set; }

        public object Content
        {
            get { return this.content; }
            set
            {
                if (this.content != value)
                {
                    this.content = value;
                    this.RaisePropertyChanged(() => this.Content);
                }
            }
        }

        public TutorialsViewModelBase()
        {
            // Cleared only by OnLifeCycleBridgeAppReady, so the busy state lasts until the page
            // reports ready.
            this.IsBusy = true;
        }

        public virtual void OnImportsSatisfied()
        {
            this.LifeCycleBridge.AppReady += OnLifeCycleBridgeAppReady;
            // Subscribing first means an AppReady raised while the view is still loading is not
            // missed; the returned task is not awaited.
            this.InitializeWebViewAsync();
        }

        /// <summary>
        /// Uses the webView field, so it must run only after InitializeWebViewAsync has assigned
        /// it.
        /// </summary>
        protected void RegisterNativeJsBridge(string bridgeName, object bridge)
        {
            this.webView.RegisterJsObject(bridgeName, bridge);
        }

        protected virtual void RegisterNativeJsBridges()
        {
            this.RegisterNativeJsBridge("ICE_LifeCycleBridge", this.LifeCycleBridge);
            this.RegisterNativeJsBridge("ICE_AnalyticsBridge", this.AnalyticsBridge);
            this.RegisterNativeJsBridge("ICE_OverlaysBridge", this.OverlaysBridge);
        }

        private async Task InitializeWebViewAsync()
        {
            this.webView = await this.GetWebViewAsync();

            // Registered before Content is set, so the bridges exist before the element is shown.
            this.RegisterNativeJsBridges();

            this.Content = this.webView.Element;
        }

        private void OnLifeCycleBridgeAppReady(object sender, System.EventArgs e)
        {
            this.IsBusy = false;
        }
    }
}
