/*
 * Six mouse behaviors; None is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum MouseBehavior
    {
        None,
        Center,
        SelectItem,
        ZoomToPoint,
        ZoomPointToCenter,
        ZoomToCenter
    }
}
