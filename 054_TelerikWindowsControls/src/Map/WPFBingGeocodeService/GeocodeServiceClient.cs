/*
 * WCF proxy for the geocode service, plus the event argument types its asynchronous calls report
 * with. Each operation comes in three forms that all go through the ClientBase channel: a blocking
 * call, a Begin/End pair, and an Async method feeding that pair to ClientBase.InvokeAsync.
 * InvokeAsync packs the End result into a one-element object array and posts the matching
 * On...Completed method, which wraps that array, the error, the cancel flag and the user state
 * into event args and raises the event. Reading Result on those args rethrows a failure before the
 * array is touched.
 */
namespace Telerik.Windows.Controls.Map.WPFBingGeocodeService
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;

    /// <summary>The response of a finished asynchronous geocode call.</summary>
    public class GeocodeCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// The array built by the end delegate in GeocodeAsync or ReverseGeocodeAsync; its single
        /// element is the response.
        /// </summary>
        private readonly object[] results;

        public GeocodeCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>Throws the call's error when it failed.</summary>
        public GeocodeResponse Result
        {
            get
            {
                // Throws a TargetInvocationException wrapping Error if the call failed, or an
                // InvalidOperationException if it was cancelled; only after that is results read.
                this.RaiseExceptionIfNecessary();
                // Index 0 holds the response because the end delegates build a one-element array.
                return (GeocodeResponse)this.results[0];
            }
        }
    }

    /// <summary>The response of a finished asynchronous reverse geocode call.</summary>
    public class ReverseGeocodeCompletedEventArgs : GeocodeCompletedEventArgs
    {
        /// <summary>
        /// Reuses the base Result, so a reverse geocode answer is read as a GeocodeResponse,
        /// matching EndReverseGeocode.
        /// </summary>
        public ReverseGeocodeCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// WCF client for the geocode service: each operation blocking, through Begin/End, or event-based through the
    /// Async methods, whose Completed event is raised on the caller's synchronization context.
    /// </summary>
    public class GeocodeServiceClient : ClientBase<IGeocodeService>, IGeocodeService
    {
        /// <summary>
        /// The binding and endpoint are given in code, so this constructor needs no endpoint
        /// configuration.
        /// </summary>
        public GeocodeServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public event EventHandler<GeocodeCompletedEventArgs> GeocodeCompleted;

        public event EventHandler<ReverseGeocodeCompletedEventArgs> ReverseGeocodeCompleted;

        public GeocodeResponse Geocode(GeocodeRequest request)
        {
            // Channel is the ClientBase channel, opened on first use; this call blocks until the
            // response or a fault arrives.
            return this.Channel.Geocode(request);
        }

        public IAsyncResult BeginGeocode(GeocodeRequest request, AsyncCallback callback, object asyncState)
        {
            return this.Channel.BeginGeocode(request, callback, asyncState);
        }

        public GeocodeResponse EndGeocode(IAsyncResult result)
        {
            return this.Channel.EndGeocode(result);
        }

        public GeocodeResponse ReverseGeocode(ReverseGeocodeRequest request)
        {
            return this.Channel.ReverseGeocode(request);
        }

        public IAsyncResult BeginReverseGeocode(ReverseGeocodeRequest request, AsyncCallback callback, object asyncState)
        {
            return this.Channel.BeginReverseGeocode(request, callback, asyncState);
        }

        public GeocodeResponse EndReverseGeocode(IAsyncResult result)
        {
            return this.Channel.EndReverseGeocode(result);
        }

        public void GeocodeAsync(GeocodeRequest request, object userState)
        {
            // The begin delegate unpacks the request from values[0]; the end delegate packs the
            // response into a one-element array that GeocodeCompletedEventArgs.Result reads back
            // at index 0. userState travels unchanged to the event args, so overlapping calls can
            // be told apart.
            this.InvokeAsync(
                (values, callback, state) => this.BeginGeocode((GeocodeRequest)values[0], callback, state),
                new object[] { request },
                result => new object[] { this.EndGeocode(result) },
                new SendOrPostCallback(this.OnGeocodeCompleted),
                userState);
        }

        public void ReverseGeocodeAsync(ReverseGeocodeRequest request, object userState)
        {
            // Same flow as GeocodeAsync, ending in OnReverseGeocodeCompleted.
            this.InvokeAsync(
                (values, callback, state) => this.BeginReverseGeocode((ReverseGeocodeRequest)values[0], callback, state),
                new object[] { request },
                result => new object[] { this.EndReverseGeocode(result) },
                new SendOrPostCallback(this.OnReverseGeocodeCompleted),
                userState);
        }

        private void OnGeocodeCompleted(object state)
        {
            // state is the InvokeAsyncCompletedEventArgs that ClientBase posts; its Results is the
            // array from the end delegate.
            var e = (InvokeAsyncCompletedEventArgs)state;
            if (this.GeocodeCompleted != null)
            {
                // The args copy Error and Cancelled, so handlers see a failure only when they read
                // Result.
                this.GeocodeCompleted(this, new GeocodeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        private void OnReverseGeocodeCompleted(object state)
        {
            var e = (InvokeAsyncCompletedEventArgs)state;
            if (this.ReverseGeocodeCompleted != null)
            {
                // Raised with ReverseGeocodeCompletedEventArgs, whose Result still yields a
                // GeocodeResponse.
                this.ReverseGeocodeCompleted(this, new ReverseGeocodeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
    }
}
