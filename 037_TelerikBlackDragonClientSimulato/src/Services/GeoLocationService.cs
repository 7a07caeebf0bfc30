using Telerik.BlackDragon.Client.Simulator.Services.GeoLocation;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Helpers;
using System;
using System.ComponentModel.Composition;
using System.IO;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    [Export(typeof(IGeoLocationService))]
    public class GeoLocationService : IGeoLocationService
    {
        private const string MapBridgeObjectName = "MapBridge";

        /// <summary>
        /// Replaced on each CreateGeoLocationControl call, so updates reach only the newest
        /// control's bridge; it is null until the first call.
        /// </summary>
        private MapBridgeObject mapBridgeObject;

        [Import]
        public IWebBrowserFactory WebBrowserFactory
        {
            get;
            set;
        }

        public IWebBrowser CreateGeoLocationControl(Action<double, double> setLocationCallback)
        {
            this.mapBridgeObject = new MapBridgeObject(setLocationCallback);

            var geoBrowser = this.WebBrowserFactory.Create("local://simulator/map.html");
            geoBrowser.RegisterJsObject(MapBridgeObjectName, this.mapBridgeObject);
            // Without this handler, map.html and its scripts would not be served from disk.
            geoBrowser.RequestResource += this.OnRequestResource;

            return geoBrowser;
        }

        public void UpdateMapLocationAndHeading(double latitude, double longitude, double heading)
        {
            // Updates that arrive before any control is created are dropped.
            if (this.mapBridgeObject != null)
            {
                this.mapBridgeObject.UpdateCurrentLocationAndHeading(latitude, longitude, heading);
            }
        }

        private void OnRequestResource(object sender, RequestResourceEventArgs args)
        {
            const string localSchemeAndHost = "local://simulator/";
            if (args.Url.StartsWith(localSchemeAndHost))
            {
                var relativePath = args.Url.Substring(localSchemeAndHost.Length);

                // A request that resolves outside the deployment content folder, for example
                // through .. segments, is left unanswered by this handler.
                var absolutePath = PathEx.Normalize(Path.Combine(WebBrowserResourcesHelper.DeploymentContentDirectory, relativePath));
                if (!IsWithinDirectory(WebBrowserResourcesHelper.DeploymentContentDirectory, absolutePath))
                {
                    return;
                }

                var stream = File.Open(absolutePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The MIME type comes from the extension: map.html gives text/html, a .js file
                // gives text/javascript and a .css file gives text/css. With no dot, LastIndexOf
                // returns -1, so the whole relative path is used.
                var mimeType = relativePath.Substring(relativePath.LastIndexOf('.') + 1);
                if (mimeType == "js")
                {
                    mimeType = "javascript";
                }
                mimeType = "text/" + mimeType;

                args.RespondWith(stream, mimeType);
            }
        }

        private static bool IsWithinDirectory(string directory, string path)
        {
            // Appending one separator to the trimmed root makes the case-insensitive prefix test
            // match whole folder names only.
            var root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
