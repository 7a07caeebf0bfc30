using System;
using Telerik.Windows.Controls.Map.WPFBingSearchService;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a provider that abstracts the searching API calls.
    /// </summary>
    public abstract class SearchProviderBase : ISearchProvider
    {
        /// <summary>
        /// Occurs after search was completed..
        /// </summary>
        public event EventHandler<SearchCompletedEventArgs> SearchCompleted;

        /// <summary>
        /// Initializes a new instance of the SearchProviderBase class.
        /// </summary>
        protected SearchProviderBase()
        {
        }

        /// <summary>
        /// Gets or sets the RadMap control.
        /// </summary>
        public RadMap MapControl
        {
            get;
            set;
        }

        /// <summary>
        /// Starts asynchronous map searching.
        /// </summary>
        /// <param name="request">The search request.</param>
        public virtual void SearchAsync(SearchRequest request)
        {
            // Derived providers must override this; the base always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Raises the SearchCompleted event.
        /// </summary>
        /// <param name="response">The search response to pass to the event handler.</param>
        protected void OnSearchCompleted(SearchResponse response)
        {
            // Raising nothing when no handler is subscribed avoids a null delegate call; the check
            // and the call read the field twice.
            if (this.SearchCompleted != null)
            {
                SearchCompletedEventArgs args = new SearchCompletedEventArgs { Response = response };
                this.SearchCompleted(this, args);
            }
        }
    }
}
