namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// A tiled source without tiles: it gives the map's master image a tile size while no real
    /// source is shown.
    /// </summary>
    public class EmptyTileMapSource : TiledMapSource
    {
        public EmptyTileMapSource()
            : this(256, 256)
        {
        }

        public EmptyTileMapSource(int tileWidth, int tileHeight)
            : base(1, 20, tileWidth, tileHeight)
        {
        }
    }
}
