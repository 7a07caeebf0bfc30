using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines the <see cref="GridViewFooterCell"/> AutomationPeer
    /// </summary>
    public class GridViewFooterCellAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewFooterCellAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public GridViewFooterCellAutomationPeer(GridViewFooterCell owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the owner <see cref="GridViewFooterCell"/>
        /// </summary>
        internal GridViewFooterCell OwnerGridViewFooterCell
        {
            get
            {
                return this.Owner as GridViewFooterCell;
            }
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            return "GridViewFooterCell";
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Override the GetNameCore method
        /// </summary>
        /// <returns></returns>
        protected override string GetNameCore()
        {
            // The name is the column's UniqueName plus "_FooterCell", e.g. "Total_FooterCell";
            // without a column the default name is used.
            if (this.OwnerGridViewFooterCell.Column != null)
            {
                return string.Format("{0}_FooterCell", this.OwnerGridViewFooterCell.Column.UniqueName);
            }
            return base.GetNameCore();
        }

        protected override string GetAutomationIdCore()
        {
            if (this.OwnerGridViewFooterCell.Column != null)
            {
                // Same value as the name, so the cell can be found by id or name alike.
                return string.Format("{0}_FooterCell", this.OwnerGridViewFooterCell.Column.UniqueName);
            }

            return base.GetAutomationIdCore();
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerGridViewFooterCell != null)
            {
                // Only the owner's base status is returned, with no footer-specific fields before
                // it.
                return this.OwnerGridViewFooterCell.GetBaseControlItemStatus();
            }
            else
            {
                return string.Empty;
            }
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
