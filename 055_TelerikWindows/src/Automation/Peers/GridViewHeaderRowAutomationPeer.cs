using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Define the <see cref="GridViewHeaderRow"/> AutomationPeer.
    /// </summary>
    public class GridViewHeaderRowAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewHeaderRowAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner of the GridViewHeaderRow automation peer.</param>
        public GridViewHeaderRowAutomationPeer(GridViewHeaderRow owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            // Owner is checked against the row type on each call; any other owner yields an empty
            // status.
            if (this.Owner is GridViewHeaderRow)
            {
                return (this.Owner as GridViewHeaderRow).GetBaseControlItemStatus();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Header</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Header is the UI Automation type for a container of HeaderItem peers such as the
            // header cells.
            return AutomationControlType.Header;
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
        /// Not a content element, so content-only views of the automation tree skip the header row.
        /// </summary>
        protected override bool IsContentElementCore()
        {
            return false;
        }
    }
}
