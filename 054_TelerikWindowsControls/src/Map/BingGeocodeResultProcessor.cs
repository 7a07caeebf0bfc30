/*
 * Converts one Bing geocode result into the map's GeocodeResult, copying location data, address,
 * display name, entity type and the best-view rectangle. The two overloads take the matching
 * result types from two generated service namespaces, search and geocode, and have identical
 * bodies. A null input yields null rather than an empty result.
 */
using Telerik.Windows.Controls.Map.WPFBingGeocodeService;

namespace Telerik.Windows.Controls.Map
{
    internal static class BingGeocodeResultProcessor
    {
        /// <summary>
        /// Converts Bing's GeocodeResult to Telerik's GeocodeResult.
        /// </summary>
        internal static GeocodeResult ProcessGeocodeResult(WPFBingSearchService.GeocodeResult bingGeoResult, RadMap mapControl)
        {
            GeocodeResult geoResult = null;
            if (bingGeoResult != null)
            {
                // ProcessLocationData creates the result object, and the remaining fields are set
                // on that object.
                geoResult = BingCommonHelper.ProcessLocationData(bingGeoResult);

                geoResult.Address = BingCommonHelper.ProcessAddress(bingGeoResult.Address);
                geoResult.DisplayName = bingGeoResult.DisplayName;
                geoResult.EntityType = bingGeoResult.EntityType;

                var northeast = new Location(bingGeoResult.BestView.Northeast.Latitude, bingGeoResult.BestView.Northeast.Longitude);
                var southwest = new Location(bingGeoResult.BestView.Southwest.Latitude, bingGeoResult.BestView.Southwest.Longitude);

                // The best view arrives as its northeast and southwest corners; the map control
                // passed in, possibly null, is assigned to the rectangle.
                var bestView = new LocationRect(northeast, southwest);
                bestView.MapControl = mapControl;
                geoResult.BestView = bestView;
            }

            return geoResult;
        }

        /// <summary>
        /// Converts Bing's GeocodeResult to Telerik's GeocodeResult.
        /// </summary>
        internal static GeocodeResult ProcessGeocodeResult(WPFBingGeocodeService.GeocodeResult bingGeoResult, RadMap mapControl)
        {
            GeocodeResult geoResult = null;
            if (bingGeoResult != null)
            {
                geoResult = BingCommonHelper.ProcessLocationData(bingGeoResult);

                geoResult.Address = BingCommonHelper.ProcessAddress(bingGeoResult.Address);
                geoResult.DisplayName = bingGeoResult.DisplayName;
                geoResult.EntityType = bingGeoResult.EntityType;

                var northeast = new Location(bingGeoResult.BestView.Northeast.Latitude, bingGeoResult.BestView.Northeast.Longitude);
                var southwest = new Location(bingGeoResult.BestView.Southwest.Latitude, bingGeoResult.BestView.Southwest.Longitude);

                var bestView = new LocationRect(northeast, southwest);
                bestView.MapControl = mapControl;
                geoResult.BestView = bestView;
            }

            return geoResult;
        }
    }
}
