/*
 * Builds a web browser control that reports picked coordinate pairs through a callback, and
 * updates the map's location and heading.
 */
using System;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface IGeoLocationService
    {
        IWebBrowser CreateGeoLocationControl(Action<double, double> setLocationCallback);
        void UpdateMapLocationAndHeading(double latitude, double longitude, double heading);
    }
}
