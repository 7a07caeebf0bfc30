/*
 * Exposes a RadTreeListView to UI Automation as a DataGrid, taking its name, class name, help text
 * and item status from the owning control. The status string joins three parts: the base item
 * status properties, eight of the control's tree and drag-drop settings each ending in "!#", and
 * the base control status from AutomationExtensions. Each data item gets a
 * GridViewDataItemAutomationPeer with this peer as its parent.
 */
using System;
using System.Text;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes RadTreeListViewAutomationPeer types and their members to UI Automation.
    /// </summary>
    public class RadTreeListViewAutomationPeer : GridViewDataControlAutomationPeer
    {
        /// <summary>
        /// Requests the item peers as soon as the base peer has been set up, rather than waiting
        /// for the first automation query.
        /// </summary>
        public RadTreeListViewAutomationPeer(RadTreeListView owner)
            : base(owner)
        {
            this.GetItemPeers();
        }

        /// <summary>
        /// Gets the owner of the control.
        /// </summary>
        /// <value>
        /// The owner of the control.
        /// </value>
        internal RadTreeListView OwnerRadTreeListView
        {
            get
            {
                // The constructor only accepts a RadTreeListView, so this cast matches the owner
                // it was given.
                return (RadTreeListView)this.Owner;
            }
        }

        protected override string GetItemStatusCore()
        {
            if (this.OwnerRadTreeListView != null)
            {
                // Each setting is written as its ToString text followed by "!#" in a fixed order,
                // so readers split by position; for example, AutoExpandItems true and
                // AutoLoadHierarchy false begin the segment with "True!#False!#".
                StringBuilder stateProperties = new StringBuilder();

                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.AutoExpandItems.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.AutoLoadHierarchy.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.HierarchyColumnIndex.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.HierarchyIndent.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.IsDragDropEnabled.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.IsDragPreviewEnabled.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.IsDragTooltipEnabled.ToString()));
                stateProperties.Append(String.Format("{0}!#", this.OwnerRadTreeListView.IsDropPreviewLineEnabled.ToString()));
              
                // The three parts are concatenated with no separator of their own, so only the
                // "!#" markers divide the settings.
                return String.Format("{0}{1}{2}", this.GetBaseItemStatusProperties(), stateProperties.ToString(), Telerik.Windows.Controls.AutomationExtensions.GetBaseControlItemStatus(this.OwnerRadTreeListView));
            }

            // With no owner, the status is an empty string.
            return string.Empty;
        }

        protected override string GetHelpTextCore()
        {
            return "RadTreeListView";
        }

        public override DataItemAutomationPeer CreateDataItemAutomationPeer(object dataItem)
        {
            return new GridViewDataItemAutomationPeer(dataItem, this);
        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            return System.Windows.Automation.Peers.AutomationControlType.DataGrid;
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override string GetNameCore()
        {
            // Falls back to a fixed name when the control has no Name; a control named "tree1"
            // reports "tree1".
            string name = "RadTreeListView";
            if (!string.IsNullOrEmpty(this.OwnerRadTreeListView.Name))
            {
                name = this.OwnerRadTreeListView.Name;
            }

            return name;
        }
    }
}
