/*
 * Contract for sources that handle BackgroundItemsRequest calls shaped as event handlers.
 */
namespace Telerik.Windows.Controls.Map
{
    public interface IMapVirtualizationSource
    {
        void BackgroundItemsRequest(object sender, BackgroundItemsRequestEventArgs eventArgs);
    }
}
