/*
 * Exposes the presenter that holds child grids under a parent row as a custom automation element.
 * Its automation id is keyed to the container index of the parent row in the enclosing data
 * control. Its item status joins the hierarchy level, the parent row's text and the base control
 * status, with "!#" between them.
 */
namespace Telerik.Windows.Automation.Peers
{
    using System.Text;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Represents the AutomationPeer for <see cref="ChildDataControlsPresenter"/>.
    /// </summary>
    public class ChildDataControlsPresenterAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChildDataControlsPresenterAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public ChildDataControlsPresenterAutomationPeer(ChildDataControlsPresenter owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Uses a hard cast; the constructor accepts only this presenter type, so the cast matches
        /// the owner passed in.
        /// </summary>
        internal ChildDataControlsPresenter OwnerChildDataControlPresenter
        {
            get
            {
                return (ChildDataControlsPresenter)this.Owner;
            }
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the help text core.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            return "ChildDataControlPresenter";
        }

        /// <summary>
        /// Gets the automation id core.
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            // The id is stable only when the presenter sits inside a data control and has a parent
            // row; otherwise the base id is used. For example, a parent row container at index 3
            // gives "Row3_ChildDataControlPresenter".
            GridViewDataControl dataControl = this.OwnerChildDataControlPresenter.ParentOfType<GridViewDataControl>();
            if (dataControl != null && this.OwnerChildDataControlPresenter.ParentRow != null)
            {
                int rowIndex = dataControl.ItemContainerGenerator.IndexFromContainer(this.OwnerChildDataControlPresenter.ParentRow);
                return string.Format("Row{0}_ChildDataControlPresenter", rowIndex);
            }

            return base.GetAutomationIdCore();
        }

        protected override string GetNameCore()
        {
            return "ChildDataControlsPresenter";
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Puts the fields in a fixed order with "!#" between them. Hierarchy level 1 and no parent
        /// row give "1!#!#" followed by the base status.
        /// </summary>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerChildDataControlPresenter != null)
            {
                StringBuilder returnValue = new StringBuilder();
                returnValue.Append(string.Format("{0}!#", this.OwnerChildDataControlPresenter.HierarchyLevel.ToString()));
                returnValue.Append(string.Format("{0}!#", this.OwnerChildDataControlPresenter.ParentRow != null ? this.OwnerChildDataControlPresenter.ParentRow.ToString() : string.Empty));
                returnValue.Append(this.OwnerChildDataControlPresenter.GetBaseControlItemStatus());
                
                return returnValue.ToString();
            }

            return string.Empty;
        }
    }
}
