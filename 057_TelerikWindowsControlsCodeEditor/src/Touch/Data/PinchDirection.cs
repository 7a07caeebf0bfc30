/*
 * Direction of a pinch gesture: inward or outward.
 */
namespace Telerik.Windows.Controls.CodeEditor.Touch.Data
{
    enum PinchDirection
    {
        In,

        Out
    }
}
