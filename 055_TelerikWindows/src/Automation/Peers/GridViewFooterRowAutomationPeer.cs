using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines the <see cref="GridViewFooterRow"/> AutomationPeer
    /// </summary>
    public class GridViewFooterRowAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewFooterRowAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public GridViewFooterRowAutomationPeer(GridViewFooterRow owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerGridViewFooterRow != null)
            {
                // Seven "!#"-terminated fields in fixed order: hierarchy, horizontal brush,
                // horizontal width, offset, indent, vertical brush, vertical width. Null brushes
                // give empty fields so positions stay fixed.
                string args = string.Format("{0}!#{1}!#{2}!#{3}!#{4}!#{5}!#{6}!#"
                    , this.OwnerGridViewFooterRow.HasHierarchy
                    , this.OwnerGridViewFooterRow.HorizontalGridLinesBrush != null ? this.OwnerGridViewFooterRow.HorizontalGridLinesBrush.ToString() : string.Empty
                    , this.OwnerGridViewFooterRow.HorizontalGridLinesWidth
                    , this.OwnerGridViewFooterRow.HorizontalOffset
                    , this.OwnerGridViewFooterRow.IndentLevel
                    , this.OwnerGridViewFooterRow.VerticalGridLinesBrush != null ? this.OwnerGridViewFooterRow.VerticalGridLinesBrush.ToString() : string.Empty
                    , this.OwnerGridViewFooterRow.VerticalGridLinesWidth);

                return args + this.OwnerGridViewFooterRow.GetBaseControlItemStatus();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            return "GridViewFooterRow";
        }

        /// <summary>
        /// Gets the owner <see cref="GridViewFooterRow"/>
        /// </summary>
        internal GridViewFooterRow OwnerGridViewFooterRow
        {
            get
            {
                return this.Owner as GridViewFooterRow;
            }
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
        /// <returns>GridViewFooterRow</returns>
        protected override string GetNameCore()
        {
            // The name is always "GridViewFooterRow"; individual footer cells carry the
            // column-specific names.
            return "GridViewFooterRow";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
