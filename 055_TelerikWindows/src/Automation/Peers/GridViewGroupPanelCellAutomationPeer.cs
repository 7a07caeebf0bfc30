/*
 * Exposes one cell of the grouping panel to UI Automation as a list item that supports the Invoke
 * pattern, and invoking it asks the cell to raise a sort grouping request. Its automation id comes
 * from the cell's content. Its item status puts the content and the sort direction ahead of the
 * control's base status.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    public class GridViewGroupPanelCellAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider
    {
        public GridViewGroupPanelCellAutomationPeer(GridViewGroupPanelCell owner)
			: base(owner)
        {
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only Invoke is answered by this peer itself; other patterns go to the base peer.
            if (patternInterface == PatternInterface.Invoke) 
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        protected override string GetHelpTextCore()
        {
            return "GridViewGroupPanelCell";
        }

        protected override AutomationControlType GetAutomationControlTypeCore() 
        {
            return AutomationControlType.ListItem;
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override string GetAutomationIdCore()
        {
            var contentControl = Owner as ContentControl;
            // With no content the id is an empty string rather than the base id.
            if (contentControl != null && contentControl.Content != null)
            {
                return contentControl.Content.ToString();
            }

            return string.Empty;
        }

        protected override string GetNameCore()
        {
            var name = base.GetNameCore();
            // A base name such as "Country" yields GridViewGroupPanelCell_Country, and an empty or
            // null one yields the bare type text.
            if (string.IsNullOrEmpty(name))
            {
                return "GridViewGroupPanelCell";
            }

            return string.Format("GridViewGroupPanelCell_{0}", name);
        }

        protected override string GetItemStatusCore()
        {
            var groupPanelCell = Owner as GridViewGroupPanelCell;
            if (groupPanelCell != null)
            {
                // Each field is followed by the "!#" separator. Content "Country" with
                // SortDirection Ascending gives "Country!#Ascending!#" before the base status. A
                // null content or direction leaves an empty field but keeps its separator, so
                // field positions stay fixed.
                string parameter = string.Format(
                    "{0}!#{1}!#",
                    groupPanelCell.Content != null ? groupPanelCell.Content.ToString() : string.Empty,
                    groupPanelCell.SortDirection != null ? groupPanelCell.SortDirection.ToString() : string.Empty);

                return string.Format("{0}{1}", parameter, groupPanelCell.GetBaseControlItemStatus());
            }

            return string.Empty;
        }

        void IInvokeProvider.Invoke()
        {
            var groupPanelCell = Owner as GridViewGroupPanelCell;
            if (groupPanelCell != null)
            {
                // The peer only raises the request, and nothing happens when the owner is not a
                // GridViewGroupPanelCell.
                groupPanelCell.RaiseRequestGroupAction(GroupingActionRequestType.Sort);
            }
        }
    }
}
