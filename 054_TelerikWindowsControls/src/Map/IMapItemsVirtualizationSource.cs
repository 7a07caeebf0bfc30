/*
 * Contract for sources that handle MapItemsRequest calls shaped as event handlers.
 */
namespace Telerik.Windows.Controls.Map
{
    public interface IMapItemsVirtualizationSource
    {
        void MapItemsRequest(object sender, MapItemsRequestEventArgs eventArgs);
    }
}
