/*
 * Adapts a web inspector Application to IInspectableApplication by keeping an observable list of
 * its web views. Each view the application reports as added is wrapped in a WebInspectorWebView,
 * and each reported removal drops the matching wrapper. Both kinds of change are posted to one
 * SynchronizationContext, so the collection behind Views changes only through that context, in
 * posting order.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    using System;
    using System.Linq;
    using System.Collections.ObjectModel;
    using Telerik.BlackDragon.Client.Mobile.WebInspector;
    using Telerik.BlackDragon.Common.Collections;
    using Telerik.BlackDragon.Common.ServiceLocation;
    using Telerik.BlackDragon.Client.ComponentModel;
    using iMobileDeviceSharp.WebInspectorRemote;
    using System.Threading;

    internal class WebInspectorApplication : IInspectableApplication
    {
        /// <summary>
        /// Resolved from the service locator on first use and shared by every instance, so the
        /// context must be registered before any web view event arrives.
        /// </summary>
        private static readonly Lazy<SynchronizationContext> mainThreadContext = new Lazy<SynchronizationContext>(() => ServiceLocator.Current.GetService<SynchronizationContext>());

        private readonly Application application;
        private readonly ObservableCollection<IRemoteDebuggable> views;

        public string Identifier 
        {
            get 
            { 
                return application.Identifier; 
            } 
        }

        public string DisplayName
        {
            get 
            { 
                return application.Name; 
            } 
        }

        public string ApplicationIdentifier
        {
            get
            {
                return application.ApplicationIdentifier;
            }
        }

        public IObservableEnumerable<IRemoteDebuggable> Views 
        { 
            get; 
            private set; 
        }

        internal WebInspectorApplication(Application application)
        {
            this.application = application;
            this.application.WebViewAdded += this.OnWebViewAdded;
            this.application.WebViewRemoved += this.OnWebViewRemoved;

            this.views = new ObservableCollection<IRemoteDebuggable>();
            // Views exposes the collection as an observable sequence, and only the posted
            // callbacks change the underlying collection.
            this.Views = this.views.ToObservableEnumerable<IRemoteDebuggable>();
        }

        private void OnWebViewAdded(object sender, WebViewEventArgs e)
        {
            // The wrapper is built on the event's thread; only the Add is posted.
            var view = new WebInspectorWebView(this.ApplicationIdentifier, e.WebView);
            mainThreadContext.Value.Post(() => this.views.Add(view));
        }

        private void OnWebViewRemoved(object sender, WebViewEventArgs e)
        {
            // The lookup and removal are posted to the main thread, so they run after any add
            // that was queued before them.
            mainThreadContext.Value.Post(() =>
            {
                // The cast holds because OnWebViewAdded adds only WebInspectorWebView items. The
                // match relies on WebInspectorWebView.Equals accepting the raw web view, and when
                // nothing matches, the collection is left unchanged.
                var view = this.views.Cast<WebInspectorWebView>().FirstOrDefault(v => v.Equals(e.WebView));
                if (view != null)
                {
                    this.views.Remove(view);
                }
            });
        }

        public void Dispose()
        {
        }
    }
}
