using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines a <see cref="GridViewNewRow"/> AutomationPeer.
    /// </summary>
    public class GridViewNewRowAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider
    {
        /// <summary>
        /// Gets the owner's <see cref="RowCancelEditAutomationPeer"/>
        /// </summary>
        private RowCancelEditAutomationPeer cancelEditPeer;

        /// <summary>
        /// Gets the owner's <see cref="RowCommitEditAutomationPeer"/>
        /// </summary>
        private RowCommitEditAutomationPeer commitEditPeer;
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewNewRowAutomationPeer"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public GridViewNewRowAutomationPeer(GridViewNewRow row)
            : base(row)
        {
            // The row is kept typed for Invoke and the status; it is only assigned here.
            this.OwnerRow = row;
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            // This fixed help text lets tools pick out the insert line among ordinary rows.
            return "GridViewNewRow";
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerRow != null)
            {
                return this.OwnerRow.GetBaseControlItemStatus();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the <see cref="GridViewNewRow"/> owner.
        /// </summary>
        public GridViewNewRow OwnerRow { get; private set; }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the name of the new row.
        /// </summary>
        /// <returns>The name of the new row</returns>
        protected override string GetNameCore()
        {
            // The name is always "NewRow" whatever the row holds, so tests can find the insert
            // line by name.
            return "NewRow";
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Custom</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Custom, not DataItem, because the line stands for no bound item.
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets an object that supports the specified control pattern of the element that UI Automation regards as belonging to the UI Automation element that is associated with this <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <param name="patternInterface">The pattern.</param>
        /// <returns>IInvokeProvider</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Invoke is always offered; whether it inserts is decided inside Invoke.
            if (patternInterface == PatternInterface.Invoke)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets the cancel edit peer
        /// </summary>
        /// <returns></returns>
        private AutomationPeer GetCancelPeer()
        {
            // Made lazily and cached, so each GetChildrenCore call returns the same peer instances
            // and automation clients do not see new elements every time.
            if (this.cancelEditPeer == null)
            {
                this.cancelEditPeer = new RowCancelEditAutomationPeer(this);
            }

            return this.cancelEditPeer;
        }
        /// <summary>
        /// Gets the commit edit peer
        /// </summary>
        /// <returns></returns>
        private AutomationPeer GetCommitPeer()
        {
            if (this.commitEditPeer == null)
            {
                this.commitEditPeer = new RowCommitEditAutomationPeer(this);
            }

            return this.commitEditPeer;
        }
        /// <summary>
        /// Gets the children core.
        /// </summary>
        /// <returns></returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base result can be null when the row has no visual children, so an empty list is
            // made before the two extra peers are added.
            List<AutomationPeer> list = base.GetChildrenCore();
            if (list == null)
            {
                list = new List<AutomationPeer>();
            }

            // Cancel and commit peers always come last, after the visual children, in that order.
            list.Add(this.GetCancelPeer());
            list.Add(this.GetCommitPeer());

            return list;
        }
        /// <summary>
        /// Invokes the New Row.
        /// </summary>
        public void Invoke()
        {
            // Does nothing when the row is not attached to a grid or the grid is read-only;
            // otherwise BeginInsert starts the insert.
            GridViewDataControl owner = this.OwnerRow.GridViewDataControl;
            if (owner != null && !owner.IsReadOnly)
            {
                owner.BeginInsert();
            }
        }
    }
}
