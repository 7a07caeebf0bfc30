/*
 * Holds one page's identifier, title and URL, built from a listing dictionary and refreshed by
 * Update, which raises Updated on each call. Opening a connection passes the page identifier to
 * the callback given at construction, so the creator of the view does the socket setup.
 * WebViewEventArgs carries a view for events about it.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.WebInspectorRemote
{
    /// <summary>
    /// One inspectable page of an application, kept up to date from the listing updates.
    /// </summary>
    public class WebView
    {
        private readonly Func<short, Task<WebSocketProxy>> requestSocketSetup;

        public event EventHandler Updated;

        public short Identifier { get; private set; }

        public string Title { get; private set; }

        public string Location { get; private set; }

        internal WebView(IDictionary viewData, Func<short, Task<WebSocketProxy>> requestSocketSetup)
        {
            this.requestSocketSetup = requestSocketSetup;
            // The value must be a boxed short, or the unboxing cast throws; the identifier never
            // changes after this.
            this.Identifier = (short)viewData[WebInspectorClient.Constants.PageIdentifier];
            this.Update(viewData);
        }

        /// <summary>
        /// Opens an inspector socket to this page.
        /// </summary>
        public Task<WebSocketProxy> OpenConnectionAsync()
        {
            return this.requestSocketSetup(this.Identifier);
        }

        internal void Update(IDictionary viewData)
        {
            // The as casts give null for a missing or non-string title or URL instead of throwing.
            this.Title = viewData[WebInspectorClient.Constants.Title] as string;
            this.Location = viewData[WebInspectorClient.Constants.Url] as string;
            this.Updated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class WebViewEventArgs : EventArgs
    {
        public WebView WebView { get; private set; }

        internal WebViewEventArgs(WebView webView)
        {
            this.WebView = webView;
        }
    }
}
