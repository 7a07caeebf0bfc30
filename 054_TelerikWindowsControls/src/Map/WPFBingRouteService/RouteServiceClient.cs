/*
 * Gives callers the route service through WCF in two forms. The Begin/End pairs forward directly
 * to the ClientBase channel built from the binding and address passed to the constructor. The
 * ...Async methods wrap the same pairs in ClientBase.InvokeAsync: a Begin delegate unpacks the
 * request, an End delegate packs the single response into an object array, and a completion
 * delegate builds typed event args from that array and raises the matching event. Each
 * completed-event args class reads slot 0 of the array only after rethrowing any error, so the End
 * delegates' packing and the Result getters must keep the same layout.
 */
namespace Telerik.Windows.Controls.Map.WPFBingRouteService
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;

    /// <summary>
    /// ServiceContract for the route service.
    /// </summary>
    [ServiceContract(Namespace = "http://dev.virtualearth.net/webservices/v1/route/contracts", ConfigurationName = "WPFBingRouteService.IRouteService")]
    public interface IRouteService
    {
        /// <summary>
        /// AsyncPattern = true makes WCF treat this Begin and the End below as one operation, so
        /// the End carries no OperationContract. Because of the FaultContract, a service fault is
        /// thrown from EndCalculateRoute as FaultException&lt;ResponseSummary&gt;, with the summary
        /// in its Detail.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = "http://dev.virtualearth.net/webservices/v1/route/contracts/IRouteService/CalculateRoute", ReplyAction = "http://dev.virtualearth.net/webservices/v1/route/contracts/IRouteService/CalculateRouteResponse")]
        [FaultContract(typeof(ResponseSummary), Action = "http://dev.virtualearth.net/webservices/v1/route/contracts/IRouteService/CalculateRouteResponseSummaryFault", Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
        IAsyncResult BeginCalculateRoute(RouteRequest request, AsyncCallback callback, object asyncState);

        RouteResponse EndCalculateRoute(IAsyncResult result);

        /// <summary>
        /// Same Begin/End pattern and fault detail as CalculateRoute, for the major-roads
        /// operation.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = "http://dev.virtualearth.net/webservices/v1/route/contracts/IRouteService/CalculateRoutesFromMajorRoads", ReplyAction = "http://dev.virtualearth.net/webservices/v1/route/contracts/IRouteService/CalculateRoutesFromMajorRoadsResponse")]
        [FaultContract(typeof(ResponseSummary), Action = "http://dev.virtualearth.net/webservices/v1/route/contracts/IRouteService/CalculateRoutesFromMajorRoadsResponseSummaryFault", Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
        IAsyncResult BeginCalculateRoutesFromMajorRoads(MajorRoutesRequest request, AsyncCallback callback, object asyncState);

        MajorRoutesResponse EndCalculateRoutesFromMajorRoads(IAsyncResult result);
    }

    /// <summary>The response of a finished asynchronous route call.</summary>
    public class CalculateRouteCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Filled by InvokeAsync from the End delegate's array, and only read after the error check
        /// in Result.
        /// </summary>
        private readonly object[] results;

        public CalculateRouteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>Throws the call's error when it failed.</summary>
        public RouteResponse Result
        {
            get
            {
                // RaiseExceptionIfNecessary throws InvalidOperationException when the call was
                // cancelled, and a TargetInvocationException wrapping Error when it failed, so the
                // cast below runs only after success.
                this.RaiseExceptionIfNecessary();
                // Slot 0 holds the response because CalculateRouteAsync's End delegate returns new
                // object[] { response }.
                return (RouteResponse)this.results[0];
            }
        }
    }

    /// <summary>The response of a finished asynchronous major routes call.</summary>
    public class CalculateRoutesFromMajorRoadsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public CalculateRoutesFromMajorRoadsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>Throws the call's error when it failed.</summary>
        public MajorRoutesResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                // Slot 0 holds the response, matching the single-element array built in
                // CalculateRoutesFromMajorRoadsAsync.
                return (MajorRoutesResponse)this.results[0];
            }
        }
    }

    /// <summary>
    /// WCF client for the route service: each operation through Begin/End, or event-based through the Async methods,
    /// whose Completed event is raised on the caller's synchronization context.
    /// </summary>
    public class RouteServiceClient : ClientBase<IRouteService>, IRouteService
    {
        /// <summary>
        /// Binding and address are passed in code, so the client does not look up an endpoint by
        /// ConfigurationName in a configuration file.
        /// </summary>
        public RouteServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Raised once for each CalculateRouteAsync call; if nothing is subscribed, the response is
        /// dropped.
        /// </summary>
        public event EventHandler<CalculateRouteCompletedEventArgs> CalculateRouteCompleted;

        public event EventHandler<CalculateRoutesFromMajorRoadsCompletedEventArgs> CalculateRoutesFromMajorRoadsCompleted;

        public IAsyncResult BeginCalculateRoute(RouteRequest request, AsyncCallback callback, object asyncState)
        {
            // Forwards the call unchanged. The response, or a service fault, is only obtained by
            // passing the returned IAsyncResult to EndCalculateRoute.
            return this.Channel.BeginCalculateRoute(request, callback, asyncState);
        }

        public RouteResponse EndCalculateRoute(IAsyncResult result)
        {
            return this.Channel.EndCalculateRoute(result);
        }

        public IAsyncResult BeginCalculateRoutesFromMajorRoads(MajorRoutesRequest request, AsyncCallback callback, object asyncState)
        {
            return this.Channel.BeginCalculateRoutesFromMajorRoads(request, callback, asyncState);
        }

        public MajorRoutesResponse EndCalculateRoutesFromMajorRoads(IAsyncResult result)
        {
            return this.Channel.EndCalculateRoutesFromMajorRoads(result);
        }

        public void CalculateRouteAsync(RouteRequest request, object userState)
        {
            // InvokeAsync hands back the request array as values, and its own callback and state
            // must be passed through unchanged so that it can later call the End delegate with the
            // matching IAsyncResult.
            this.InvokeAsync(
                (values, callback, state) => this.BeginCalculateRoute((RouteRequest)values[0], callback, state),
                new object[] { request },
                result => new object[] { this.EndCalculateRoute(result) },
                state =>
                {
                    // state is the InvokeAsyncCompletedEventArgs that InvokeAsync built: Results
                    // come from the End delegate, Error is set if End threw, and UserState is the
                    // userState given here, which lets a caller with several calls in flight tell
                    // them apart.
                    var e = (InvokeAsyncCompletedEventArgs)state;
                    // Checked first because invoking an event with no subscribers throws
                    // NullReferenceException.
                    if (this.CalculateRouteCompleted != null)
                    {
                        this.CalculateRouteCompleted(this, new CalculateRouteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                    }
                },
                userState);
        }

        public void CalculateRoutesFromMajorRoadsAsync(MajorRoutesRequest request, object userState)
        {
            // Same wiring as CalculateRouteAsync, cast to MajorRoutesRequest and reported through
            // CalculateRoutesFromMajorRoadsCompleted.
            this.InvokeAsync(
                (values, callback, state) => this.BeginCalculateRoutesFromMajorRoads((MajorRoutesRequest)values[0], callback, state),
                new object[] { request },
                result => new object[] { this.EndCalculateRoutesFromMajorRoads(result) },
                state =>
                {
                    var e = (InvokeAsyncCompletedEventArgs)state;
                    if (this.CalculateRoutesFromMajorRoadsCompleted != null)
                    {
                        this.CalculateRoutesFromMajorRoadsCompleted(this, new CalculateRoutesFromMajorRoadsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                    }
                },
                userState);
        }
    }
}
