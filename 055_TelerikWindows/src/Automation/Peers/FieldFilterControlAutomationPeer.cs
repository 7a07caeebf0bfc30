using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines a <see cref="FieldFilterControl"/> AutomationPeer
    /// </summary>
    public class FieldFilterControlAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldFilterControlAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public FieldFilterControlAutomationPeer(FieldFilterControl owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the owner's <see cref="FieldFilterControl"/>
        /// </summary>
        internal FieldFilterControl OwnerFieldFilterControl
        {
            // Null when the owner is another type; the id and status paths below read it.
            get { return this.Owner as FieldFilterControl; }
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            return "FieldFilterControl";
        }

        /// <summary>
        /// Override the GetNameCore method.
        /// </summary>
        /// <returns>"FieldFilterControl"</returns>
        protected override string GetNameCore()
        {
            return "FieldFilterControl";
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
        /// Gets the automation id core.
        /// </summary>
        /// <returns></returns>
        protected override string GetAutomationIdCore()
        {
            // A null owner here throws; a filter control with no column falls back to the default
            // id.
            GridViewColumn column = OwnerFieldFilterControl.Column;
            if (column != null)
            {
                // The id is the column's UniqueName plus "_FieldFilterControl", e.g.
                // "Price_FieldFilterControl" for a column named "Price", so it is stable across
                // column moves.
                return string.Format("{0}_FieldFilterControl", column.UniqueName);
            }

            return base.GetAutomationIdCore();
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Custom</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            // Status is empty unless both the control and its column exist; the inner null check
            // on Column is always true here.
            if (this.OwnerFieldFilterControl != null && this.OwnerFieldFilterControl.Column != null)
            {
                // One "!#"-terminated field holding the column's ToString, then the owner's base
                // status.
                string args = string.Format("{0}!#"
                    , this.OwnerFieldFilterControl.Column != null ? this.OwnerFieldFilterControl.Column.ToString() : string.Empty);

                return args + this.OwnerFieldFilterControl.GetBaseControlItemStatus();
            }
            return string.Empty;
        }
    }
}
