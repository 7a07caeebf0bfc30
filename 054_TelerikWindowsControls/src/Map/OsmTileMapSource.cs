namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Tiles of the OpenStreetMap kind: an address format with {prefix} (one of several host
    /// prefixes, to spread the requests), {zoom}, {x} and {y}.
    /// </summary>
    public class OsmTileMapSource : TiledMapSource
    {
        /// <summary>The host prefixes used where none are given.</summary>
        public static readonly string[] DefaultTilePathPrefixes = new string[] { "a", "b", "c" };

        private const int DefaultMaxZoomLevel = 18;

        public OsmTileMapSource(string tileUrlFormat)
            : this(tileUrlFormat, DefaultTilePathPrefixes, DefaultMaxZoomLevel)
        {
        }

        public OsmTileMapSource(string tileUrlFormat, string[] tilePathPrefixes, int maxZoomLevel)
            : base(1, maxZoomLevel, 256, 256)
        {
            this.SourceFormat = tileUrlFormat;
            this.SourcePrefixes = tilePathPrefixes;
            this.SourceMaxZoomLevel = maxZoomLevel;
        }

        protected internal string SourceFormat { get; private set; }

        protected internal string[] SourcePrefixes { get; private set; }

        protected internal int SourceMaxZoomLevel { get; private set; }

        /// <summary>
        /// Fills in the format. The prefix is chosen from the tile position, so a tile always
        /// comes from the same host.
        /// </summary>
        protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
        {
            int zoomLevel = ConvertTileToZoomLevel(tileLevel);
            if (zoomLevel > this.SourceMaxZoomLevel)
            {
                return null;
            }

            string prefix = this.SourcePrefixes != null && this.SourcePrefixes.Length > 0
                ? this.SourcePrefixes[(tilePositionX + tilePositionY) % this.SourcePrefixes.Length]
                : string.Empty;
            string url = this.SourceFormat
                .Replace("{prefix}", prefix)
                .Replace("{zoom}", zoomLevel.ToString(CultureInfo.InvariantCulture))
                .Replace("{x}", tilePositionX.ToString(CultureInfo.InvariantCulture))
                .Replace("{y}", tilePositionY.ToString(CultureInfo.InvariantCulture));
            return new Uri(url);
        }
    }
}
