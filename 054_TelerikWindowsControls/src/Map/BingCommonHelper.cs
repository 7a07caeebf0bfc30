/*
 * Translates objects from the three Bing service proxies (search, route and geocode) into the map
 * control's own Address, LocationData, GeocodeResult and ResponseSummary types. It also copies an
 * Address back into a geocode-service address for outgoing requests. Every conversion is a
 * field-by-field copy into a fresh or caller-supplied object, and a null source gives a null
 * result or leaves the target untouched. ProcessResponseBase fills a response by calling
 * ProcessResponseSummary on the nested summary, and CloseClient shuts down a proxy once its call
 * is over.
 */
using System.ServiceModel;
using Telerik.Windows.Controls.Map.WPFBingGeocodeService;
using Telerik.Windows.Controls.Map.WPFBingRouteService;
using Telerik.Windows.Controls.Map.WPFBingSearchService;

namespace Telerik.Windows.Controls.Map
{
    internal static class BingCommonHelper
    {
        /// <summary>
        /// Closes a service proxy once its call has completed. A faulted proxy cannot be closed, so
        /// it is aborted instead.
        /// </summary>
        internal static void CloseClient(ICommunicationObject client)
        {
            if (client.State == CommunicationState.Faulted)
            {
                client.Abort();
            }
            else
            {
                // Close is not wrapped in a try block, so any exception it throws on a non-faulted
                // channel reaches the caller.
                client.Close();
            }
        }

        /// <summary>
        /// The search and geocode proxies each define their own Address type, so each needs its own
        /// overload. Keep the eight copied fields in step with the other overload and with
        /// SetBingAddress.
        /// </summary>
        internal static Address ProcessAddress(Telerik.Windows.Controls.Map.WPFBingSearchService.Address bingAddress)
        {
            // Stays null when the source is null, so callers must be ready for a null Address.
            Address result = null;

            if (bingAddress != null)
            {
                result = new Address()
                {
                    AddressLine = bingAddress.AddressLine,
                    AdminDistrict = bingAddress.AdminDistrict,
                    CountryRegion = bingAddress.CountryRegion,
                    District = bingAddress.District,
                    FormattedAddress = bingAddress.FormattedAddress,
                    Locality = bingAddress.Locality,
                    PostalCode = bingAddress.PostalCode,
                    PostalTown = bingAddress.PostalTown
                };
            }

            return result;
        }

        internal static Address ProcessAddress(Telerik.Windows.Controls.Map.WPFBingGeocodeService.Address bingAddress)
        {
            Address result = null;

            if (bingAddress != null)
            {
                result = new Address()
                {
                    AddressLine = bingAddress.AddressLine,
                    AdminDistrict = bingAddress.AdminDistrict,
                    CountryRegion = bingAddress.CountryRegion,
                    District = bingAddress.District,
                    FormattedAddress = bingAddress.FormattedAddress,
                    Locality = bingAddress.Locality,
                    PostalCode = bingAddress.PostalCode,
                    PostalTown = bingAddress.PostalTown
                };
            }

            return result;
        }

        /// <summary>
        /// Builds a LocationData from a search-service result. Confidence is converted to the local
        /// enum, and the match codes and locations are copied item by item into new collections.
        /// </summary>
        internal static LocationData ProcessLocationData(Telerik.Windows.Controls.Map.WPFBingSearchService.LocationData serviceLocationData)
        {
            LocationData locationData = null;

            if (serviceLocationData != null)
            {
                locationData = new LocationData();
                // ConvertTo maps the proxy's Confidence value onto the local Confidence type,
                // because the two enums come from different namespaces.
                locationData.Confidence = serviceLocationData.Confidence.ConvertTo<Confidence>();

                // MatchCodes and Locations have private setters and are created in the
                // LocationData constructor, so items are appended rather than assigned as whole
                // collections.
                foreach (string matchCode in serviceLocationData.MatchCodes)
                {
                    locationData.MatchCodes.Add(matchCode);
                }

                foreach (var locationFromService in serviceLocationData.Locations)
                {
                    // Only latitude, longitude and calculation method are carried over into each
                    // new Location; no other field of the service location is read.
                    Location locationToAdd = new Location()
                    {
                        Latitude = locationFromService.Latitude,
                        Longitude = locationFromService.Longitude,
                        CalculationMethod = locationFromService.CalculationMethod
                    };

                    locationData.Locations.Add(locationToAdd);
                }
            }

            return locationData;
        }

        /// <summary>
        /// Same copy as the LocationData overload, but it produces a GeocodeResult from the search
        /// proxy's GeocodeResult. The overload is chosen by the static type of the argument.
        /// </summary>
        internal static GeocodeResult ProcessLocationData(Telerik.Windows.Controls.Map.WPFBingSearchService.GeocodeResult serviceLocationData)
        {
            GeocodeResult locationData = null;

            if (serviceLocationData != null)
            {
                locationData = new GeocodeResult();
                locationData.Confidence = serviceLocationData.Confidence.ConvertTo<Confidence>();

                foreach (string matchCode in serviceLocationData.MatchCodes)
                {
                    locationData.MatchCodes.Add(matchCode);
                }

                foreach (var locationFromService in serviceLocationData.Locations)
                {
                    Location locationToAdd = new Location()
                    {
                        Latitude = locationFromService.Latitude,
                        Longitude = locationFromService.Longitude,
                        CalculationMethod = locationFromService.CalculationMethod
                    };

                    locationData.Locations.Add(locationToAdd);
                }
            }

            return locationData;
        }

        /// <summary>
        /// Geocode-proxy counterpart of the overload above. Changes to the copied fields should be
        /// made in all three ProcessLocationData overloads.
        /// </summary>
        internal static GeocodeResult ProcessLocationData(Telerik.Windows.Controls.Map.WPFBingGeocodeService.GeocodeResult serviceLocationData)
        {
            GeocodeResult locationData = null;

            if (serviceLocationData != null)
            {
                locationData = new GeocodeResult();
                locationData.Confidence = serviceLocationData.Confidence.ConvertTo<Confidence>();

                foreach (string matchCode in serviceLocationData.MatchCodes)
                {
                    locationData.MatchCodes.Add(matchCode);
                }

                foreach (var locationFromService in serviceLocationData.Locations)
                {
                    Location locationToAdd = new Location()
                    {
                        Latitude = locationFromService.Latitude,
                        Longitude = locationFromService.Longitude,
                        CalculationMethod = locationFromService.CalculationMethod
                    };

                    locationData.Locations.Add(locationToAdd);
                }
            }

            return locationData;
        }

        /// <summary>
        /// Takes object because the three proxies each have their own ResponseSummary type. Each is
        /// tried with "as", in the order search, route, geocode, and the first match builds the
        /// result. For example, a route summary leaves searchResponseSummary null, so the second
        /// branch runs. A null argument or any other type returns null.
        /// </summary>
        internal static ResponseSummary ProcessResponseSummary(object bingResponseSummary)
        {
            ResponseSummary result = null;
            Telerik.Windows.Controls.Map.WPFBingSearchService.ResponseSummary searchResponseSummary = bingResponseSummary as Telerik.Windows.Controls.Map.WPFBingSearchService.ResponseSummary;
            Telerik.Windows.Controls.Map.WPFBingRouteService.ResponseSummary routeResponseSummary = bingResponseSummary as Telerik.Windows.Controls.Map.WPFBingRouteService.ResponseSummary;
            Telerik.Windows.Controls.Map.WPFBingGeocodeService.ResponseSummary geocodeResponseSummary = bingResponseSummary as Telerik.Windows.Controls.Map.WPFBingGeocodeService.ResponseSummary;
            
            if (searchResponseSummary != null)
            {
                result = new ResponseSummary()
                {
                    Copyright = searchResponseSummary.Copyright,
                    FaultReason = searchResponseSummary.FaultReason,
                    StatusCode = searchResponseSummary.StatusCode.ConvertTo<ResponseStatusCode>()
                };
            }
            else if (routeResponseSummary != null)
            {
                result = new ResponseSummary()
                {
                    Copyright = routeResponseSummary.Copyright,
                    FaultReason = routeResponseSummary.FaultReason,
                    StatusCode = routeResponseSummary.StatusCode.ConvertTo<ResponseStatusCode>()
                };
            }
            else if (geocodeResponseSummary != null)
            {
                result = new ResponseSummary()
                {
                    Copyright = geocodeResponseSummary.Copyright,
                    FaultReason = geocodeResponseSummary.FaultReason,
                    StatusCode = geocodeResponseSummary.StatusCode.ConvertTo<ResponseStatusCode>()
                };
            }

            return result;
        }

        /// <summary>
        /// Writes into the caller's responseBase in place, setting only BrandLogoUri and
        /// ResponseSummary; RequestUserData and Error are left for the caller to set. If
        /// bingResponseBase matches none of the three proxy types, responseBase is not changed.
        /// responseBase must be non-null whenever a match occurs.
        /// </summary>
        internal static void ProcessResponseBase(object bingResponseBase, ResponseBase responseBase)
        {
            Telerik.Windows.Controls.Map.WPFBingSearchService.ResponseBase searchResponseBase = bingResponseBase as Telerik.Windows.Controls.Map.WPFBingSearchService.ResponseBase;
            Telerik.Windows.Controls.Map.WPFBingRouteService.ResponseBase routeResponseBase = bingResponseBase as Telerik.Windows.Controls.Map.WPFBingRouteService.ResponseBase;
            Telerik.Windows.Controls.Map.WPFBingGeocodeService.ResponseBase geocodeResponseBase = bingResponseBase as Telerik.Windows.Controls.Map.WPFBingGeocodeService.ResponseBase;

            if (searchResponseBase != null)
            {
                responseBase.BrandLogoUri = searchResponseBase.BrandLogoUri;
                // The nested summary is passed as its proxy type, and ProcessResponseSummary
                // detects that type again by casting.
                responseBase.ResponseSummary = ProcessResponseSummary(searchResponseBase.ResponseSummary);
            }
            else if (routeResponseBase != null)
            {
                responseBase.BrandLogoUri = routeResponseBase.BrandLogoUri;
                responseBase.ResponseSummary = ProcessResponseSummary(routeResponseBase.ResponseSummary);
            }
            else if (geocodeResponseBase != null)
            {
                responseBase.BrandLogoUri = geocodeResponseBase.BrandLogoUri;
                responseBase.ResponseSummary = ProcessResponseSummary(geocodeResponseBase.ResponseSummary);
            }
        }

        /// <summary>
        /// Reverse of ProcessAddress: it copies the local Address into an existing geocode-service
        /// Address, presumably one that belongs to a request being built. It does nothing unless
        /// both arguments are non-null.
        /// </summary>
        internal static void SetBingAddress(Address address, Telerik.Windows.Controls.Map.WPFBingGeocodeService.Address bingAddress)
        {
            if (bingAddress != null && address != null)
            {
                bingAddress.AddressLine = address.AddressLine;
                bingAddress.AdminDistrict = address.AdminDistrict;
                bingAddress.CountryRegion = address.CountryRegion;
                bingAddress.District = address.District;
                bingAddress.FormattedAddress = address.FormattedAddress;
                bingAddress.Locality = address.Locality;
                bingAddress.PostalCode = address.PostalCode;
                bingAddress.PostalTown = address.PostalTown;
            }
        }
    }
}
