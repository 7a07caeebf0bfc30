/*
 * Tracks the web views of one inspected application, keyed by page identifier. Update takes a
 * listing dictionary and ignores it unless some view has a non-blank URL. Otherwise it adds new
 * views and raises WebViewAdded, refreshes existing ones, and drops views missing from the
 * listing, raising WebViewRemoved. Each WebView gets RequestSocketSetupAsync, which calls the
 * connection factory with the current InspectorIdentifier, so socket requests use the identifier
 * from the latest accepted update.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.WebInspectorRemote
{
    public class Application : IEquatable<Application>
    {
        private readonly ConcurrentDictionary<short, WebView> webViews;
        private readonly Func<string, short, Task<WebSocketProxy>> connectionFactory;

        public event EventHandler<WebViewEventArgs> WebViewAdded;
        public event EventHandler<WebViewEventArgs> WebViewRemoved;

        public string Identifier { get; private set; }

        public string InspectorIdentifier { get; private set; }

        public string Name { get; private set; }

        public string ApplicationIdentifier { get; private set; }

        public IEnumerable<WebView> WebViews => this.webViews.Values;

        internal Application(string identifier, string applicationName, string applicationIdentifier, Func<string, short, Task<WebSocketProxy>> connectionFactory)
        {
            this.Identifier = identifier;
            // InspectorIdentifier starts equal to Identifier and is later replaced by each
            // accepted Update, while Equals keeps comparing Identifier only.
            this.InspectorIdentifier = identifier;
            this.Name = applicationName;
            this.ApplicationIdentifier = applicationIdentifier;
            this.connectionFactory = connectionFactory;
            this.webViews = new ConcurrentDictionary<short, WebView>();
        }

        public bool Equals(Application other)
        {
            // Identity is the ordinal, case-sensitive Identifier, so two instances with different
            // names or inspector identifiers but the same Identifier are equal.
            return other != null && this.Identifier.Equals(other.Identifier, StringComparison.Ordinal);
        }

        internal void Update(IDictionary arguments)
        {
            IDictionary viewListing = (IDictionary)arguments["WIRListingKey"];

            // Listing updates without any view that has a URL don't correspond to web views,
            // so they are ignored.
            if (!this.CheckIfListingContainsAnyViewWithUrl(viewListing))
            {
                return;
            }

            // Stored before any view is created or updated, so sockets requested by views
            // afterwards go through the factory with this new identifier.
            this.InspectorIdentifier = (string)arguments["WIRApplicationIdentifierKey"];

            var activeViewIdentifiers = new List<short>();

            foreach (IDictionary viewData in viewListing.Values)
            {
                var identifier = (short)viewData["WIRPageIdentifierKey"];
                activeViewIdentifiers.Add(identifier);

                // Unknown page identifiers build a WebView and raise WebViewAdded from the add
                // delegate; known ones are updated in place and no event is raised.
                this.webViews.AddOrUpdate(identifier,
                    key =>
                    {
                        WebView view = new WebView(viewData, this.RequestSocketSetupAsync);
                        this.RaiseWebViewAdded(view);
                        return view;
                    },
                    (key, view) =>
                    {
                        view.Update(viewData);
                        return view;
                    });
            }

            // For example, if views 1, 2 and 3 are held and the listing has 2, 3 and 4, then 4 was
            // added above and 1 is removed here.
            foreach (short removedWebViewIdentifier in this.webViews.Keys.Except(activeViewIdentifiers).ToArray())
            {
                this.RemoveWebView(removedWebViewIdentifier);
            }
        }

        private Task<WebSocketProxy> RequestSocketSetupAsync(short pageIdentifier)
        {
            return this.connectionFactory(this.InspectorIdentifier, pageIdentifier);
        }

        private void RaiseWebViewAdded(WebView view)
        {
            WebViewAdded?.Invoke(this, new WebViewEventArgs(view));
        }

        private void RemoveWebView(short key)
        {
            WebView webView;

            // The removed event is raised only when this call actually took the entry out of the
            // dictionary.
            if (this.webViews.TryRemove(key, out webView))
            {
                this.RaiseWebViewRemoved(webView);
            }
        }

        private bool CheckIfListingContainsAnyViewWithUrl(IDictionary listing)
        {
            var views = listing.Values.OfType<IDictionary>();
            // A view whose URL is null, empty or only whitespace does not count, so a listing of
            // only such views is skipped.
            return views.Any(viewData => !string.IsNullOrWhiteSpace((string)viewData["WIRURLKey"]));
        }

        private void RaiseWebViewRemoved(WebView webView)
        {
            WebViewRemoved?.Invoke(this, new WebViewEventArgs(webView));
        }
    }
}
