/*
 * Serves bird's-eye tiles from a Bing REST imagery service once a chain of asynchronous downloads
 * has finished. Initialize optionally asks for a session id, then InitializeImageryService
 * requests bird's-eye metadata for the current map center.
 * ImageryService_GetImageryMetadataCompleted then requests scene metadata, and OpenReadCompleted
 * builds the BingBirdsEyeProjection and marks the source initialized. GetTile returns URIs only
 * when metadata, projection and that flag are all present, and it records every tile it serves per
 * zoom level so InvalidateTiles can redraw them when the scene changes. MapControl_CenterChanged
 * restarts the metadata step when the map center drifts far enough from the center used for the
 * last request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Gets an instance of an TileMap Source.
    /// </summary>
    /// <remarks>
    /// For more information please visit
    /// http://msdn.microsoft.com/en-us/library/bb299173.aspx
    /// </remarks>
    public class BingRestBirdsEyeSource : BingRestBaseMapSource
    {
        /// <summary>
        /// Taken from the first resource of the first bird's-eye metadata set. Its ImageUrl
        /// template and subdomains build tile URLs, and it is reset to null at the start of every
        /// metadata request.
        /// </summary>
        private BirdseyeMetadata tileInfo;
        /// <summary>
        /// Scene center of the latest projection; OpenReadCompleted compares the next projection's
        /// scene center with it to decide whether served tiles must be invalidated.
        /// </summary>
        private Location birdsEyeSceneCenterLocation;
        private BingBirdsEyeProjection birdsEyeProjection;
        /// <summary>
        /// One dictionary per zoom level, keyed "layer_x_y", holding the tiles GetTile has handed
        /// out since the last invalidation.
        /// </summary>
        private Dictionary<string, TileInformation>[] birdsEyeTiles;

        /// <summary>
        /// Set only by OpenReadCompleted and cleared whenever the metadata chain restarts; GetTile
        /// yields nothing while it is false.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Map center used for the latest metadata request; it stays Location.Empty until the first
        /// request is made.
        /// </summary>
        private Location birdseyeCenter = Location.Empty;
        /// <summary>
        /// Weak reference, so this source does not keep its provider alive; the getter returns null
        /// once the target is collected or when it was never set.
        /// </summary>
        private WeakReference provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestBirdsEyeSource" /> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingRestBirdsEyeSource(string applicationId) :
            this(false, applicationId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestBirdsEyeSource" /> class.
        /// </summary>
        /// <param name="labelVisible">True for visible label or false otherwise.</param>
        /// <param name="applicationId">The application id.</param>
        protected BingRestBirdsEyeSource(bool labelVisible, string applicationId)
            : base(MapMode.Birdseye, labelVisible, applicationId)
        {
            // Sized MaxZoomLevel + 1 so every zoom level from 0 to MaxZoomLevel, as returned by
            // ConvertTileToZoomLevel in GetTile, has its own dictionary.
            this.birdsEyeTiles = new Dictionary<string, TileInformation>[MaxZoomLevel + 1];
            for (int i = 0; i < this.birdsEyeTiles.Length; i++)
            {
                this.birdsEyeTiles[i] = new Dictionary<string, TileInformation>();
            }
        }

        internal BingBirdsEyeProjection BingBirdsEyeProjection
        {
            get
            {
                return this.birdsEyeProjection;
            }
        }

        internal BingRestMapProvider Provider
        {
            get
            {
                if (this.provider != null && this.provider.IsAlive)
                {
                    return this.provider.Target as BingRestMapProvider;
                }
                return null;
            }
            set
            {
                this.provider = (value != null) ? new WeakReference(value) : null;
            }
        }


        /// <summary>
        /// Initialize the source.
        /// </summary>
        public override void Initialize()
        {
            this.InitializeSession();
        }

        internal void InvalidateTiles()
        {
            // The array index is a zoom level, so it is converted back to a tile level before
            // invalidating. Each layer is cleared afterwards so tiles are recorded again as
            // GetTile serves them.
            for (int i = 0; i < this.birdsEyeTiles.Length; i++)
            {
                Dictionary<string, TileInformation> birdsEyeLayer = this.birdsEyeTiles[i];
                foreach (TileInformation tile in birdsEyeLayer.Values)
                {
                    this.InvalidateTileLayer(ConvertZoomToTileLevel(i), tile.X, tile.Y, tile.Layer);
                }
                birdsEyeLayer.Clear();
            }
        }

        /// <summary>
        /// Attached to the map's CenterChanged by the provider while this source is current.
        /// </summary>
        internal void MapControl_CenterChanged(object sender, EventArgs e)
        {
            RadMap map = sender as RadMap;
            if (map != null)
            {
                double diff = 0.0;
                // With no earlier request the difference stays 0, so nothing is restarted here;
                // the first request comes from Initialize.
                if (this.birdseyeCenter != Location.Empty)
                {
                    double latDif = Math.Abs(this.birdseyeCenter.Latitude - map.Center.Latitude);
                    double lonDif = Math.Abs(this.birdseyeCenter.Longitude - map.Center.Longitude);

                    // Uses the larger of the two deltas, in degrees. Moving from (47.6200,
                    // -122.3500) to (47.6230, -122.3570) gives 0.003 and 0.007, so the maximum of
                    // 0.007 exceeds 0.006 and a new request starts.
                    diff = Math.Max(latDif, lonDif);
                }

                if (diff > 0.006)
                {
                    this.initialized = false;
                    this.InitializeImageryService();
                }
            }
        }

        /// <summary>
        /// Gets a name which will be used to store the cached tile
        /// </summary>
        /// <param name="tileLevel">The tile level.</param>
        /// <param name="tilePositionX">The tile X coordinate.</param>
        /// <param name="tilePositionY">The tile Y coordinate.</param>
        /// <returns>
        /// The name of the cached tile.
        /// </returns>
        protected override string GetCachedTileName(int tileLevel, int tilePositionX, int tilePositionY)
        {
            Uri tileUri = GetTile(tileLevel, tilePositionX, tilePositionY);
            if (tileUri != null)
            {
                // Captures the values of the a and g query parameters. For "...?a=123&g=456&..."
                // the name becomes MapStyle + ".456x123". When nothing matches, both groups are
                // empty and the name is MapStyle + ".x".
                Regex regex = new Regex(@"\?a\=([^\&]+)\&g\=([^\&]+)\&");
                Match match = regex.Match(tileUri.OriginalString);

                string guid = match.Groups[2].Value + "x" + match.Groups[1].Value; // You need both guid and target id to create the folder structure for the tile

                return this.MapStyle + "." + guid;
            }
            // GetTile returns null before initialization or below ZoomMin, so no cache name can be
            // derived then.
            return string.Empty;
        }

        protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
        {
            if (this.tileInfo != null && this.initialized && this.BingBirdsEyeProjection != null)
            {
                int zoomLevel = ConvertTileToZoomLevel(tileLevel);
                // Each quadkey digit combines one bit of X (adds 1) and one of Y (adds 2), taken
                // from the highest level down. For x=3, y=5 at zoom 3 this gives "213".
                string quadKey = BingRestTileMapSource.TileXYToQuadKey(tilePositionX, tilePositionY, zoomLevel);

                string imageUrl = this.tileInfo.ImageUrl;
                imageUrl = ProtocolHelper.SetScheme(imageUrl);
                imageUrl = imageUrl.Replace("{culture}", this.Culture.Name);
                imageUrl = imageUrl.Replace("{quadkey}", quadKey);
                // The last quadkey digit, 0 to 3, is used as the index into ImageUrlSubdomains;
                // for "213" entry 3 is used, so neighbouring tiles can map to different
                // subdomains.
                imageUrl = imageUrl.Replace("{subdomain}", this.tileInfo.ImageUrlSubdomains[Convert.ToInt32(quadKey.Substring(quadKey.Length - 1), System.Globalization.CultureInfo.InvariantCulture)]);
                // A session id, once obtained, is sent in place of the application id.
                imageUrl = imageUrl + "&key=" + (string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId);

                if (this.tileInfo != null && zoomLevel < this.tileInfo.ZoomMin)
                {
                    return null;
                }

                // The projection maps the tile into the current scene. A null URI while the map
                // has moved since the last request restarts the metadata chain. Any other outcome,
                // including a null URI with an unchanged center, records the tile.
                Uri uri = this.BingBirdsEyeProjection.GetUri(imageUrl, zoomLevel, tilePositionX, tilePositionY);
                if (uri == null && this.birdseyeCenter != this.Provider.TilePresenter.MapControl.Center)
                {
                    this.initialized = false;
                    this.InitializeImageryService();
                }
                else
                {
                    TileInformation tile = new TileInformation() { X = tilePositionX, Y = tilePositionY, Layer = 0 };
                    // Layer is always 0 here, so tile (12, 34) gets the key "0_12_34"; an already
                    // recorded key is not added twice.
                    string key = string.Format("{0}_{1}_{2}", tile.Layer, tile.X, tile.Y);

                    if (!this.birdsEyeTiles[ConvertTileToZoomLevel(tileLevel)].ContainsKey(key))
                    {
                        this.birdsEyeTiles[ConvertTileToZoomLevel(tileLevel)].Add(key, tile);
                    }
                }
                return uri;
            }

            return null;
        }


        /// <summary>
        /// Initialize the imagery service for the tile source.
        /// </summary>
        protected void InitializeImageryService()
        {
            // Cleared first so GetTile returns null until fresh metadata arrives. Without an
            // application id the chain stops here and the source never initializes.
            this.tileInfo = null;
            if (string.IsNullOrEmpty(this.ApplicationId))
            {
                return;
            }

            if (this.Provider.TilePresenter != null)
            {
                // Saved so the follow-up scene request and later center comparisons use the same
                // point.
                this.birdseyeCenter = this.Provider.TilePresenter.MapControl.Center;

                WebClient downloadClient = new WebClient();
                try
                {
                    // The arguments fill the placeholders of BirdseyeMetadataServiceUri in the
                    // order given. The value 45 is also sent as dir in the follow-up request built
                    // in ImageryService_GetImageryMetadataCompleted.
                    string metadataServiceUriFormat = ProtocolHelper.Scheme + string.Format(System.Globalization.CultureInfo.InvariantCulture, BirdseyeMetadataServiceUri, new object[] { this.MapStyle, this.birdseyeCenter.Latitude, this.birdseyeCenter.Longitude, string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId, this.Culture, 45, ProtocolHelper.Scheme });
                    downloadClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.ImageryService_GetImageryMetadataCompleted);
                    downloadClient.DownloadStringAsync(new Uri(metadataServiceUriFormat, UriKind.Absolute), null);
                }
                catch (Exception ex)
                {
                    // Only failures raised while building or starting the request land here;
                    // download errors arrive later through e.Error in the completion handler.
                    throw new Exception(string.Format("Imagery Service Exception: {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Initialize the Session.
        /// </summary>
        protected void InitializeSession()
        {
            // With sessions on, InitializeSessionCompleted continues to InitializeImageryService
            // once the session request succeeds; otherwise metadata is requested directly.
            if (this.UseSession)
            {
                try
                {
                    string sessionUriFormat = ProtocolHelper.Scheme + string.Format(CultureInfo.InvariantCulture, LoggingServiceUri, new object[] { "0", this.Culture, this.ApplicationId });

                    WebClient downloadClient = new WebClient();
                    downloadClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.InitializeSessionCompleted);
                    downloadClient.DownloadStringAsync(new Uri(sessionUriFormat, UriKind.Absolute), null);
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Imagery Service Exception: {0}", ex.Message));
                }
            }
            else
            {
                this.InitializeImageryService();
            }
        }


        private String GetTileInfoCacheFileName()
        {
            return this.MapStyle + ".xml";
        }

        /// <summary>
        /// Handles the completion of the bird's eye metadata download.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Net.DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
        private void ImageryService_GetImageryMetadataCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {

                try
                {
                    this.tileInfo = null;
                    
                    var jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(BirdseyeMetadataResponse));
                    BirdseyeMetadataResponse response;

                    using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(e.Result)))
                    {
                        response = jsonSerializer.ReadObject(ms) as BirdseyeMetadataResponse;
                    }

                    // Only the first resource of the first resource set is used; an empty response
                    // leaves tileInfo null.
                    if (response != null && response.ResourceSets.Length > 0 && response.ResourceSets[0].Resources.Length > 0)
                    {
                        this.tileInfo = response.ResourceSets[0].Resources[0];
                    }
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                }

                // Reached with null after malformed JSON as well, since the SerializationException
                // is swallowed above. The chain then ends without completing or faulting.
                if (this.tileInfo == null)
                {
                    return;
                }

                WebClient client = new WebClient();
                client.OpenReadCompleted += new OpenReadCompletedEventHandler(this.OpenReadCompleted);

                // Asks for scene metadata at the saved center, at the map's current zoom level and
                // direction 45.
                string url = String.Format(System.Globalization.CultureInfo.InvariantCulture, ProtocolHelper.Scheme + "://dev.virtualearth.net/REST/v1/Imagery/Metadata/Birdseye/{0},{1}?zl={2}&dir={3}&c={4}&output=json&rid=122764311035&key={5}", this.birdseyeCenter.Latitude, this.birdseyeCenter.Longitude, this.Provider.TilePresenter.MapControl.ZoomLevel, "45", this.Culture.Name, string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId);
                Uri imageryMetadataUri = new Uri(url);
                // The current tileInfo travels as user state so OpenReadCompleted can ignore
                // replies that belong to an older request.
                client.OpenReadAsync(imageryMetadataUri, this.tileInfo);
            }
            else
            {
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
            }
        }


        /// <summary>
        /// Handles the completion of the session request.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Net.DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
        private void InitializeSessionCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    var jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(BingSession));
                    BingSession response;

                    using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(e.Result)))
                    {
                        response = jsonSerializer.ReadObject(ms) as BingSession;
                    }

                    // An empty or missing session id keeps the previous SessionId. The imagery
                    // request below runs even when parsing failed.
                    if (response != null && !string.IsNullOrEmpty(response.SessionId))
                    {
                        this.SessionId = response.SessionId;
                    }
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                }

                this.InitializeImageryService();
            }
            else
            {
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
            }
        }




        private void OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // Reference comparison: a newer metadata request has replaced tileInfo, so this
                // reply is stale.
                if (e.UserState != this.tileInfo)
                {
                    return;
                }

                string responseString = Telerik.Windows.Controls.Map.BingBirdsEyeProjection.GetResponseString(e.Result, true);
                if (string.IsNullOrEmpty(responseString))
                {
                    return;
                }

                // The provider returns this projection as its SpatialReference in bird's-eye mode,
                // so it is told to re-read it.
                this.birdsEyeProjection = new BingBirdsEyeProjection(this.Provider, responseString, this.tileInfo, this.birdseyeCenter);
                this.Provider.RaiseSpatialReferenceChanged();

                Location newBirdsEyeSceneCenterLocation = this.birdsEyeProjection.GetSceneCenterLocation();
                // True only when the scene did not change and the source is not yet initialized.
                // Re-initializing after a small center move that lands in the same scene just sets
                // the flag and returns, without invalidating tiles or raising InitializeCompleted.
                bool initialize = newBirdsEyeSceneCenterLocation == this.birdsEyeSceneCenterLocation && !this.initialized;
                this.birdsEyeSceneCenterLocation = newBirdsEyeSceneCenterLocation;

                if (initialize)
                {
                    this.initialized = true;
                    return;
                }

                this.InvalidateTiles();
            }
            else
            {
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
                // The fault has been reported, so the source is not marked as initialized.
                return;
            }

            // Reached after a scene change; tiles were invalidated above before completion is
            // announced.
            this.initialized = true;
            this.RaiseInitializeCompleted();
        }

    }
}
