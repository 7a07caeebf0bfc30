/*
 * Grid-specific drag state that adds nothing to the shared DragDropState.
 */
namespace Telerik.Windows.DragDrop.Behaviors
{
    public class GridViewDragDropState : DragDropState
    {
    }
}
