/*
 * Gives TreeListViewVirtualizingPanel its own automation peer type, which adds nothing and
 * inherits all of its behavior from the grid view virtualizing panel peer.
 */
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeListView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Automation peer for TreeListViewVirtualizingPanel.
    /// </summary>
    public class TreeListViewVirtualizingPanelAutomationPeer : GridViewVirtualizingPanelAutomationPeer
    {
        public TreeListViewVirtualizingPanelAutomationPeer(TreeListViewVirtualizingPanel owner)
            : base(owner)
        { 
        }
    }
}
