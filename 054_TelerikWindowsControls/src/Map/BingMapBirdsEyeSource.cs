/*
 * Supplies Bing bird's-eye tile addresses, which depend on a scene fetched for the map's current
 * center. Initialize starts an asynchronous chain: an optional session lookup sets SessionId, then
 * an imagery metadata request is sent for the center of the provider's map, then a scene request
 * follows whose reply builds a BingBirdsEyeProjection. GetTile returns null until that chain has
 * set tileInfo, initialized and the projection. Every tile it returns after that is recorded per
 * zoom level, so InvalidateTiles can reload them when a different scene arrives. A large move of
 * the map center, or a tile the projection cannot place after the center moved, restarts the chain
 * at the metadata request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using Telerik.Windows.Controls.Map.VEWPFImageryService;

namespace Telerik.Windows.Controls.Map
{
    public class BingMapBirdsEyeSource : BingBaseMapSource
    {
        #region Fields

        /// <summary>
        /// Bird's-eye metadata from the last successful metadata request. It is reset to null when
        /// a new request starts, and it is also the user state that ties a scene reply to its
        /// request.
        /// </summary>
        ImageryMetadataBirdseyeResult tileInfo;
        /// <summary>
        /// Scene center of the previous projection. OpenReadCompleted compares it with the next one
        /// to tell first setup apart from a scene change.
        /// </summary>
        Location birdsEyeSceneCenterLocation;
        BingBirdsEyeProjection birdsEyeProjection;
        /// <summary>
        /// One dictionary per zoom level, indexed 0 to MaxZoomLevel, holding each tile returned by
        /// GetTile under a "layer_x_y" key.
        /// </summary>
        Dictionary<string, TileInformation>[] birdsEyeTiles;
        /// <summary>
        /// Set only by OpenReadCompleted once a projection exists, and cleared before each restart.
        /// GetTile returns null while it is false.
        /// </summary>
        bool initialized;
        /// <summary>
        /// Map center sent with the latest metadata request. It stays Location.Empty until the
        /// first request is sent.
        /// </summary>
        Location birdseyeCenter = Location.Empty;
        /// <summary>
        /// Held weakly so this source does not keep the provider alive. Provider returns null once
        /// the provider is collected.
        /// </summary>
        WeakReference provider;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BingMapBirdsEyeSource"/> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingMapBirdsEyeSource(string applicationId)
            : this(false, applicationId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BingMapBirdsEyeSource"/> class.
        /// </summary>
        /// <param name="labelVisible">if set to <c>true</c> [label visible].</param>
        /// <param name="applicationId">The application id.</param>
        protected BingMapBirdsEyeSource(bool labelVisible, string applicationId)
            : base(MapMode.Birdseye, labelVisible, applicationId)
        {
            // A dictionary is created for every zoom level up front, so GetTile and
            // InvalidateTiles can index by zoom without null checks.
            this.birdsEyeTiles = new Dictionary<string, TileInformation>[BingBaseMapSource.MaxZoomLevel + 1];
            for (int i = 0; i < this.birdsEyeTiles.Length; i++)
            {
                this.birdsEyeTiles[i] = new Dictionary<string, TileInformation>();
            }
        }

        #endregion

        #region Public Properties

        internal BingBirdsEyeProjection BingBirdsEyeProjection
        {
            get
            {
                return this.birdsEyeProjection;
            }
        }

        internal BingMapProvider Provider
        {
            get
            {
                if (this.provider != null && this.provider.IsAlive)
                {
                    return this.provider.Target as BingMapProvider;
                }

                return null;
            }
            set
            {
                this.provider = (value != null) ? new WeakReference(value) : null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            this.InitializeSession();
        }

        internal void InvalidateTiles()
        {
            for (int zoom = 0; zoom < this.birdsEyeTiles.Length; zoom++)
            {
                Dictionary<string, TileInformation> tiles = this.birdsEyeTiles[zoom];
                foreach (TileInformation item in tiles.Values)
                {
                    // The stored zoom index is converted back to a tile level for the base class's
                    // reload.
                    this.InvalidateTileLayer(BingBaseMapSource.ConvertZoomToTileLevel(zoom), item.X, item.Y, item.Layer);
                }

                // Each level is emptied after its reload, so only tiles requested from the new
                // scene are tracked afterwards.
                tiles.Clear();
            }
        }

        /// <summary>
        /// Restarts the metadata chain when the map center has moved more than 0.006 in latitude or
        /// longitude from the center of the last request. For example, a move of 0.004 in latitude
        /// and 0.007 in longitude gives dif 0.007, which triggers a restart. Before any request
        /// birdseyeCenter is Empty, so dif stays 0.
        /// </summary>
        internal void MapControl_CenterChanged(object sender, EventArgs e)
        {
            RadMap map = sender as RadMap;
            if (map != null)
            {
                double dif = 0;

                if (this.birdseyeCenter != Location.Empty)
                {
                    double latitudeChange = Math.Abs(this.birdseyeCenter.Latitude - map.Center.Latitude);
                    double longitudeChange = Math.Abs(this.birdseyeCenter.Longitude - map.Center.Longitude);

                    dif = Math.Max(latitudeChange, longitudeChange);
                }

                if (dif > 0.006)
                {
                    // Clearing initialized first makes GetTile return null until the new scene is
                    // ready.
                    this.initialized = false;
                    this.InitializeImageryService();
                }
            }
        }

        /// <summary>
        /// Gets cached tile name for storage.
        /// </summary>
        /// <param name="tileLevel">The tile level.</param>
        /// <param name="tilePositionX">The tile position X.</param>
        /// <param name="tilePositionY">The tile position Y.</param>
        /// <returns></returns>
        protected override string GetCachedTileName(int tileLevel, int tilePositionX, int tilePositionY)
        {
            // The cache name is derived from the final tile address, so a tile with no address yet
            // gets an empty name.
            Uri finalUri = GetTile(tileLevel, tilePositionX, tilePositionY);

            if (finalUri != null)
            {
                // Takes the values of the a and g query parameters. For "?a=123&g=45&" the name
                // becomes the map style followed by ".45x123". If the address does not match, both
                // groups are empty and the name ends in ".x".
                Regex regexPosition = new Regex(@"\?a\=([^\&]+)\&g\=([^\&]+)\&");
                Match mPosition = regexPosition.Match(finalUri.OriginalString);
                var postion = mPosition.Groups[2].Value + "x" + mPosition.Groups[1].Value;

                return this.MapStyle.ToString() + "." + postion;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the tile for the specified parameters.
        /// </summary>
        /// <param name="tileLevel">The tile level.</param>
        /// <param name="tilePositionX">The tile position X.</param>
        /// <param name="tilePositionY">The tile position Y.</param>
        /// <returns></returns>
        protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
        {
            // All three values are set only by the asynchronous chain, so no tile is available
            // until OpenReadCompleted has finished.
            if (this.tileInfo != null && this.initialized && this.BingBirdsEyeProjection != null)
            {
                int zoomLevel = BingBaseMapSource.ConvertTileToZoomLevel(tileLevel);
                string quadKey = BingTileMapSource.TileXYToQuadKey(tilePositionX, tilePositionY, zoomLevel);

                string uri = this.tileInfo.ImageUri;
                uri = ProtocolHelper.SetScheme(uri);

                uri = uri.Replace("{token}", string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId);
                uri = uri.Replace("{culture}", this.Culture.Name);
                uri = uri.Replace("{quadkey}", quadKey);
                // The last quadkey digit, 0 to 3, picks the subdomain, so quadkey "213" uses
                // ImageUriSubdomains[3].
                uri = uri.Replace("{subdomain}", this.tileInfo.ImageUriSubdomains[Convert.ToInt32(quadKey.Substring(quadKey.Length - 1), CultureInfo.InvariantCulture)]);

                // Levels below the metadata's lowest zoom get no address.
                if (this.tileInfo != null && zoomLevel < this.tileInfo.ZoomRange.From)
                {
                    return null;
                }

                // The projection turns the filled template and tile position into a final address,
                // or null when it cannot place the tile.
                Uri toReturn = this.BingBirdsEyeProjection.GetUri(uri, zoomLevel, tilePositionX, tilePositionY);

                // If the tile cannot be placed and the map center differs from the one used for
                // the request, the chain restarts for the new center.
                if (toReturn == null && this.birdseyeCenter != this.Provider.TilePresenter.MapControl.Center)
                {
                    this.initialized = false;
                    this.InitializeImageryService();
                }
                else
                {
                    // Otherwise the tile is remembered once per key under its zoom level, so a
                    // later InvalidateTiles reloads it. Layer is always 0 here.
                    TileInformation info = new TileInformation() { X = tilePositionX, Y = tilePositionY, Layer = 0 };
                    string key = string.Format("{0}_{1}_{2}", info.Layer, info.X, info.Y);

                    if (!this.birdsEyeTiles[BingBaseMapSource.ConvertTileToZoomLevel(tileLevel)].ContainsKey(key))
                    {
                        this.birdsEyeTiles[BingBaseMapSource.ConvertTileToZoomLevel(tileLevel)].Add(key, info);
                    }
                }

                return toReturn;
            }

            return null;
        }

        /// <summary>
        /// Initializes the image service.
        /// </summary>
        protected void InitializeImageryService()
        {
            // Clearing tileInfo makes GetTile return null. It also makes OpenReadCompleted drop a
            // scene reply that is still in flight for the old metadata.
            this.tileInfo = null;
            if (string.IsNullOrEmpty(this.ApplicationId))
            {
                return;
            }

            ImageryMetadataRequest req = new ImageryMetadataRequest()
            {
                Credentials = new Telerik.Windows.Controls.Map.VEWPFImageryService.Credentials { ApplicationId = string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId },
                Culture = this.Culture.Name,
                Style = this.MapStyle,
                Options = new ImageryMetadataOptions
                {
                    Heading = new Heading { Orientation = 45.0d },
                    UriScheme = ProtocolHelper.Scheme == "http" ? Map.VEWPFImageryService.UriScheme.Http : Map.VEWPFImageryService.UriScheme.Https
                }
            };



            // The request is only sent when the provider has a tile presenter, since its location
            // is that map's center. The center is kept for the scene request and for later change
            // checks.
            if (this.Provider.TilePresenter != null)
            {
                this.birdseyeCenter = this.Provider.TilePresenter.MapControl.Center;
                req.Options.Location = new Telerik.Windows.Controls.Map.VEWPFImageryService.Location { Latitude = this.birdseyeCenter.Latitude, Longitude = this.birdseyeCenter.Longitude };

                BasicHttpSecurityMode securityMode = ProtocolHelper.SecurityMode;
                BasicHttpBinding binding = new BasicHttpBinding(securityMode);
                // Buffer and message limits are raised to int.MaxValue so the binding does not
                // reject a large metadata reply.
                binding.MaxBufferSize = int.MaxValue;
                binding.MaxReceivedMessageSize = int.MaxValue;

                string imageryUri = ProtocolHelper.Scheme + BingMapBirdsEyeSource.ProductionImageryServiceUri;
                EndpointAddress endpointAddress = new EndpointAddress(imageryUri);

                ImageryServiceClient client = new ImageryServiceClient(binding, endpointAddress);

                // The handler is attached before the call starts. A failure while starting is
                // rethrown as a new Exception with the original message, while later failures
                // arrive in the handler's Error.
                client.GetImageryMetadataCompleted += this.ImageryService_GetImageryMetadataCompleted;
                try
                {
                    client.GetImageryMetadataAsync(req);
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Imagery Service Exception: {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Initializes the session.
        /// </summary>
        protected void InitializeSession()
        {
            // With sessions enabled, the session lookup runs first and InitializeSessionCompleted
            // goes on to the metadata request; otherwise the metadata request is sent directly.
            if (this.UseSession)
            {
                try
                {
                    // The logging URI format receives "0", the culture and the application id as
                    // its three arguments.
                    string sessionUri = ProtocolHelper.Scheme + string.Format(CultureInfo.InvariantCulture, BingMapBirdsEyeSource.LoggingServiceUri, "0", this.Culture, this.ApplicationId);
                    WebClient webClient = new WebClient();

                    webClient.DownloadStringCompleted += InitializeSessionCompleted;
                    webClient.DownloadStringAsync(new Uri(sessionUri, UriKind.Absolute));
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

        #endregion

        #region Private Methods

        private string GetTileInfoCacheFileName()
        {
            return this.MapStyle.ToString() + ".xml";
        }

        /// <summary>
        /// Only a first result that is a bird's-eye result is kept. Any other result, or no
        /// results, leaves tileInfo null and stops the chain without raising an event.
        /// </summary>
        private void ImageryService_GetImageryMetadataCompleted(object sender, GetImageryMetadataCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                if (e.Result.Results.Count() > 0)
                {
                    this.tileInfo = e.Result.Results[0] as ImageryMetadataBirdseyeResult;
                }
                else
                {
                    this.tileInfo = null;
                }

                if (this.tileInfo == null)
                {
                    return;
                }

                WebClient webClient = new WebClient();
                try
                {
                    webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(OpenReadCompleted);
                    // The scene is looked up for the stored request center and the map's current
                    // zoom level, with a North orientation.
                    string parameters = string.Format(CultureInfo.InvariantCulture, ProtocolHelper.Scheme + "://dev.virtualearth.net/services/v1/ImageryMetadataService/ImageryMetadataService.asmx/GetBirdsEyeSceneByLocation?latitude={0}&longitude={1}&level={2}&spinDirection=%22NoSpin%22&orientation=%22{3}%22&culture=%22en-us%22&format=json&rid=1227643110358", this.birdseyeCenter.Latitude, this.birdseyeCenter.Longitude, this.Provider.TilePresenter.MapControl.ZoomLevel, "North");

                    Uri sceneUri = new Uri(parameters);
                    // tileInfo is passed as user state so OpenReadCompleted can tell whether this
                    // reply still belongs to the current metadata.
                    webClient.OpenReadAsync(sceneUri, this.tileInfo);
                }
                catch
                { }
            }
            else
            {
                // A failed metadata call raises the faulted event with this source's UniqueId, and
                // InitializeCompleted is not raised.
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
            }
        }

        /// <summary>
        /// Reads the session id from the JSON reply. An unreadable reply or an empty id leaves
        /// SessionId as it was, and the metadata request still goes out with the application id.
        /// </summary>
        private void InitializeSessionCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    BingSession result = null;
                    var serializer = new DataContractJsonSerializer(typeof(BingSession));
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(e.Result)))
                    {
                        result = serializer.ReadObject(stream) as BingSession;
                    }

                    if (result != null && !string.IsNullOrEmpty(result.SessionId))
                    {
                        this.SessionId = result.SessionId;
                    }
                }
                catch (SerializationException)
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
                // A reply whose user state is no longer the current tileInfo came from an older
                // request and is dropped.
                if (this.tileInfo != e.UserState)
                {
                    return;
                }

                string response = BingBirdsEyeProjection.GetResponseString(e.Result, false);

                if (string.IsNullOrEmpty(response))
                {
                    return;
                }

                this.birdsEyeProjection = new BingBirdsEyeProjection(this.Provider, response, this.tileInfo, this.birdseyeCenter);
                // The provider raises its spatial reference change because a new projection has
                // replaced the previous one.
                this.Provider.RaiseSpatialReferenceChanged();

                Location birdsEyeSceneCenterLocation = this.birdsEyeProjection.GetSceneCenterLocation();
                // When the new scene center equals the stored one and the source is not yet
                // initialized, it only sets initialized and returns; InitializeCompleted is not
                // raised on this path.
                bool isInitialization = birdsEyeSceneCenterLocation == this.birdsEyeSceneCenterLocation && !this.initialized;

                this.birdsEyeSceneCenterLocation = birdsEyeSceneCenterLocation;
                if (isInitialization)
                {
                    this.initialized = true;
                    return;
                }

                // Otherwise every recorded tile is reloaded before initialized is set and
                // InitializeCompleted is raised.
                this.InvalidateTiles();
            }
            else
            {
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
                // The fault event is raised and initialization stops here.
                return;
            }

            this.initialized = true;

            this.RaiseInitializeCompleted();
        }

        #endregion
    }
}
