/*
 * Object exposed to the map page's JavaScript. The page calls SetLocation to report a location
 * picked on the map, which is forwarded to the callback. The page also reads the latest latitude,
 * longitude and heading that the host stores through UpdateCurrentLocationAndHeading.
 */
using System;
using System.Globalization;

namespace Telerik.BlackDragon.Client.Simulator.Services.GeoLocation
{
    internal class MapBridgeObject
    {
        private double latitude;
        private double longitude;
        private double heading;
        private readonly Action<double, double> setLocationCallback;

        public MapBridgeObject(Action<double, double> setLocationCallback)
        {
            this.setLocationCallback = setLocationCallback;
        }
        public void SetLocation(double latitude, double longitude)
        {
            this.setLocationCallback(latitude, longitude);
        }

        public void UpdateCurrentLocationAndHeading(double latitude, double longitude, double heading)
        {
            this.latitude = latitude;
            this.longitude = longitude;
            this.heading = heading;
        }

        public double GetLatitude()
        {
            return this.latitude;
        }

        public double GetLongitude()
        {
            return this.longitude;
        }

        public string GetHeadingString()
        {
            // Uses "F" with the invariant culture, which gives two decimals and a dot separator,
            // so 90.5 becomes "90.50" on any locale.
            return this.heading.ToString("F", CultureInfo.InvariantCulture);
        }
    }
}
