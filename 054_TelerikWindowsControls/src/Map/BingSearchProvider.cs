/*
 * Sends a text query to the Bing Maps search web service and turns its reply into this library's
 * search result types. SearchAsync builds a fresh client per call, opens it, and runs the open
 * handler directly, which fills a Bing request and starts the asynchronous search. The completion
 * handler converts result sets, regions, shapes and typed results, closes the client, then the
 * close handler raises OnSearchCompleted. A private SearchDescriptor carries the request, client
 * and response through these steps as the user state. The distanceUnit field is shared state: it
 * is set before conversion so shape sizing can use it when no MapControl is attached.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.ServiceModel;
using Telerik.Windows.Controls.Map.WPFBingSearchService;
using Client = Telerik.Windows.Controls.Map.WPFBingSearchService.SearchServiceClient;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a service used to fetch search results from Bing Maps.
    /// </summary>
    public class BingSearchProvider : SearchProviderBase
    {
        /// <summary>
        /// Begins with "://" because the scheme part is prepended from ProtocolHelper.Scheme when
        /// the endpoint is built.
        /// </summary>
        private const string SearchServiceUri = "://dev.virtualearth.net/webservices/v1/searchservice/searchservice.svc";
        /// <summary>
        /// Unit used by GetLatitudeLongitudeSize when MapControl is null; it is taken from the map
        /// control if there is one, otherwise from the request, and refreshed when each search
        /// completes.
        /// </summary>
        private DistanceUnit distanceUnit;

        /// <summary>
        /// Initializes a new instance of the <see cref="BingSearchProvider" /> class.
        /// </summary>
        public BingSearchProvider()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BingSearchProvider" /> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingSearchProvider(string applicationId)
        {
            // Stores the id that SearchServiceOpenCompleted later sends as the request
            // credentials.
            this.ApplicationId = applicationId;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the application id.
        /// </summary>
        /// <value>The application id.</value>
        public string ApplicationId { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Search async method.
        /// </summary>
        /// <param name="request">The search request.</param>
        public override void SearchAsync(SearchRequest request)
        {
            // Recorded before anything else so the field is filled even though it is set again in
            // the completion handler.
            this.distanceUnit = this.MapControl != null ? this.MapControl.DistanceUnit : request.DistanceUnit;
            // The binding's security mode and the URL scheme both come from ProtocolHelper.
            BasicHttpSecurityMode securityMode = ProtocolHelper.SecurityMode;
            BasicHttpBinding binding = new BasicHttpBinding(securityMode);
            // Both limits are raised to Int32.MaxValue so large result sets are not rejected by
            // WCF's default message size limits.
            binding.MaxBufferSize = Int32.MaxValue;
            binding.MaxReceivedMessageSize = Int32.MaxValue;

            string addressUrl = ProtocolHelper.Scheme + SearchServiceUri;
            EndpointAddress address = new EndpointAddress(addressUrl);
            // A new client is created for every search, and it is closed in
            // SearchServiceSearchCompleted once the reply has been processed.
            Client searchService = new Client(binding, address);
            // Subscribed before the search starts so the reply is always handled by
            // SearchServiceSearchCompleted.
            searchService.SearchCompleted += new EventHandler<WPFBingSearchService.SearchCompletedEventArgs>(this.SearchServiceSearchCompleted);
            // The descriptor is passed as the user state through every later step, letting each
            // handler find the request, the client and the response it is building.
            SearchDescriptor descriptor = new SearchDescriptor()
            {
                Request = request,
                Client = searchService
            };

            try
            {
                // Open is synchronous, so the open handler is then called directly with a
                // hand-made AsyncCompletedEventArgs that carries the descriptor.
                searchService.Open();

                var args = new AsyncCompletedEventArgs(null, false, descriptor);
                this.SearchServiceOpenCompleted(this, args);
            }
            catch (Exception ex)
            {
                // Only the message of the caught exception is kept. An exception thrown inside
                // SearchServiceOpenCompleted is already wrapped there, so it reaches the caller
                // wrapped twice, with the prefix appearing twice.
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Search Service Exception: {0}", ex.Message));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies a Bing business result into a BusinessSearchResult. Each target collection is
        /// cleared first, so a reused target ends up holding exactly the source's entries rather
        /// than appending to them.
        /// </summary>
        private static void ProcessBusinessSearchResult(WPFBingSearchService.BusinessSearchResult bingSearch, BusinessSearchResult searchResult)
        {
            // Fills the shared base fields (distance, id, name, location data) before the
            // business-specific ones.
            ProcessSearchResult(bingSearch, searchResult);
            searchResult.AdditionalProperties.Clear();
            foreach (string propertyName in bingSearch.AdditionalProperties.Keys)
            {
                searchResult.AdditionalProperties[propertyName] = bingSearch.AdditionalProperties[propertyName];
            }

            searchResult.Address = BingCommonHelper.ProcessAddress(bingSearch.Address);

            searchResult.Categories.Clear();
            foreach (var categoryToCopy in bingSearch.Categories)
            {
                Category category = new Category()
                {
                    Id = categoryToCopy.Id,
                    Name = categoryToCopy.Name
                };

                searchResult.Categories.Add(category);
            }

            searchResult.CategorySpecificProperties.Clear();
            // Each category set is rebuilt as a new CategorySpecificPropertySet under the same
            // integer key, so the result does not share set objects with the service proxy.
            foreach (int key in bingSearch.CategorySpecificProperties.Keys)
            {
                var categorySpecificPropertySetToCopy = bingSearch.CategorySpecificProperties[key];
                CategorySpecificPropertySet categorySpecificPropertySet = new CategorySpecificPropertySet()
                {
                    CategoryName = categorySpecificPropertySetToCopy.CategoryName
                };

                foreach (string propertyName in categorySpecificPropertySetToCopy.Properties.Keys)
                {
                    categorySpecificPropertySet.Properties[propertyName] = categorySpecificPropertySetToCopy.Properties[propertyName];
                }

                searchResult.CategorySpecificProperties[key] = categorySpecificPropertySet;
            }

            searchResult.Neighborhoods.Clear();
            foreach (WPFBingSearchService.Neighborhood neighborhoodToCopy in bingSearch.Neighborhoods)
            {
                Neighborhood neighborhood = new Neighborhood()
                {
                    City = neighborhoodToCopy.City,
                    Id = neighborhoodToCopy.Id,
                    Name = neighborhoodToCopy.Name
                };

                searchResult.Neighborhoods.Add(neighborhood);
            }

            searchResult.PhoneNumber = bingSearch.PhoneNumber;
            searchResult.RatingCount = bingSearch.RatingCount;
            searchResult.ReviewCount = bingSearch.ReviewCount;
            searchResult.UserRating = bingSearch.UserRating;
            searchResult.Website = bingSearch.Website;
        }

        /// <summary>
        /// Same pattern as the business case: base fields first, then the additional properties are
        /// replaced and the description is copied.
        /// </summary>
        private static void ProcessCommunityContentSearchResult(WPFBingSearchService.CommunityContentSearchResult bingSearch, CommunityContentSearchResult searchResult)
        {
            ProcessSearchResult(bingSearch, searchResult);
            searchResult.AdditionalProperties.Clear();
            foreach (string propertyName in bingSearch.AdditionalProperties.Keys)
            {
                searchResult.AdditionalProperties[propertyName] = bingSearch.AdditionalProperties[propertyName];
            }

            searchResult.Description = bingSearch.Description;
        }

        /// <summary>
        /// Person results carry only an address and a phone number beyond the base fields.
        /// </summary>
        private static void ProcessPersonSearchResult(WPFBingSearchService.PersonSearchResult bingSearch, PersonSearchResult searchResult)
        {
            ProcessSearchResult(bingSearch, searchResult);
            searchResult.Address = BingCommonHelper.ProcessAddress(bingSearch.Address);
            searchResult.PhoneNumber = bingSearch.PhoneNumber;
        }

        /// <summary>
        /// Common step that every typed converter calls first, and the only step used for results
        /// of an unrecognised kind.
        /// </summary>
        private static void ProcessSearchResult(WPFBingSearchService.SearchResultBase bingSearch, SearchResultBase searchResult)
        {
            searchResult.Distance = bingSearch.Distance;
            searchResult.Id = bingSearch.Id;
            searchResult.Name = bingSearch.Name;
            searchResult.LocationData = BingCommonHelper.ProcessLocationData(bingSearch.LocationData);
        }

        /// <summary>
        /// Converts a single comparison; the operator enum is converted to its Bing counterpart
        /// through ConvertTo.
        /// </summary>
        private static void SetFilterExpression(WPFBingSearchService.FilterExpression bingFilter, FilterExpression filter)
        {
            bingFilter.CompareOperator = filter.CompareOperator.ConvertTo<WPFBingSearchService.CompareOperator>();
            bingFilter.FilterValue = filter.FilterValue;
            bingFilter.PropertyId = filter.PropertyId;
        }

        /// <summary>
        /// Converts a clause recursively, so nested clauses become nested Bing clauses. A child
        /// that is neither a FilterExpression nor a FilterExpressionClause is skipped, so it never
        /// reaches the service.
        /// </summary>
        private static void SetFilterExpressionClause(WPFBingSearchService.FilterExpressionClause bingFilter, FilterExpressionClause filter)
        {
            bingFilter.LogicalOperator = filter.LogicalOperator.ConvertTo<WPFBingSearchService.LogicalOperator>();
            // A new list is assigned each time, so any expressions already on the Bing clause are
            // discarded.
            bingFilter.Expressions = new ObservableCollection<WPFBingSearchService.FilterExpressionBase>();
            foreach (FilterExpressionBase expression in filter.Expressions)
            {
                WPFBingSearchService.FilterExpressionBase expressionToSet = null;
                FilterExpression exp = expression as FilterExpression;
                if (exp != null)
                {
                    expressionToSet = new WPFBingSearchService.FilterExpression();
                    SetFilterExpression(expressionToSet as WPFBingSearchService.FilterExpression, exp);
                }
                else
                {
                    FilterExpressionClause clause = expression as FilterExpressionClause;
                    if (clause != null)
                    {
                        expressionToSet = new WPFBingSearchService.FilterExpressionClause();
                        SetFilterExpressionClause(expressionToSet as WPFBingSearchService.FilterExpressionClause, clause);
                    }
                }

                if (expressionToSet != null)
                {
                    bingFilter.Expressions.Add(expressionToSet);
                }
            }
        }

        /// <summary>
        /// Does nothing when either argument is null, leaving the Bing options at their defaults; a
        /// request without SearchOptions therefore sends a default options object.
        /// </summary>
        private static void SetSearchOptions(WPFBingSearchService.SearchOptions bingOptions, SearchOptions options)
        {
            if (options != null && bingOptions != null)
            {
                bingOptions.AutocorrectQuery = options.AutocorrectQuery;
                bingOptions.Count = options.Count;
                // Filters stays null when options.Filters is null or of another type, so no filter
                // is sent.
                WPFBingSearchService.FilterExpressionBase filters = null;
                FilterExpression filterExpression = options.Filters as FilterExpression;
                if (filterExpression != null)
                {
                    filters = new WPFBingSearchService.FilterExpression();
                    SetFilterExpression(filters as WPFBingSearchService.FilterExpression, filterExpression);
                }
                else
                {
                    FilterExpressionClause filterExpressionClause = options.Filters as FilterExpressionClause;
                    if (filterExpressionClause != null)
                    {
                        filters = new WPFBingSearchService.FilterExpressionClause();
                        SetFilterExpressionClause(filters as WPFBingSearchService.FilterExpressionClause, filterExpressionClause);
                    }
                }

                bingOptions.Filters = filters;
                bingOptions.ListingType = options.ListingType.ConvertTo<WPFBingSearchService.ListingType>();
                bingOptions.ParseOnly = options.ParseOnly;
                bingOptions.Radius = options.Radius;
                bingOptions.SortOrder = options.SortOrder.ConvertTo<WPFBingSearchService.SortOrder>();
                bingOptions.StartingIndex = options.StartingIndex;
            }
        }

        /// <summary>
        /// Turns a width and height in distance units into a size in degrees around basePoint. The
        /// map control's own conversion is used when one is attached; otherwise a local
        /// approximation is applied.
        /// </summary>
        private Size GetLatitudeLongitudeSize(Location basePoint, double width, double height)
        {
            Size result;
            if (this.MapControl != null)
            {
                result = this.MapControl.GetLatitudeLongitudeSize(basePoint, width, height);
            }
            else
            {
                // Miles are turned into kilometres first, so the formula below always works in
                // kilometres.
                if (this.distanceUnit == DistanceUnit.Mile)
                {
                    width *= 1.609344;
                    height *= 1.609344;
                }

                // The width is divided by the cosine of the latitude, so the same distance covers
                // more degrees of longitude away from the equator. Example: 10 km at latitude 60
                // gives width 10 / 110 / 0.5 ≈ 0.1818 and height 10 / 1.852 / 60 ≈ 0.09.
                result = new Size(width / 110.0 / Math.Cos((basePoint.Latitude * Math.PI) / 180), height / 1.852 / 60);
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null region, which lets callers skip missing alternate regions and
        /// leave a result set's SearchRegion empty.
        /// </summary>
        private SearchRegion ProcessSearchRegion(WPFBingSearchService.SearchRegion bingSearchRegion)
        {
            SearchRegion searchRegion = null;
            if (bingSearchRegion != null)
            {
                // The same bounding area is converted twice, into a visual MapShape and into a
                // MapShapeData, so the region exposes both forms as separate objects.
                MapShape shape = this.ProcessShape(bingSearchRegion.BoundingArea);
                MapShapeData shapeData = this.ProcessShapeData(bingSearchRegion.BoundingArea);
                GeocodeResult locationOfSearchRegion = BingGeocodeResultProcessor.ProcessGeocodeResult(
                    bingSearchRegion.GeocodeLocation,
                    this.MapControl);

                searchRegion = new SearchRegion()
                {
                    BoundingArea = shape,
                    BoundingAreaData = shapeData,
                    GeocodeLocation = locationOfSearchRegion,
                    Source = bingSearchRegion.Source
                };
            }

            return searchRegion;
        }

        /// <summary>
        /// Recognises circles, polygons and rectangles; any other shape, or a null shape, gives
        /// null.
        /// </summary>
        private MapShape ProcessShape(WPFBingSearchService.ShapeBase bingShape)
        {
            MapShape shape = null;
            WPFBingSearchService.Circle circle = bingShape as WPFBingSearchService.Circle;
            WPFBingSearchService.Polygon polygon = bingShape as WPFBingSearchService.Polygon;
            WPFBingSearchService.Rectangle rectangle = bingShape as WPFBingSearchService.Rectangle;
            if (circle != null)
            {
                // The radius is passed as both width and height, so the circle becomes an ellipse
                // whose half-axes are the degree sizes of the radius.
                Size latLongSize = this.GetLatitudeLongitudeSize(new Location(circle.Center.Latitude, circle.Center.Longitude), circle.Radius, circle.Radius);

                // Location is the top-left corner, found by moving north by the half-height and
                // west by the half-width. Example: centre (60, 10), radius 10 km, no map control:
                // location ≈ (60.09, 9.8182), width ≈ 0.3636, height ≈ 0.18.
                shape = new MapEllipse()
                {
                    Location = new Location(circle.Center.Latitude + latLongSize.Height, circle.Center.Longitude - latLongSize.Width),
                    Width = 2.0 * latLongSize.Width,
                    Height = 2.0 * latLongSize.Height
                };
            }
            else if (polygon != null)
            {
                MapPolygon mapPolygon = new MapPolygon();
                LocationCollection locations = new LocationCollection();
                foreach (var vertex in polygon.Vertices)
                {
                    locations.Add(new Location(vertex.Latitude, vertex.Longitude));
                }

                mapPolygon.Points = locations;
                shape = mapPolygon;
            }
            else if (rectangle != null)
            {
                Location northeast = new Location(rectangle.Northeast.Latitude, rectangle.Northeast.Longitude);
                Location southwest = new Location(rectangle.Southwest.Latitude, rectangle.Southwest.Longitude);

                // The two opposite corners are turned into a LocationRect, whose northwest corner
                // and geographic size then position the rectangle.
                LocationRect rect = new LocationRect(northeast, southwest);

                shape = new MapRectangle()
                {
                    Location = rect.Northwest,
                    DegreeWidth = rect.GeoSize.Width,
                    DegreeHeight = rect.GeoSize.Height
                };
            }

            return shape;
        }

        /// <summary>
        /// Mirrors ProcessShape step for step but builds data objects (EllipseData, PolygonData,
        /// RectangleData). Any change to the geometry in one method needs the same change in the
        /// other.
        /// </summary>
        private MapShapeData ProcessShapeData(WPFBingSearchService.ShapeBase bingShape)
        {
            MapShapeData shape = null;
            WPFBingSearchService.Circle circle = bingShape as WPFBingSearchService.Circle;
            WPFBingSearchService.Polygon polygon = bingShape as WPFBingSearchService.Polygon;
            WPFBingSearchService.Rectangle rectangle = bingShape as WPFBingSearchService.Rectangle;
            if (circle != null)
            {
                Size latLongSize = this.GetLatitudeLongitudeSize(new Location(circle.Center.Latitude, circle.Center.Longitude), circle.Radius, circle.Radius);

                shape = new EllipseData()
                {
                    Location = new Location(circle.Center.Latitude + latLongSize.Height, circle.Center.Longitude - latLongSize.Width),
                    Width = 2.0 * latLongSize.Width,
                    Height = 2.0 * latLongSize.Height
                };
            }
            else if (polygon != null)
            {
                PolygonData polygonData = new PolygonData();
                LocationCollection locations = new LocationCollection();
                foreach (var vertex in polygon.Vertices)
                {
                    locations.Add(new Location(vertex.Latitude, vertex.Longitude));
                }

                polygonData.Points = locations;
                shape = polygonData;
            }
            else if (rectangle != null)
            {
                Location northeast = new Location(rectangle.Northeast.Latitude, rectangle.Northeast.Longitude);
                Location southwest = new Location(rectangle.Southwest.Latitude, rectangle.Southwest.Longitude);

                LocationRect rect = new LocationRect(northeast, southwest);

                shape = new RectangleData()
                {
                    Location = rect.Northwest,
                    Width = rect.GeoSize.Width,
                    Height = rect.GeoSize.Height
                };
            }

            return shape;
        }

        /// <summary>
        /// Runs right after the client opens: it builds the Bing request from the descriptor and
        /// starts the asynchronous search, passing the descriptor on as the user state.
        /// </summary>
        private void SearchServiceOpenCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                var descriptor = e.UserState as SearchDescriptor;
                WPFBingSearchService.SearchOptions searchOptions = new WPFBingSearchService.SearchOptions();
                SetSearchOptions(searchOptions, descriptor.Request.SearchOptions);
                // When a map control is attached its centre replaces the request's CurrentLocation
                // as the user's position, and its distance unit replaces the request's.
                WPFBingSearchService.UserLocation userLocation = new WPFBingSearchService.UserLocation()
                {
                    Latitude = this.MapControl != null ? this.MapControl.Center.Latitude : descriptor.Request.CurrentLocation.Latitude,
                    Longitude = this.MapControl != null ? this.MapControl.Center.Longitude : descriptor.Request.CurrentLocation.Longitude
                };

                WPFBingSearchService.UserProfile userProfile = new WPFBingSearchService.UserProfile()
                {
                    CurrentLocation = userLocation,
                    DistanceUnit = (this.MapControl != null ? this.MapControl.DistanceUnit : descriptor.Request.DistanceUnit).ConvertTo<WPFBingSearchService.DistanceUnit>()
                };

                WPFBingSearchService.SearchRequest searchRequest = new WPFBingSearchService.SearchRequest()
                {
                    Credentials = new WPFBingSearchService.Credentials()
                    {
                        ApplicationId = this.ApplicationId,
                    },

                    Culture = descriptor.Request.Culture.Name,
                    Query = descriptor.Request.Query,
                    SearchOptions = searchOptions,
                    UserProfile = userProfile
                };

                // The descriptor travels with the call so SearchServiceSearchCompleted can find
                // the request and the client again.
                descriptor.Client.SearchAsync(searchRequest, descriptor);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Search Service Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds the SearchResponse from the service reply. On error it sets only Error, so
        /// ResultSets stays empty. Either way the client is closed and the close handler is then
        /// called.
        /// </summary>
        private void SearchServiceSearchCompleted(object sender, WPFBingSearchService.SearchCompletedEventArgs e)
        {
            var descriptor = e.UserState as SearchDescriptor;
            // A response is always created, so the close handler and the SearchCompleted
            // subscribers never receive a null response.
            descriptor.Response = new SearchResponse();
            if (e.Error == null)
            {
                var response = e.Result;

                // Set again before any region is converted, because circle sizing reads this field
                // when there is no map control.
                this.distanceUnit = this.MapControl != null ? this.MapControl.DistanceUnit : descriptor.Request.DistanceUnit;
                BingCommonHelper.ProcessResponseBase(response, descriptor.Response);

                foreach (var resultSetToCopy in response.ResultSets)
                {
                    var resultSet = new SearchResultSet();
                    foreach (var alternativeSearchRegionToCopy in resultSetToCopy.AlternateSearchRegions)
                    {
                        SearchRegion region = this.ProcessSearchRegion(alternativeSearchRegionToCopy);
                        if (region != null)
                        {
                            resultSet.AlternateSearchRegions.Add(region);
                        }
                    }

                    foreach (var resultToCopy in resultSetToCopy.Results)
                    {
                        // The dispatch tries business, then community content, then person
                        // results; anything else is kept as a plain SearchResultBase holding only
                        // the shared fields.
                        WPFBingSearchService.BusinessSearchResult businessSearchResult = resultToCopy as WPFBingSearchService.BusinessSearchResult;
                        SearchResultBase resultBase;
                        if (businessSearchResult != null)
                        {
                            resultBase = new BusinessSearchResult();
                            ProcessBusinessSearchResult(businessSearchResult, resultBase as BusinessSearchResult);
                        }
                        else
                        {
                            WPFBingSearchService.CommunityContentSearchResult communityContentSearchResult = resultToCopy as WPFBingSearchService.CommunityContentSearchResult;
                            if (communityContentSearchResult != null)
                            {
                                resultBase = new CommunityContentSearchResult();
                                ProcessCommunityContentSearchResult(communityContentSearchResult, resultBase as CommunityContentSearchResult);
                            }
                            else
                            {
                                WPFBingSearchService.PersonSearchResult personSearchResult = resultToCopy as WPFBingSearchService.PersonSearchResult;
                                if (personSearchResult != null)
                                {
                                    resultBase = new PersonSearchResult();
                                    ProcessPersonSearchResult(personSearchResult, resultBase as PersonSearchResult);
                                }
                                else
                                {
                                    resultBase = new SearchResultBase();
                                    ProcessSearchResult(resultToCopy, resultBase);
                                }
                            }
                        }

                        resultSet.Results.Add(resultBase);
                    }

                    // May be null when the reply has no search region for this set.
                    resultSet.SearchRegion = this.ProcessSearchRegion(resultSetToCopy.SearchRegion);
                    descriptor.Response.ResultSets.Add(resultSet);
                }
            }
            else
            {
                descriptor.Response.Error = e.Error;
            }

            var args = new AsyncCompletedEventArgs(null, false, descriptor);
            // The client is closed before subscribers are notified, so handlers of the completion
            // event never see an open connection.
            BingCommonHelper.CloseClient(descriptor.Client);
            this.SearchServiceCloseCompleted(this, args);
        }

        /// <summary>
        /// Final step: copies the caller's UserData from the request onto the response, so callers
        /// can match replies to requests, and then raises the public completion event.
        /// </summary>
        private void SearchServiceCloseCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var descriptor = e.UserState as SearchDescriptor;
            descriptor.Response.RequestUserData = descriptor.Request.UserData;
            this.OnSearchCompleted(descriptor.Response);
        }

        #endregion

        /// <summary>
        /// Holds the per-search state that is passed as the user state between the open, search and
        /// close steps; one instance exists per SearchAsync call.
        /// </summary>
        private class SearchDescriptor
        {
            /// <summary>

            /// Gets or sets the client.

            /// </summary>

            /// <value>The client.</value>
            public Client Client { get; set; }

            /// <summary>

            /// Gets or sets the search request.

            /// </summary>

            /// <value>The request.</value>
            public SearchRequest Request { get; set; }

            /// <summary>

            /// Gets or sets the response.

            /// </summary>

            /// <value>The response.</value>
            public SearchResponse Response { get; set; }
        }
    }
}
