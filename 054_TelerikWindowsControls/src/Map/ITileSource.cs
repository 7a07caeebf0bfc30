/*
 * Internal contract for tile sources that are identified by a TileId and expose their own Dispose
 * method.
 */
namespace Telerik.Windows.Controls.Map
{
    internal interface ITileSource
    {
        TileId TileId
        {
            get;
        }

        void Dispose();
    }
}
