/*
 * Automation action on a new-row peer, named for committing the row edit; its Invoke adds nothing
 * to the base action, and it reports a zero-size rectangle at the origin as its bounds.
 */
using System.Windows;

namespace Telerik.Windows.Automation.Peers
{    
    internal class RowCommitEditAutomationPeer : EditActionAutomationPeer<GridViewNewRowAutomationPeer>
    {
        public RowCommitEditAutomationPeer(GridViewNewRowAutomationPeer ownerCellPeer)
            : base(ownerCellPeer)
        {
        }

        internal override string Name
        {
            get { return "CommitRowEdit"; }
        }

        internal override void Invoke()
        {            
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
