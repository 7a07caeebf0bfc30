/*
 * Drag behaviors None, Drag and Select; None is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum MouseDragBehavior
    {
        None,
        Drag,
        Select
    }
}
