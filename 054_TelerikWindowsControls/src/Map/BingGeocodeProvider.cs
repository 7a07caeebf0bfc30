/*
 * Sends forward and reverse geocoding requests to the Bing geocode web service through a WCF
 * client and converts the replies into the map's own GeocodeResponse. Each call builds a fresh
 * client, wraps it with the request in a private descriptor, opens it and then at once builds and
 * sends the Bing request, passing the descriptor as the async user state. The completion handlers
 * recover that descriptor, convert the result or error, close the client, copy the request's
 * UserData onto the response and hand it to OnGeocodeCompleted. Calls share no state apart from
 * ApplicationId and MapControl.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.ServiceModel;
using Telerik.Windows.Controls.Map.WPFBingGeocodeService;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Implements <see cref="IGeocodeProvider"/> to provide specific functionality  for working with Bing Geocode services.
    /// </summary>
    public class BingGeocodeProvider : GeocodeProviderBase
    {
        /// <summary>
        /// Service address without a scheme; CreateGeocodeServiceClient puts the https scheme name
        /// in front of it.
        /// </summary>
        private const string GeocodeServiceUri = "://dev.virtualearth.net/webservices/v1/geocodeservice/geocodeservice.svc";

        public BingGeocodeProvider()
        {
        }

        public BingGeocodeProvider(string applicationId)
        {
            ApplicationId = applicationId;
        }

        /// <summary>
        /// Sent as Credentials.ApplicationId in every forward and reverse request, read at the
        /// moment each request is built.
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// Starts a forward geocode with a new client per call, so overlapping calls never share a
        /// client or handler state; failures while opening or building the request are rethrown as
        /// a plain Exception that keeps only the inner message.
        /// </summary>
        public override void GeocodeAsync(GeocodeRequest request)
        {
            GeocodeServiceClient client = CreateGeocodeServiceClient();
            // Both handlers are attached even though only one operation runs; only the one
            // matching the call made in GeocodeServiceOpenCompleted fires.
            client.GeocodeCompleted += this.GeocodeServiceGeocodeCompleted;
            client.ReverseGeocodeCompleted += this.GeocodeServiceReverseGeocodeCompleted;

            // The descriptor travels as the user state of the service call, so the completion
            // handlers find this call's client and request without any shared fields.
            RouteDescriptor descriptor = new RouteDescriptor()
            {
                Request = request,
                Client = client,
            };

            AsyncCompletedEventArgs args;
            try
            {
                args = new AsyncCompletedEventArgs(null, false, descriptor);
                client.Open();
                // Called directly rather than raised as an event, so the Bing request is sent
                // before GeocodeAsync returns.
                this.GeocodeServiceOpenCompleted(this, args);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Routing Service Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same flow as GeocodeAsync; the runtime type of the request makes
        /// GeocodeServiceOpenCompleted call ReverseGeocodeAsync instead.
        /// </summary>
        public override void ReverseGeocodeAsync(ReverseGeocodeRequest request)
        {
            GeocodeServiceClient client = CreateGeocodeServiceClient();
            client.GeocodeCompleted += this.GeocodeServiceGeocodeCompleted;
            client.ReverseGeocodeCompleted += this.GeocodeServiceReverseGeocodeCompleted;

            RouteDescriptor descriptor = new RouteDescriptor()
            {
                Request = request,
                Client = client,
            };

            AsyncCompletedEventArgs args;
            try
            {
                args = new AsyncCompletedEventArgs(null, false, descriptor);
                client.Open();
                this.GeocodeServiceOpenCompleted(this, args);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Routing Service Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Transport security needs an https endpoint, which is why the address below is built with
        /// the https scheme name.
        /// </summary>
        private static GeocodeServiceClient CreateGeocodeServiceClient()
        {
            BasicHttpSecurityMode mode = BasicHttpSecurityMode.Transport;
            BasicHttpBinding binding = new BasicHttpBinding(mode);
            binding.MaxBufferSize = int.MaxValue;
            // Both size limits are raised to int.MaxValue (2147483647), so large result sets are
            // not rejected by the default message quota.
            binding.MaxReceivedMessageSize = 2147483647L;

            string url = Uri.UriSchemeHttps + BingGeocodeProvider.GeocodeServiceUri;
            EndpointAddress endpointAddress = new EndpointAddress(url);

            GeocodeServiceClient client = new GeocodeServiceClient(binding, endpointAddress);

            return client;
        }

        /// <summary>
        /// Count is copied as is (5 by default from GeocodeOptions), and only ConfidenceFilter
        /// entries are carried over; any other FilterBase subclass is left out of the Bing options.
        /// </summary>
        private static WPFBingGeocodeService.GeocodeOptions SetOptions(GeocodeOptions options)
        {
            WPFBingGeocodeService.GeocodeOptions bingOptions = new WPFBingGeocodeService.GeocodeOptions() { 
                Count = options.Count
            };

            bingOptions.Filters = new System.Collections.ObjectModel.ObservableCollection<WPFBingGeocodeService.FilterBase>();
            foreach (Map.FilterBase filter in options.Filters)
            {
                Map.ConfidenceFilter confidence = filter as Map.ConfidenceFilter;
                if (confidence != null)
                {
                    var item = new WPFBingGeocodeService.ConfidenceFilter()
                        {
                            MinimumConfidence = EnumExtensions.ConvertTo<WPFBingGeocodeService.Confidence>(confidence.MinimumConfidence)
                        };
                    bingOptions.Filters.Add(item);

                }
            }

            return bingOptions;
        }

        /// <summary>
        /// Builds and sends the Bing request for the descriptor in e.UserState. The user profile
        /// takes location and distance unit from the map when MapControl is set, otherwise from the
        /// request; a map centred at 42.7, 23.3 therefore overrides the request's CurrentLocation.
        /// Exceptions are rewrapped with only the message kept.
        /// </summary>
        private void GeocodeServiceOpenCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                RouteDescriptor descriptor = e.UserState as RouteDescriptor;
                RequestBase request = descriptor.Request;

                UserLocation userLocation = new UserLocation()
                {
                    Latitude = MapControl != null ? MapControl.Center.Latitude : request.CurrentLocation.Latitude,
                    Longitude = MapControl != null ? MapControl.Center.Longitude : request.CurrentLocation.Longitude,
                };

                UserProfile userProfile = new UserProfile()
                {
                    CurrentLocation = userLocation,
                    DistanceUnit = EnumExtensions.ConvertTo<WPFBingGeocodeService.DistanceUnit>(MapControl != null ? MapControl.DistanceUnit : request.DistanceUnit)
                };

                // For the two request types this provider accepts exactly one cast succeeds; any
                // other RequestBase type sends nothing and never completes.
                GeocodeRequest geocodeRequest = descriptor.Request as GeocodeRequest;
                ReverseGeocodeRequest reverseRequest = descriptor.Request as ReverseGeocodeRequest; 

                if (geocodeRequest != null)
                {
                    Map.Address geoAddress = geocodeRequest.Address;

                    // Stays null when the request has no address, so a request with only a Query
                    // sends no structured address.
                    WPFBingGeocodeService.Address address = null;
                    if (geoAddress != null)
                    {
                        address = new WPFBingGeocodeService.Address();
                        BingCommonHelper.SetBingAddress(geoAddress, address);
                    }

                    // Culture is sent as the request culture's name, for example "en-US".
                    WPFBingGeocodeService.GeocodeRequest reqBing = new WPFBingGeocodeService.GeocodeRequest()
                    {
                        Credentials = new Credentials() { ApplicationId = this.ApplicationId },
                        Culture = descriptor.Request.Culture.Name,
                        Address = address,
                        Options = SetOptions(geocodeRequest.Options),
                        Query = geocodeRequest.Query,
                        UserProfile = userProfile, 
                    };

                    // Passing the descriptor as user state is what lets
                    // GeocodeServiceGeocodeCompleted recover this call's client and request.
                    descriptor.Client.GeocodeAsync(reqBing, descriptor);

                }
                else if (reverseRequest != null)
                {
                    WPFBingGeocodeService.Location location = new WPFBingGeocodeService.Location()
                    {
                        Latitude = reverseRequest.Location.Latitude,
                        Longitude = reverseRequest.Location.Longitude
                    };

                    WPFBingGeocodeService.ReverseGeocodeRequest reqBing = new WPFBingGeocodeService.ReverseGeocodeRequest()
                    {
                        Credentials = new Credentials() { ApplicationId = this.ApplicationId },
                        Culture = descriptor.Request.Culture.Name,
                        Location = location,
                        UserProfile = userProfile,
                    };

                    descriptor.Client.ReverseGeocodeAsync(reqBing, descriptor);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Route Service Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// e.Result is read only when there is no error, because reading it after a failed call
        /// throws instead of returning null.
        /// </summary>
        private void GeocodeServiceGeocodeCompleted(object sender, WPFBingGeocodeService.GeocodeCompletedEventArgs e)
        {
            RouteDescriptor descriptor = e.UserState as RouteDescriptor;

            WPFBingGeocodeService.GeocodeResponse responseBing = null;
            if (e.Error == null)
            {
                responseBing = e.Result;
            }

            descriptor.Response = this.ProcessGeocodeResponse(responseBing, e.Error);

            AsyncCompletedEventArgs args = new AsyncCompletedEventArgs(null, false, descriptor);
            // The client is closed before the response is delivered, so the connection is released
            // before any listener runs.
            BingCommonHelper.CloseClient(descriptor.Client);

            this.GeocodeServiceCloseCompleted(this, args);
        }

        /// <summary>
        /// Reverse calls use the same GeocodeResponse type as forward calls, so both handlers share
        /// ProcessGeocodeResponse.
        /// </summary>
        private void GeocodeServiceReverseGeocodeCompleted(object sender, ReverseGeocodeCompletedEventArgs e)
        {
            RouteDescriptor descriptor = e.UserState as RouteDescriptor;

            WPFBingGeocodeService.GeocodeResponse responseBing = null;
            if (e.Error == null)
            {
                responseBing = e.Result;
            }

            descriptor.Response = this.ProcessGeocodeResponse(responseBing, e.Error);

            AsyncCompletedEventArgs args = new AsyncCompletedEventArgs(null, false, descriptor);
            BingCommonHelper.CloseClient(descriptor.Client);
            this.GeocodeServiceCloseCompleted(this, args);
        }


        /// <summary>
        /// Final step for both operations: copying the caller's UserData lets listeners tell which
        /// request the response answers.
        /// </summary>
        private void GeocodeServiceCloseCompleted(object sender, AsyncCompletedEventArgs e)
        {
            RouteDescriptor descriptor = e.UserState as RouteDescriptor;
            
            descriptor.Response.RequestUserData = descriptor.Request.UserData;
            this.OnGeocodeCompleted(descriptor.Response);
        }


        /// <summary>
        /// On success it copies the common response fields and converts each Bing result in service
        /// order; on error it returns an empty Results collection with Error set.
        /// </summary>
        private GeocodeResponse ProcessGeocodeResponse(WPFBingGeocodeService.GeocodeResponse bingResponse, Exception error)
        {
            GeocodeResponse geocodeResponse = new GeocodeResponse();
            if (error == null)
            {
                BingCommonHelper.ProcessResponseBase(bingResponse, geocodeResponse);

                foreach (var result in bingResponse.Results)
                {
                    GeocodeResult geocodeResult = BingGeocodeResultProcessor.ProcessGeocodeResult(result, this.MapControl);
                    geocodeResponse.Results.Add(geocodeResult);
                }
            }
            else
            {
                geocodeResponse.Error = error;
            }

            return geocodeResponse;
        }

        /// <summary>
        /// Per-call state: the client made for the call, the caller's request, and the response
        /// filled in on completion.
        /// </summary>
        private class RouteDescriptor
        {
            public GeocodeServiceClient Client { get; set; }

            public RequestBase Request { get; set; }

            public GeocodeResponse Response { get; set; }
        }
    }
}
