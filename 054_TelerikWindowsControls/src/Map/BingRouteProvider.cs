/*
 * Turns the map's route requests into calls on the Bing route service proxy, and turns the
 * service's replies back into the map's route model. Each public call builds a new client with a
 * basic HTTP binding and opens it synchronously. A RouteDescriptor holding the client, the request
 * and later the response travels as user state through the open step, the service call and its
 * completion handler. The open step builds the user profile and the service request, picks the
 * operation from the request's runtime type and starts the asynchronous call. The completion
 * handlers convert the result or store the error, close the client and raise the routing-completed
 * event through the base class.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using Telerik.Windows.Controls.Map;
using System.Windows;
using System.ServiceModel.Channels;
using Telerik.Windows.Controls.Map.WPFBingRouteService;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a route provider that calculates routes by using the Bing route service.
    /// </summary>
    public class BingRouteProvider : RouteProviderBase
    {
        /// <summary>
        /// Holds no scheme: ProtocolHelper.Scheme is prepended when the endpoint is built, so the
        /// address uses the same helper that supplies the binding's security mode.
        /// </summary>
        private const string RouteServiceUri = "://dev.virtualearth.net/webservices/v1/routeservice/routeservice.svc";

        /// <summary>
        /// Per-call state handed along as the user state of each asynchronous step, so concurrent
        /// calculations on one provider do not share fields. The completion handlers set Response
        /// before RouteServiceCloseCompleted reads it.
        /// </summary>
        private class RouteDescriptor
        {
            public RouteServiceClient Client
            {
                get;
                set;
            }

            public RequestBase Request
            {
                get;
                set;
            }

            public ResponseBase Response
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Initializes a new instance of the BingRouteProvider class.
        /// </summary>
        public BingRouteProvider()
        {
        }

        /// <summary>
        /// Initializes a new instance of the BingRouteProvider class.
        /// </summary>
        /// <param name="applicationId">Bing application id.</param>
        public BingRouteProvider(string applicationId)
        {
            // Sent as the credentials of every service request built in RouteServiceOpenCompleted;
            // it is not checked here.
            this.ApplicationId = applicationId;
        }

        /// <summary>
        /// Gets or sets the Bing application id.
        /// </summary>
        public string ApplicationId
        {
            get;
            set;
        }

        /// <summary>
        /// Starts asynchronous route calculation.
        /// </summary>
        /// <param name="request">The route request object.</param>
        public override void CalculateRouteAsync(RouteRequest request)
        {
            // The security mode and the scheme used below both come from ProtocolHelper, so the
            // binding and the endpoint address are taken from one source.
            var basicHttpSecurityMode = ProtocolHelper.SecurityMode;
            var httpBinding = new BasicHttpBinding(basicHttpSecurityMode);

            // Both limits are raised to int.MaxValue so that large replies, such as route paths
            // with many points, fit within the binding's limits; in buffered mode WCF needs the
            // two values to match.
            httpBinding.MaxBufferSize = int.MaxValue;
            httpBinding.MaxReceivedMessageSize = int.MaxValue;

            string service = ProtocolHelper.Scheme + RouteServiceUri;
            EndpointAddress endpoint = new EndpointAddress(service);

            RouteServiceClient client = new RouteServiceClient(httpBinding, endpoint);

            // Both completion handlers are attached, but only one operation is started on this
            // client, and the client is closed after that one call.
            client.CalculateRouteCompleted += this.RouteServiceCalculateRouteCompleted;
            client.CalculateRoutesFromMajorRoadsCompleted += this.RouteServiceCalculateRoutesFromMajorRoadsCompleted;

            // The descriptor is the only link between this call and its later completion handler.
            RouteDescriptor descriptor = new RouteDescriptor { Request = request, Client = client };

            try
            {
                // Open is synchronous, so the open step and the request building run on the
                // caller's thread. Exceptions from either are caught below.
                client.Open();

                // since we have only client proxy connection, there's no distinct method when it is open, 
                // so we just faking it using AsyncCompletedEventArgs:
                var openCompletedArgs = new AsyncCompletedEventArgs(null, false, descriptor);
                // A direct method call rather than an event, so the service request is built and
                // sent before this method returns.
                RouteServiceOpenCompleted(this, openCompletedArgs);
            }
            catch (Exception exc)
            {
                // Only the message of the caught exception is carried into the new exception's
                // text.
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Routing Service Exception: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Starts asynchronous calculation of routes from major roads.
        /// </summary>
        /// <param name="request">The major routes request object.</param>
        public override void CalculateRoutesFromMajorRoadsAsync(MajorRoutesRequest request)
        {
            // The setup is the same as in CalculateRouteAsync. Only the request type differs, and
            // RouteServiceOpenCompleted uses that type to choose the service operation.
            var basicHttpSecurityMode = ProtocolHelper.SecurityMode;
            var httpBinding = new BasicHttpBinding(basicHttpSecurityMode);

            httpBinding.MaxBufferSize = int.MaxValue;
            httpBinding.MaxReceivedMessageSize = int.MaxValue;

            string service = ProtocolHelper.Scheme + RouteServiceUri;
            EndpointAddress endpoint = new EndpointAddress(service);

            RouteServiceClient client = new RouteServiceClient(httpBinding, endpoint);

            client.CalculateRouteCompleted += this.RouteServiceCalculateRouteCompleted;
            client.CalculateRoutesFromMajorRoadsCompleted += this.RouteServiceCalculateRoutesFromMajorRoadsCompleted;

            RouteDescriptor descriptor = new RouteDescriptor { Request = request, Client = client };

            try
            {
                client.Open();

                // since we have only client proxy connection, there's no distinct method when it is open, 
                // so we just faking it using AsyncCompletedEventArgs:
                var openCompletedArgs = new AsyncCompletedEventArgs(null, false, descriptor);
                RouteServiceOpenCompleted(this, openCompletedArgs);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Routing Service Exception: {0}", exc.Message));
            }
        }

        /// <summary>
        /// A null service location gives a default Location rather than null, so the ActualStart
        /// and ActualEnd of a converted leg are never null.
        /// </summary>
        private static Location FromBingLocation(WPFBingRouteService.Location bingLocation)
        {
            Location result = new Location();
            if (bingLocation != null)
            {
                result.Latitude = bingLocation.Latitude;
                result.Longitude = bingLocation.Longitude;
            }
            return result;
        }

        /// <summary>
        /// The location's Description becomes the waypoint description, so labels go with the
        /// coordinates to the service.
        /// </summary>
        private static WPFBingRouteService.Waypoint LocationToWaypoint(Location location)
        {
            var bingLocation = new WPFBingRouteService.Location { Latitude = location.Latitude, Longitude = location.Longitude };
            var waypoint = new WPFBingRouteService.Waypoint { Description = location.Description, Location = bingLocation };
            return waypoint;
        }

        /// <summary>
        /// Converts one maneuver step. ConvertTo maps each service enum onto the map enum, and
        /// Summary is null when the service sent none. Hints and warnings are appended in service
        /// order to the collections created by the ItineraryItem constructor.
        /// </summary>
        private ItineraryItem ProcessItineraryItem(WPFBingRouteService.ItineraryItem bingItem)
        {
            ItineraryItem item = new ItineraryItem
            {
                CompassDirection = bingItem.CompassDirection,
                Location = new Location(bingItem.Location.Latitude, bingItem.Location.Longitude),
                ManeuverType = bingItem.ManeuverType.ConvertTo<ManeuverType>(),
                Summary = this.ProcessRouteSummary(bingItem.Summary),
                Text = bingItem.Text,
            };

            foreach (var bingHint in bingItem.Hints)
            {
                ItineraryItemHint hint = new ItineraryItemHint
                {
                    HintType = bingHint.HintType.ConvertTo<ItineraryItemHintType>(),
                    Text = bingHint.Text
                };
                item.Hints.Add(hint);
            }

            foreach (var bingWarning in bingItem.Warnings)
            {
                ItineraryItemWarning warning = new ItineraryItemWarning
                {
                    Severity = bingWarning.Severity.ConvertTo<ItineraryWarningSeverity>(),
                    Text = bingWarning.Text,
                    WarningType = bingWarning.WarningType.ConvertTo<ItineraryWarningType>()
                };
                item.Warnings.Add(warning);
            }

            return item;
        }

        /// <summary>
        /// Legs and their itinerary items keep the service's order. RoutePath and Summary stay null
        /// when the service returned none, so callers must check them before use.
        /// </summary>
        private RouteResult ProcessRouteResult(WPFBingRouteService.RouteResult bingResult)
        {
            RouteResult result = new RouteResult();

            foreach (var bingLeg in bingResult.Legs)
            {
                RouteLeg leg = new RouteLeg
                {
                    ActualEnd = FromBingLocation(bingLeg.ActualEnd),
                    ActualStart = FromBingLocation(bingLeg.ActualStart),
                    Summary = this.ProcessRouteSummary(bingLeg.Summary)
                };

                foreach (var bingItem in bingLeg.Itinerary)
                {
                    var item = this.ProcessItineraryItem(bingItem);
                    leg.Itinerary.Add(item);
                }

                result.Legs.Add(leg);
            }

            if (bingResult.RoutePath != null)
            {
                result.RoutePath = new RoutePath();
                foreach (var point in bingResult.RoutePath.Points)
                {
                    var location = new Location(point.Latitude, point.Longitude);
                    result.RoutePath.Points.Add(location);
                }
            }

            if (bingResult.Summary != null)
            {
                result.Summary = this.ProcessRouteSummary(bingResult.Summary);
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null service summary. Otherwise the bounding rectangle is built from
        /// the northeast and southwest corners and gets this provider's MapControl.
        /// </summary>
        private RouteSummary ProcessRouteSummary(WPFBingRouteService.RouteSummary bingSummary)
        {
            RouteSummary routeSummary = null;
            if (bingSummary != null)
            {
                var boundingNE = new Location(bingSummary.BoundingRectangle.Northeast.Latitude, bingSummary.BoundingRectangle.Northeast.Longitude);
                var boundingSW = new Location(bingSummary.BoundingRectangle.Southwest.Latitude, bingSummary.BoundingRectangle.Southwest.Longitude);
                LocationRect boundingRect = new LocationRect(boundingNE, boundingSW);
                boundingRect.MapControl = this.MapControl;

                routeSummary = new RouteSummary
                {
                    BoundingRectangle = boundingRect,
                    Distance = bingSummary.Distance,
                    TimeInSeconds = bingSummary.TimeInSeconds
                };
            }
            return routeSummary;
        }

        /// <summary>
        /// Runs once the client is open. The user location and distance unit come from the map
        /// control when one is set, so the map's center and unit take precedence over the request's
        /// CurrentLocation and DistanceUnit.
        /// </summary>
        private void RouteServiceOpenCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                var descriptor = e.UserState as RouteDescriptor;
                var requestBase = descriptor.Request;

                WPFBingRouteService.UserLocation location = new WPFBingRouteService.UserLocation
                {
                    Latitude = this.MapControl != null ? this.MapControl.Center.Latitude : requestBase.CurrentLocation.Latitude,
                    Longitude = this.MapControl != null ? this.MapControl.Center.Longitude : requestBase.CurrentLocation.Longitude,
                };

                WPFBingRouteService.UserProfile profile = new WPFBingRouteService.UserProfile
                {
                    CurrentLocation = location,
                    DistanceUnit = (this.MapControl != null) ? this.MapControl.DistanceUnit.ConvertTo<WPFBingRouteService.DistanceUnit>() : requestBase.DistanceUnit.ConvertTo<WPFBingRouteService.DistanceUnit>()
                };

                // Both casts are tried. A request that is neither type sends nothing, so no
                // completion handler runs and no RoutingCompleted event is raised.
                RouteRequest routeRequest = descriptor.Request as RouteRequest;
                MajorRoutesRequest majorRoutesRequest = descriptor.Request as MajorRoutesRequest;

                if (routeRequest != null)
                {
                    // Culture is sent as CultureInfo.Name, for example "en-US".
                    WPFBingRouteService.RouteRequest bingRequest = new WPFBingRouteService.RouteRequest
                    {
                        Credentials = new Telerik.Windows.Controls.Map.WPFBingRouteService.Credentials
                        {
                            ApplicationId = this.ApplicationId
                        },
                        Culture = descriptor.Request.Culture.Name,
                        Options = SetRouteOptions(routeRequest.Options),
                        UserProfile = profile
                    };

                    // Copies the request's waypoints, in order, into the service request.
                    SetWaypoints(bingRequest, routeRequest);

                    // The descriptor goes along as user state and comes back as e.UserState in
                    // RouteServiceCalculateRouteCompleted.
                    descriptor.Client.CalculateRouteAsync(bingRequest, descriptor);
                }
                else if (majorRoutesRequest != null)
                {
                    WPFBingRouteService.MajorRoutesRequest bingRequest = new WPFBingRouteService.MajorRoutesRequest
                    {
                        Credentials = new Telerik.Windows.Controls.Map.WPFBingRouteService.Credentials
                        {
                            ApplicationId = this.ApplicationId
                        },
                        Culture = descriptor.Request.Culture.Name,
                        Destination = LocationToWaypoint(majorRoutesRequest.Destination),
                        Options = SetMajorRoutesOptions(majorRoutesRequest.Options),
                        UserProfile = profile
                    };

                    descriptor.Client.CalculateRoutesFromMajorRoadsAsync(bingRequest, descriptor);
                }
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Route Service Exception: {0}", exc.Message));
            }
        }

        /// <summary>
        /// The response object is created and attached before the error check, so
        /// RouteServiceCloseCompleted has a response to report in both the success and the error
        /// case.
        /// </summary>
        private void RouteServiceCalculateRoutesFromMajorRoadsCompleted(object sender, CalculateRoutesFromMajorRoadsCompletedEventArgs e)
        {
            try
            {
                var descriptor = e.UserState as RouteDescriptor;

                var responseBase = new MajorRoutesResponse();
                descriptor.Response = responseBase;
                if (e.Error == null)
                {
                    var majorRoutesResponse = e.Result;
                    // Passes the service reply and the new response to BingCommonHelper before the
                    // routes and starting points are filled in.
                    BingCommonHelper.ProcessResponseBase(majorRoutesResponse, descriptor.Response);

                    // Each returned route is converted with the same ProcessRouteResult used for
                    // single routes, and the starting points are converted with
                    // WaypointToLocation, both in service order.
                    foreach (var bingResult in majorRoutesResponse.Routes)
                    {
                        var result = this.ProcessRouteResult(bingResult);
                        responseBase.Routes.Add(result);
                    }

                    foreach (var waypoint in majorRoutesResponse.StartingPoints)
                    {
                        var location = WaypointToLocation(waypoint);
                        responseBase.StartingPoints.Add(location);
                    }
                }
                else
                {
                    responseBase.Error = e.Error;
                }

                // The client is closed before the completion event is raised, so event handlers
                // run after the connection is released.
                var closecompletedargs = new AsyncCompletedEventArgs(null, false, descriptor);
                BingCommonHelper.CloseClient(descriptor.Client);
                RouteServiceCloseCompleted(this, closecompletedargs);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Route Service Exception: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Completion of a single-route call: on success the one route result is converted into
        /// RouteResponse.Result, and on failure only Error is set.
        /// </summary>
        private void RouteServiceCalculateRouteCompleted(object sender, CalculateRouteCompletedEventArgs e)
        {
            var descriptor = e.UserState as RouteDescriptor;

            WPFBingRouteService.RouteResponse response = null;

            var responseBase = new RouteResponse();
            descriptor.Response = responseBase;

            if (e.Error == null)
            {
                response = e.Result;

                BingCommonHelper.ProcessResponseBase(response, descriptor.Response);

                responseBase.Result = this.ProcessRouteResult(response.Result);
            }
            else
            {
                responseBase.Error = e.Error;
            }

            var completedargs = new AsyncCompletedEventArgs(null, false, descriptor);
            BingCommonHelper.CloseClient(descriptor.Client);
            RouteServiceCloseCompleted(this, completedargs);
        }

        /// <summary>
        /// Copies the request's UserData onto the response so that a subscriber can match each
        /// response to its request, then raises RoutingCompleted through the base class.
        /// </summary>
        private void RouteServiceCloseCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var descriptor = e.UserState as RouteDescriptor;
            descriptor.Response.RequestUserData = descriptor.Request.UserData;
            base.OnRoutingCompleted(descriptor.Response);
        }

        /// <summary>
        /// Sets ReturnRoutes first, then fills the travel mode, optimization, path type and traffic
        /// settings through the shared overload.
        /// </summary>
        private static WPFBingRouteService.MajorRoutesOptions SetMajorRoutesOptions(MajorRoutesOptions routeOptions)
        {
            WPFBingRouteService.MajorRoutesOptions options = new WPFBingRouteService.MajorRoutesOptions
            {
                ReturnRoutes = routeOptions.ReturnRoutes
            };
            SetRouteOptions(options, routeOptions);

            return options;
        }

        /// <summary>
        /// Shared by both request kinds. Each of the four options is mapped from the map enum to
        /// the service enum with ConvertTo.
        /// </summary>
        private static void SetRouteOptions(WPFBingRouteService.RouteOptions bingOptions, RouteOptions routeOptions)
        {
            bingOptions.Mode = routeOptions.Mode.ConvertTo<WPFBingRouteService.TravelMode>();
            bingOptions.Optimization = routeOptions.Optimization.ConvertTo<WPFBingRouteService.RouteOptimization>();
            bingOptions.RoutePathType = routeOptions.RoutePathType.ConvertTo<WPFBingRouteService.RoutePathType>();
            bingOptions.TrafficUsage = routeOptions.TrafficUsage.ConvertTo<WPFBingRouteService.TrafficUsage>();
        }

        /// <summary>
        /// Builds fresh service options for a plain route request.
        /// </summary>
        private static WPFBingRouteService.RouteOptions SetRouteOptions(RouteOptions routeOptions)
        {
            WPFBingRouteService.RouteOptions options = new WPFBingRouteService.RouteOptions();
            SetRouteOptions(options, routeOptions);
            return options;
        }

        /// <summary>
        /// Replaces any waypoints on the service request with a new collection that keeps the order
        /// of request.Waypoints.
        /// </summary>
        private static void SetWaypoints(WPFBingRouteService.RouteRequest bingRequest, RouteRequest request)
        {
            bingRequest.Waypoints = new ObservableCollection<WPFBingRouteService.Waypoint>();
            foreach (var location in request.Waypoints)
            {
                var waypoint = LocationToWaypoint(location);
                bingRequest.Waypoints.Add(waypoint);
            }
        }

        /// <summary>
        /// The reverse of LocationToWaypoint: it carries the description and coordinates back into
        /// a map Location.
        /// </summary>
        private static Location WaypointToLocation(WPFBingRouteService.Waypoint waypoint)
        {
            Location location = new Location
            {
                Description = waypoint.Description,
                Latitude = waypoint.Location.Latitude,
                Longitude = waypoint.Location.Longitude,
            };

            return location;
        }
    }
}
