/*
 * Defines an asynchronous WCF contract for a search operation, and a client that implements it by
 * forwarding to its channel. SearchAsync wraps the Begin/End pair through ClientBase.InvokeAsync.
 * The request travels in an object array, and EndSearch's response comes back in another. The
 * completion delegate then packs those results, the error, the cancel flag and the user state into
 * SearchCompletedEventArgs for any SearchCompleted handlers.
 */
namespace Telerik.Windows.Controls.Map.WPFBingSearchService
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// ServiceContract for the search service.
    /// </summary>
    [ServiceContract(Namespace = "http://dev.virtualearth.net/webservices/v1/search/contracts", ConfigurationName = "WPFBingSearchService.ISearchService")]
    public interface ISearchService
    {
        /// <summary>
        /// AsyncPattern = true makes WCF treat BeginSearch and EndSearch as one operation. The
        /// Action and ReplyAction strings are the SOAP actions matched on the wire, and a fault
        /// whose detail is a ResponseSummary surfaces as a typed FaultException.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = "http://dev.virtualearth.net/webservices/v1/search/contracts/ISearchService/Search", ReplyAction = "http://dev.virtualearth.net/webservices/v1/search/contracts/ISearchService/SearchResponse")]
        [FaultContract(typeof(ResponseSummary), Action = "http://dev.virtualearth.net/webservices/v1/search/contracts/ISearchService/SearchResponseSummaryFault", Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
        IAsyncResult BeginSearch(SearchRequest request, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Must receive the IAsyncResult that BeginSearch returned; it yields the response or
        /// throws the call's failure.
        /// </summary>
        SearchResponse EndSearch(IAsyncResult result);
    }

    /// <summary>The response of a finished asynchronous search call.</summary>
    public class SearchCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Holds what the end delegate in SearchAsync built: one element, the SearchResponse.
        /// </summary>
        private readonly object[] results;

        public SearchCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>Throws the call's error when it failed.</summary>
        public SearchResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                // RaiseExceptionIfNecessary also throws for a cancelled call, so the cast only
                // runs when index 0 should hold the response.
                return (SearchResponse)this.results[0];
            }
        }
    }

    /// <summary>
    /// WCF client for the search service: Begin/End, or event-based through SearchAsync, whose SearchCompleted event
    /// is raised on the caller's synchronization context.
    /// </summary>
    public class SearchServiceClient : ClientBase<ISearchService>, ISearchService
    {
        public SearchServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Raised only through SearchAsync; callers of BeginSearch get their own callback instead.
        /// </summary>
        public event EventHandler<SearchCompletedEventArgs> SearchCompleted;

        public IAsyncResult BeginSearch(SearchRequest request, AsyncCallback callback, object asyncState)
        {
            // Channel is the ClientBase proxy for ISearchService; both Begin and End only forward
            // to it.
            return this.Channel.BeginSearch(request, callback, asyncState);
        }

        public SearchResponse EndSearch(IAsyncResult result)
        {
            return this.Channel.EndSearch(result);
        }

        public void SearchAsync(SearchRequest request, object userState)
        {
            // The arguments are, in order: the begin delegate, the input values, the end delegate
            // that turns the reply into a result array, the completion delegate and the user
            // state.
            this.InvokeAsync(
                (values, callback, state) => this.BeginSearch((SearchRequest)values[0], callback, state),
                new object[] { request },
                result => new object[] { this.EndSearch(result) },
                state =>
                {
                    // The completion state carries the end delegate's array, any exception thrown
                    // by EndSearch, and the cancel flag.
                    var e = (InvokeAsyncCompletedEventArgs)state;
                    // With no handler attached, the result and any error are dropped.
                    if (this.SearchCompleted != null)
                    {
                        this.SearchCompleted(this, new SearchCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                    }
                },
                userState);
        }
    }
}
