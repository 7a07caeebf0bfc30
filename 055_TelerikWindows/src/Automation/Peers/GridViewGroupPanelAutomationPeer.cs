/*
 * Exposes the grouping panel to UI Automation as a list. Its children are narrowed down from the
 * base child peers to group panel cell peers, and other peers are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Telerik.Windows.Automation.Peers
{
    public class GridViewGroupPanelAutomationPeer : FrameworkElementAutomationPeer
    {
        public GridViewGroupPanelAutomationPeer(Telerik.Windows.Controls.GridView.GridViewGroupPanel owner)
			: base(owner)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.List;
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override string GetNameCore()
        {
            return "GridViewGroupPanel";
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            var children = base.GetChildrenCore();
            // A null or empty base list yields a new empty list, never null. The filter keeps
            // non-null peers whose runtime type GridViewGroupPanelCellAutomationPeer is assignable
            // to, that is, that type itself or one of its base classes.
            if (children != null && children.Count > 0)
            {
                return children
                    .Where(chp => chp != null &&
                        chp.GetType().IsAssignableFrom(typeof(GridViewGroupPanelCellAutomationPeer)))
                        .ToList();
            }

            return new List<AutomationPeer>();
        }
    }
}
