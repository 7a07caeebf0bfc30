/*
 * Exposes a TreeListViewRow to UI Automation and adds the expand/collapse pattern by reading and
 * writing the row's IsExpanded property. GetPattern returns this peer for ExpandCollapse and
 * passes every other pattern to the base row peer. The item status appends the row's Level and its
 * parent row's text to the base item status, followed by the base control status.
 */
using System;
using System.Text;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeListView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes TreeListViewRowAutomationPeer types and their members to UI Automation.
    /// </summary>
    public class TreeListViewRowAutomationPeer : GridViewRowAutomationPeer, IExpandCollapseProvider
    {
        public TreeListViewRowAutomationPeer(TreeListViewRow owner)
            : base(owner)
        {
        }

        protected override string GetHelpTextCore()
        {
            return "TreeListViewRow";
        }

        /// <summary>
        /// Gets the owner as TreeListViewRowAutomationPeer.
        /// </summary>
        /// <value>
        /// The owner of the control as TreeListViewRowAutomationPeer instance.
        /// </value>
        internal TreeListViewRow OwnerTreeListViewRow
        {
            get
            {
                return (TreeListViewRow)this.Owner;
            }
        }

        protected override string GetItemStatusCore()
        {
            if (this.OwnerTreeListViewRow != null)
            {
                StringBuilder stateProperties = new StringBuilder();

                // Level comes first, then the parent row's ToString text, each ending in "!#". A
                // row with no parent still writes an empty segment and its separator, so the
                // number of segments stays the same.
                stateProperties.Append(String.Format("{0}!#", this.OwnerTreeListViewRow.Level.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerTreeListViewRow.ParentRow != null ? this.OwnerTreeListViewRow.ParentRow.ToString() : string.Empty));

                return String.Format("{0}{1}{2}", this.GetBaseItemStatusProperties(), stateProperties.ToString(), Telerik.Windows.Controls.AutomationExtensions.GetBaseControlItemStatus(this.OwnerTreeListViewRow));
            }

            return string.Empty;
        }

        #region IExpandCollapseProvider members

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                // The state depends only on IsExpanded, so only Collapsed and Expanded are
                // reported, even for a row that has no children.
                if (!this.OwnerTreeListViewRow.IsExpanded)
                    return ExpandCollapseState.Collapsed;
                else
                    return ExpandCollapseState.Expanded;
            }
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Returning this peer is what makes the explicitly implemented IExpandCollapseProvider
            // members reachable to automation clients.
            if (patternInterface == PatternInterface.ExpandCollapse)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        #endregion

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override string GetNameCore()
        {
            // The name is a fixed string for every row, unlike the tree list peer, which uses the
            // control's Name.
            return "TreeListViewRow";
        }

        void IExpandCollapseProvider.Collapse()
        {
            // Expand and Collapse write IsExpanded directly, so ExpandCollapseState reads back the
            // value they set.
            this.OwnerTreeListViewRow.IsExpanded = false;
        }

        void IExpandCollapseProvider.Expand()
        {
            this.OwnerTreeListViewRow.IsExpanded = true;
        }
    }
}
