using System;
using System.Globalization;
using System.Net;
using System.Text;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Gets an instance of a TileMap Source.
    /// </summary>
    /// <remarks>
    /// For more information please visit
    /// http://msdn.microsoft.com/en-us/library/bb299173.aspx
    /// </remarks>
    public class BingRestTileMapSource : BingRestBaseMapSource
    {
        /// <summary>
        /// Null until metadata arrives or is restored from the cache; while null, GetTile returns
        /// no tiles.
        /// </summary>
        private ImageryMetadata tileInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestTileMapSource" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="labelVisible">True for visible label or false otherwise.</param>
        /// <param name="applicationId">The application id.</param>
        protected BingRestTileMapSource(MapMode mode, bool labelVisible, string applicationId)
            : base(mode, labelVisible, applicationId)
        {
        }

        /// <summary>
        /// Initialize the source.
        /// </summary>
        public override void Initialize()
        {
            this.InitializeSession();
        }

        /// <summary>
        /// Interleaves the bits of X and Y from the most significant level down, one base-4 digit
        /// per level: X adds 1, Y adds 2. Example: X=3, Y=5, level 3 gives 0b011 and 0b101, read as
        /// "213". Level 0 or less gives an empty string.
        /// </summary>
        internal static string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            StringBuilder quadKey = new StringBuilder();
            // The key length equals levelOfDetail, so callers must pass the zoom level, not the
            // tile level.
            for (int i = levelOfDetail; i > 0; i--)
            {
                char digit = '0';
                // Bits of X and Y above levelOfDetail are ignored.
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0)
                {
                    digit++;
                }
                if ((tileY & mask) != 0)
                {
                    digit++;
                    digit++;
                }
                quadKey.Append(digit);
            }
            return quadKey.ToString();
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
            return base.GetCachedTileName(tileLevel, tilePositionX, tilePositionY);
        }

        /// <summary>
        /// Gets the URI of a tile from the specified tile positions and zoom level.
        /// </summary>
        /// <param name="tileLevel">The corresponding zoom level of the tile.</param>
        /// <param name="tilePositionX">The X position of the tile, normalized against the zoom level.</param>
        /// <param name="tilePositionY">The Y position of the tile, normalized against the zoom level.</param>
        /// <returns>A tile URI.</returns>
        protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
        {
            if (this.tileInfo != null)
            {
                // Tile levels and service zoom levels are offset from each other, so the quadkey
                // must be built from the converted value.
                int zoomLevel = ConvertTileToZoomLevel(tileLevel);
                string quadKey = TileXYToQuadKey(tilePositionX, tilePositionY, zoomLevel);

                string imageUrl = this.tileInfo.ImageUrl;
                imageUrl = ProtocolHelper.SetScheme(imageUrl);
                imageUrl = imageUrl.Replace("{culture}", this.Culture.Name);
                imageUrl = imageUrl.Replace("{quadkey}", quadKey);
                // The last quadkey digit (0-3) picks the subdomain, which spreads neighbouring
                // tiles across hosts. An empty quadkey fails here, and so does a subdomain list
                // shorter than four.
                imageUrl = imageUrl.Replace("{subdomain}", this.tileInfo.ImageUrlSubdomains[Convert.ToInt32(quadKey.Substring(quadKey.Length - 1), System.Globalization.CultureInfo.InvariantCulture)]);
                // The session id is preferred over the application id once a session has been
                // obtained.
                imageUrl = imageUrl + "&key=" + (string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId);

                return new Uri(imageUrl);
            }

            // Returns null until the metadata has loaded.
            return null;
        }

        /// <summary>
        /// Initialize the imagery service for the tile source.
        /// </summary>
        protected void InitializeImageryService()
        {
            // Cleared first so no tile is built from the old style's metadata while the new
            // request is in flight.
            this.tileInfo = null;
            // Without an application id no request is made, and initialization never completes.
            if (string.IsNullOrEmpty(this.ApplicationId))
            {
                return;
            }

            try
            {
                // The 0 in the arguments is passed into the format as its fourth argument.
                string imageryMetadataUriFormat = ProtocolHelper.Scheme + string.Format(System.Globalization.CultureInfo.InvariantCulture, ImageryMetadataServiceUri, new object[] { this.MapStyle, string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId, this.Culture, 0, ProtocolHelper.Scheme });
                WebClient downloadClient = new WebClient();
                downloadClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.ImageryService_GetImageryMetadataCompleted);
                downloadClient.DownloadStringAsync(new Uri(imageryMetadataUriFormat, UriKind.Absolute), null);
            }
            catch (Exception ex)
            {
                // Only errors raised while starting the request land here. Download failures
                // arrive later in the completion handler.
                throw new Exception(string.Format("Imagery Service Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Initialize the Session.
        /// </summary>
        protected void InitializeSession()
        { 
            // With sessions on, metadata is requested only after the session call finishes, so the
            // session id can be used as the key.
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
            // One cache file per map style, so road and aerial metadata are kept apart.
            return this.MapStyle + ".xml";
        }

        /// <summary>
        /// Handles the completion of the imagery metadata download.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Net.DownloadStringCompletedEventArgs"/> instance containing the event data.</param>
        private void ImageryService_GetImageryMetadataCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    // A response that cannot be parsed, or that has no resources, leaves tileInfo
                    // null rather than stale.
                    this.tileInfo = null;
                    
                    var jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(ImageryMetadataResponse));
                    ImageryMetadataResponse response;

                    using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(e.Result)))
                    {
                        response = jsonSerializer.ReadObject(ms) as ImageryMetadataResponse;
                    }

                    if (response != null && response.ResourceSets.Length > 0 && response.ResourceSets[0].Resources.Length > 0)
                    {
                        this.tileInfo = response.ResourceSets[0].Resources[0];
                    }
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                }

                // Writes whatever was parsed, null included, so an empty result replaces an
                // earlier cached one. Bird's-eye metadata depends on location, so it is never
                // cached.
                if (this.IsTileCachingEnabled && this.CacheStorage != null && this.Mode != MapMode.Birdseye)
                {
                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {
                        System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(ImageryMetadata));
                        serializer.WriteObject(memoryStream, this.tileInfo);

                        // DateTime.MaxValue keeps the entry from expiring.
                        this.CacheStorage.Save(this.GetTileInfoCacheFileName(), DateTime.MaxValue, memoryStream.ToArray());
                    }
                }
            }
            else
            {               
                // When offline, the last cached metadata lets tiles keep loading even though the
                // fault is raised.
                this.tileInfo = null;

                if (this.IsTileCachingEnabled && this.CacheStorage != null && this.Mode != MapMode.Birdseye)
                {
                    using (System.IO.Stream stream = this.CacheStorage.Load(this.GetTileInfoCacheFileName()))
                    {
                        if (stream != null)
                        {
                            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(ImageryMetadata));
                            this.tileInfo = (ImageryMetadata)serializer.ReadObject(stream);
                        }
                    }
                }

                // The fault is raised, then InitializeCompleted is still raised below, so
                // listeners get both events.
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
            }

            this.RaiseInitializeCompleted();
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

                    if (response != null && !string.IsNullOrEmpty(response.SessionId))
                    {
                        this.SessionId = response.SessionId;
                    }
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                }

                // Runs even when no session id came back; tiles then fall back to the application
                // id.
                this.InitializeImageryService();
            }
            else
            {
                // Without a session the imagery service is never started.
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
            }
        }
    }
}
