/*
 * Wheel behaviors None, ZoomToPoint and ZoomToCenter; None is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum MouseWheelBehavior
    {
        None,
        ZoomToPoint,
        ZoomToCenter
    }
}
