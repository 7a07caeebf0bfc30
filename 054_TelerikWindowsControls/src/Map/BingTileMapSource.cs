/*
 * Supplies Bing tile addresses for a fixed imagery mode from a URL template returned by the
 * imagery metadata service. Initialize runs an optional session lookup, whose id then replaces the
 * application id as the token, followed by an asynchronous metadata request. The completion
 * handler stores the first result and raises InitializeCompleted. GetTile returns null until that
 * result is stored, then fills the template's token, culture, quadkey and subdomain placeholders.
 * Outside bird's-eye mode with caching enabled, the metadata is saved to cache storage on success
 * and read back from it when the service call fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Telerik.Windows.Controls.Map.VEWPFImageryService;
using System.Linq;
using System.ServiceModel;

namespace Telerik.Windows.Controls.Map
{
    public class BingTileMapSource : BingBaseMapSource
    {
        /// <summary>
        /// Holds the tile URL template and subdomain list. It is null until the metadata request
        /// completes, and stays null when the request returned nothing and no cached copy was
        /// found.
        /// </summary>
        ImageryMetadataResult tileInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="BingTileMapSource"/> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="labelVisible">if set to <c>true</c> [label visible].</param>
        /// <param name="applicationId">The application id.</param>
        protected BingTileMapSource(MapMode mode, bool labelVisible, string applicationId)
            : base(mode, labelVisible, applicationId)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            this.InitializeSession();
        }

        /// <summary>
        /// Interleaves the bits of X and Y from the highest level down, one base-4 digit per level:
        /// an X bit adds 1 and a Y bit adds 2. For tile (3, 5) at level 3 the digits are 2 (Y bit
        /// only), 1 (X bit only) and 3 (both), giving "213". A level of 0 or less gives an empty
        /// string.
        /// </summary>
        internal static string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            StringBuilder quadKey = new StringBuilder();
            for (int i = levelOfDetail; i > 0; i--)
            {
                char digit = '0';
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
        /// Gets cached tile name for storage.
        /// </summary>
        /// <param name="tileLevel">The tile level.</param>
        /// <param name="tilePositionX">The tile position X.</param>
        /// <param name="tilePositionY">The tile position Y.</param>
        /// <returns></returns>
        protected override string GetCachedTileName(int tileLevel, int tilePositionX, int tilePositionY)
        {
            return base.GetCachedTileName(tileLevel, tilePositionX, tilePositionY);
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
            if (this.tileInfo != null)
            {
                // The zoom level sets the quadkey length, one digit per level.
                int zoomLevel = BingBaseMapSource.ConvertTileToZoomLevel(tileLevel);

                string quadKey = TileXYToQuadKey(tilePositionX, tilePositionY, zoomLevel);

                string uri = this.tileInfo.ImageUri;
                uri = ProtocolHelper.SetScheme(uri);

                uri = uri.Replace("{token}", string.IsNullOrEmpty(this.SessionId) ? this.ApplicationId : this.SessionId);
                uri = uri.Replace("{culture}", this.Culture.Name);
                uri = uri.Replace("{quadkey}", quadKey);
                // The last quadkey digit, 0 to 3, indexes the subdomain list, so quadkey "213"
                // uses subdomain index 3.
                uri = uri.Replace("{subdomain}", this.tileInfo.ImageUriSubdomains[Convert.ToInt32(quadKey.Substring(quadKey.Length - 1), CultureInfo.InvariantCulture)]);

                // The filled template must form an absolute URI, or the Uri constructor throws.
                return new Uri(uri);
            }

            return null;
        }

        /// <summary>
        /// Initializes the image service.
        /// </summary>
        protected void InitializeImageryService()
        {
            // Clearing tileInfo first makes GetTile return null while the new request is
            // outstanding. With no application id nothing is requested, and no completion event is
            // raised.
            this.tileInfo = null;
            if (string.IsNullOrEmpty(this.ApplicationId))
            {
                return;
            }

            // The credentials carry the session id when one exists, else the application id. The
            // scheme option follows ProtocolHelper.Scheme.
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

            BasicHttpSecurityMode securityMode = ProtocolHelper.SecurityMode;
            BasicHttpBinding binding = new BasicHttpBinding(securityMode);
            // Limits are raised to int.MaxValue so the binding accepts large metadata replies.
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;

            string imageryUri = ProtocolHelper.Scheme + BingMapBirdsEyeSource.ProductionImageryServiceUri;
            EndpointAddress endpointAddress = new EndpointAddress(imageryUri);

            ImageryServiceClient client = new ImageryServiceClient(binding, endpointAddress);

            // A failure while starting the call is rethrown as a new Exception with the original
            // message. Later failures arrive through the handler's Error.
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

        /// <summary>
        /// Initializes the session.
        /// </summary>
        protected void InitializeSession()
        {
            // With sessions enabled, metadata is requested only after InitializeSessionCompleted;
            // otherwise it is requested right away.
            if (this.UseSession)
            {
                try
                {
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

        /// <summary>
        /// Cache key for the metadata, one file per map style: the style name plus ".xml".
        /// </summary>
        private string GetTileInfoCacheFileName()
        {
            return this.MapStyle.ToString() + ".xml";
        }

        /// <summary>
        /// Both branches end by raising InitializeCompleted; on failure the faulted event is raised
        /// first.
        /// </summary>
        private void ImageryService_GetImageryMetadataCompleted(object sender, GetImageryMetadataCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                if (e.Result.Results.Count() > 0)
                {
                    this.tileInfo = e.Result.Results[0];
                }
                else
                {
                    this.tileInfo = null;
                }

                // On success the metadata is serialized and saved so a later failed call can fall
                // back to it. Bird's-eye mode is excluded.
                if (this.IsTileCachingEnabled && this.CacheStorage != null && this.Mode != MapMode.Birdseye)
                {
                    // Save xml file as binary to the storage
                    DataContractSerializer serializer = new DataContractSerializer(typeof(ImageryMetadataResult));

                    using (MemoryStream stream = new MemoryStream())
                    {
                        serializer.WriteObject(stream, this.tileInfo);
                        // DateTime.MaxValue is passed as the save's date argument.
                        this.CacheStorage.Save(this.GetTileInfoCacheFileName(), DateTime.MaxValue, stream.ToArray());
                    }
                }
            }
            else
            {
                this.tileInfo = null;
                // On failure a cached copy, if present, restores tileInfo so tiles can still be
                // addressed. The fault is raised either way.
                if (this.IsTileCachingEnabled && this.CacheStorage != null && this.Mode != MapMode.Birdseye)
                {
                    // Check storage for saved tile info xml file
                    using (Stream tileFromStorage = this.CacheStorage.Load(this.GetTileInfoCacheFileName()))
                    {
                        if (tileFromStorage != null)
                        {
                            DataContractSerializer serializer = new DataContractSerializer(typeof(ImageryMetadataResult));
                            this.tileInfo = (ImageryMetadataResult)serializer.ReadObject(tileFromStorage);
                        }
                    }
                }
                this.RaiseInitializationFaulted(this.UniqueId, e.Error);
            }

            this.RaiseInitializeCompleted();
        }

        /// <summary>
        /// A JSON reply that cannot be parsed, or has no session id, leaves SessionId as it was,
        /// and the metadata request is sent either way. Only a failed download skips it and raises
        /// the fault event instead.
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
    }
}
