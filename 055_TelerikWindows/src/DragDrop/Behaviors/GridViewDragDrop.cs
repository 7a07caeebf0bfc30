using System.Windows.Controls;

namespace Telerik.Windows.DragDrop.Behaviors
{
    /// <summary>
    /// Represents a drag and drop feature for the <see cref="RadGridView"/>.
    /// </summary>
    public class GridViewDragDrop : DragDrop<GridViewDragDropHelper, GridViewDragDropBehavior, GridViewDragDropState>
    {
    }
}
