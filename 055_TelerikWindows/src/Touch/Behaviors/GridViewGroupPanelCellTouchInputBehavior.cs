/*
 * A touch behavior that turns a tap on a group panel cell into the same sort request a mouse click
 * makes. It flags the cell as tapped between tap down and tap up.
 */
using System.Windows;

namespace Telerik.Windows.Touch.Behaviors
{
    internal class GridViewGroupPanelCellTouchInputBehavior : TouchInputBehavior
    {
        private Telerik.Windows.Controls.GridView.GridViewGroupPanelCell Cell
        {
            get
            {
                return this.Owner as  Telerik.Windows.Controls.GridView.GridViewGroupPanelCell;
            }
        }

        public override void TapDown(Point position, int tapCount)
        {
            this.Cell.IsTapped = true;
            this.Handled = true;
        }

        public override void TapUp(Point position)
        {
            // Order matters here: IsTapped must still be true when RequestSortIfNeeded checks it.
            this.Cell.RequestSortIfNeeded();
            this.Cell.IsTapped = false;
        }
    }
}
