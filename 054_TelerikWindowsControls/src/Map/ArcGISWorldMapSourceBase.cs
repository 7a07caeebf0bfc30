using System;
using System.Text;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Base class for most of ArcGIS Server Mapping Web Services.
    /// </summary>
    public class ArcGisWorldMapSourceBase : TiledMapSource
    {
        /// <summary>
        /// The map server name is inserted unchanged; GetTile appends the tile path to this
        /// address.
        /// </summary>
        private const string UrlFormat = "http://server.arcgisonline.com/ArcGIS/rest/services/{0}/MapServer";
        private string url;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisWorldMapSourceBase"/> class.
        /// </summary>
        /// <param name="mapServerName">Name of the map server.</param>
        public ArcGisWorldMapSourceBase(string mapServerName) : base(1, 19, 256, 256)
        {
            this.url = string.Format(UrlFormat, mapServerName);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // There is nothing to fetch first, so initialization completes at once.
            this.RaiseInitializeCompleted();
        }

        /// <summary>
        /// Gets the specified tile uri.
        /// </summary>
        /// <param name="tileLevel">The tile level.</param>
        /// <param name="tilePositionX">The tile position X.</param>
        /// <param name="tilePositionY">The tile position Y.</param>
        /// <returns>The specified tile uri.</returns>
        protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
        {
            int zoomLevel = ConvertTileToZoomLevel(tileLevel);
            
            StringBuilder builder = new StringBuilder();
            // The row (Y) comes before the column (X); zoom 3, X 5, Y 2 gives
            // ".../MapServer/tile/3/2/5".
            builder.AppendFormat(
                "{0}/tile/{1}/{2}/{3}", 
                this.url,
                zoomLevel,
                tilePositionY,
                tilePositionX);

            Uri uri = new Uri(builder.ToString());

            return uri;
        }
    }
}
