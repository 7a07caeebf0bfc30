/*
 * Exposes a group row to UI Automation as a custom control with the ExpandCollapse pattern, which
 * reads and sets the row's IsExpanded flag. Its name and automation id come from the
 * QueryableCollectionViewGroup in the row's DataContext. They fall back to the base values when
 * there is no such group or it has no key. Its item status writes several display properties of
 * the row ahead of the control's base status.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Automation.Peers
{
    public class GridViewGroupRowAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        public GridViewGroupRowAutomationPeer(GridViewGroupRow owner)
			: base(owner)
        {
        }

        protected override string GetHelpTextCore()
        {
            return "GridViewGroupRow";
        }

        internal GridViewGroupRow OwnerGroupRow
        {
            get
            {
                return (GridViewGroupRow)this.Owner;
            }
        }

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get 
            {
                // Only two states are ever reported: Collapsed when IsExpanded is false, Expanded
                // otherwise.
                if (!this.OwnerGroupRow.IsExpanded)
                {
                    return ExpandCollapseState.Collapsed;
                }

                return ExpandCollapseState.Expanded;
            }
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer answers ExpandCollapse itself; every other pattern is left to the base
            // peer.
            if (patternInterface == PatternInterface.ExpandCollapse)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetNameCore()
        {
            // The name is read from the DataContext group, not from the row's Group property that
            // the item status uses.
            QueryableCollectionViewGroup group = this.OwnerGroupRow.DataContext as QueryableCollectionViewGroup;
            if (group != null && group.Key != null)
            {
                return group.Key.ToString();
            }

            return base.GetNameCore();
        }

        protected override string GetAutomationIdCore()
        {
            QueryableCollectionViewGroup group = this.OwnerGroupRow.DataContext as QueryableCollectionViewGroup;
			if (group != null && group.Key != null)
            {
				// A group with key "Sales" at level 0 gives the id GroupRow_Sales_0. Equal keys on
				// different nesting levels therefore get different ids.
				return string.Format("GroupRow_{0}_{1}", group.Key.ToString(), group.Level);
            }

            return base.GetAutomationIdCore();
        }

        protected override string GetItemStatusCore()
        {
            if (this.OwnerGroupRow != null)
            {
                // Eight fields are written in a fixed order, each followed by "!#": group, header,
                // header height, indent background, expanded flag, level, row indicator visibility
                // and whether header aggregates are shown. Null references become empty fields, so
                // positions stay stable.
                string parameter = string.Format( 
                    "{0}!#{1}!#{2}!#{3}!#{4}!#{5}!#{6}!#{7}!#",
                    this.OwnerGroupRow.Group != null ? this.OwnerGroupRow.Group.ToString() : string.Empty,
                    this.OwnerGroupRow.Header != null ? this.OwnerGroupRow.Header.ToString() : string.Empty,
                    this.OwnerGroupRow.HeaderHeight.ToString(),
                    this.OwnerGroupRow.IndentBackground != null ? this.OwnerGroupRow.IndentBackground.ToString() : string.Empty,
                    this.OwnerGroupRow.IsExpanded.ToString(),
                    this.OwnerGroupRow.Level.ToString(),
                    this.OwnerGroupRow.RowIndicatorVisibility.ToString(),
                    this.OwnerGroupRow.ShowHeaderAggregates.ToString());
                return string.Format("{0}{1}", parameter, this.OwnerGroupRow.GetBaseControlItemStatus());
            }

            return string.Empty;
        }

        void IExpandCollapseProvider.Collapse()
        {
            // Collapse and Expand only set IsExpanded, and the reported state follows from that
            // flag the next time it is read.
            this.OwnerGroupRow.IsExpanded = false;
        }

        void IExpandCollapseProvider.Expand()
        {
            this.OwnerGroupRow.IsExpanded = true;
        }
    }
}
