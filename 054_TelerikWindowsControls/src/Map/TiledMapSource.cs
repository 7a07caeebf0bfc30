namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A source of square map tiles addressed by tile level and position. The tile level is the
    /// zoom level plus 8 (a 256 pixel wide world at zoom 0 is level 8).
    /// </summary>
    public abstract class TiledMapSource : MapSourceBase
    {
        private const int ZoomToTileLevel = 8;

        protected TiledMapSource(int minZoomLevel, int maxZoomLevel, int tileWidth, int tileHeight)
        {
            this.MinZoomLevel = minZoomLevel;
            this.MaxZoomLevel = maxZoomLevel;
            this.TileWidth = tileWidth;
            this.TileHeight = tileHeight;
        }

        /// <summary>Raised when tiles were invalidated and must be loaded again.</summary>
        internal event EventHandler<TileInvalidatedEventArgs> TileInvalidated;

        public int MinZoomLevel { get; private set; }

        public int MaxZoomLevel { get; private set; }

        public int TileWidth { get; private set; }

        public int TileHeight { get; private set; }

        internal Uri GetTileAtZoom(int zoomLevel, int tilePositionX, int tilePositionY)
        {
            return this.GetTile(ConvertZoomToTileLevel(zoomLevel), tilePositionX, tilePositionY);
        }

        internal string GetCachedTileNameAtZoom(int zoomLevel, int tilePositionX, int tilePositionY)
        {
            return this.GetCachedTileName(ConvertZoomToTileLevel(zoomLevel), tilePositionX, tilePositionY);
        }

        protected static int ConvertZoomToTileLevel(int zoomLevel)
        {
            return zoomLevel + ZoomToTileLevel;
        }

        protected static int ConvertTileToZoomLevel(int tileLevel)
        {
            return tileLevel - ZoomToTileLevel;
        }

        /// <summary>Gets the address of a tile, or null where there is none.</summary>
        protected virtual Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
        {
            return null;
        }

        /// <summary>Gets the name a tile is cached under.</summary>
        protected virtual string GetCachedTileName(int tileLevel, int tilePositionX, int tilePositionY)
        {
            string culture = this.Culture != null ? this.Culture.Name : string.Empty;
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2}_{3}_{4}", this.UniqueId, culture, tileLevel, tilePositionX, tilePositionY);
        }

        /// <summary>Has the images showing this source load a tile again (layer -1 stands for all layers).</summary>
        protected void InvalidateTileLayer(int tileLevel, int tilePositionX, int tilePositionY, int tileLayer)
        {
            EventHandler<TileInvalidatedEventArgs> handler = this.TileInvalidated;
            if (handler != null)
            {
                handler(this, new TileInvalidatedEventArgs(ConvertTileToZoomLevel(tileLevel), tilePositionX, tilePositionY));
            }
        }
    }

    /// <summary>Names a tile that must be loaded again.</summary>
    internal class TileInvalidatedEventArgs : EventArgs
    {
        public TileInvalidatedEventArgs(int zoomLevel, int tilePositionX, int tilePositionY)
        {
            this.ZoomLevel = zoomLevel;
            this.TilePositionX = tilePositionX;
            this.TilePositionY = tilePositionY;
        }

        public int ZoomLevel { get; private set; }

        public int TilePositionX { get; private set; }

        public int TilePositionY { get; private set; }
    }
}
