/*
 * Automation action on a new-row peer that cancels the grid's current edit and then runs the base
 * action; it reports a zero-size rectangle at the origin as its bounds.
 */
using System.Windows;

namespace Telerik.Windows.Automation.Peers
{
    internal class RowCancelEditAutomationPeer : EditActionAutomationPeer<GridViewNewRowAutomationPeer>
    {
        public RowCancelEditAutomationPeer(GridViewNewRowAutomationPeer ownerCellPeer)
            : base(ownerCellPeer)
        {

        }

        internal override string Name
        {
            get { return "CancelRowEdit"; }
        }

        internal override void Invoke()
        {
            var gridViewRow = this.OwnerEditPeer.OwnerRow;            
            // The grid is reached through the owner peer's row, and its edit is cancelled before
            // the base action runs.
            gridViewRow.GridViewDataControl.CancelEdit();
            base.Invoke();
        }

        /// <summary>
        /// Gets the bounding rectangle in screen coordinates.
        /// </summary>
        /// <returns>The bounding rectangle.</returns>
        protected override Rect GetBoundingRectangleCore()
        {
            return new Rect(0d, 0d, 0d, 0d);
        }
    }
}
