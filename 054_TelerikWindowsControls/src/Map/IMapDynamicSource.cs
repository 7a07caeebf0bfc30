/*
 * Contract for sources that handle ItemsRequest calls shaped as event handlers.
 */
namespace Telerik.Windows.Controls.Map
{
    public interface IMapDynamicSource
    {
        void ItemsRequest(object sender, ItemsRequestEventArgs eventArgs);
    }
}
