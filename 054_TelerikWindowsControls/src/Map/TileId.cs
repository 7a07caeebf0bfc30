namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Identifies a tile by its zoom level and its position at that level.
    /// </summary>
    public class TileId
    {
        public TileId(int level, int x, int y)
        {
            this.Level = level;
            this.X = x;
            this.Y = y;
        }

        public int Level { get; private set; }

        public int X { get; private set; }

        public int Y { get; private set; }
    }
}
