using System;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Define a <see cref="GridViewHeaderCell"/> AutomationPeer.
    /// </summary>
    public class GridViewHeaderCellAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider, ITransformProvider
    {
        /// <summary>
        /// Gets the owning <see cref="GridViewHeaderCell"/>
        /// </summary>
        internal GridViewHeaderCell OwnerCell { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewHeaderCellAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner of the GridViewHeaderCell automation peer.</param>
        public GridViewHeaderCellAutomationPeer(GridViewHeaderCell owner)
            : base(owner)
        {
            // The cell is kept typed here so the overrides below need no cast; it is set once and
            // never replaced.
            this.OwnerCell = owner;
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>HeaderItem</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.HeaderItem;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            // Reports the runtime type, so a subclass of the cell shows its own class name.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            return "GridViewHeaderCell";
        }

        /// <summary>
        /// Override the GetNameCore method
        /// </summary>
        /// <returns></returns>
        protected override string GetNameCore()
        {
            // Only plain string content becomes the name; any other content, such as a templated
            // element, falls back to the framework's default name lookup.
            string name = this.OwnerCell.Content as string;
            if (name != null)
            {
                return name;
            }

            return base.GetNameCore();
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerCell != null)
            {
                // Status is a "!#"-terminated list in fixed order: content, filter control
                // visibility, filtering UI visibility, sort state. A reader splitting on "!#"
                // depends on this order, so add new fields only at the end.
                string args = string.Format("{0}!#{1}!#{2}!#{3}!#",
                    this.OwnerCell.Content != null ? this.OwnerCell.Content.ToString() : string.Empty,
                    this.OwnerCell.FieldFilterControlVisibility.ToString(),
                    this.OwnerCell.FilteringUIVisibility.ToString(),
                    this.OwnerCell.SortingState.ToString());

                // The owner's base status is appended after the last "!#", so it follows the four
                // header fields.
                return args + this.OwnerCell.GetBaseControlItemStatus();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets an System.Object that supports the specified control pattern of the element that UI Automation regards as belonging to the UI Automation element that is associated with this System.Windows.Automation.Peers.AutomationPeer.
        /// </summary>
        /// <param name="patternInterface">The pattern.</param>
        /// <returns></returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Invoke is offered only when the column can sort and the grid lets users sort;
            // otherwise clients see no Invoke pattern at all instead of one that does nothing.
            if (patternInterface == PatternInterface.Invoke
                && this.OwnerCell.Column.CanSort()
                && this.OwnerCell.ParentRow.GridViewDataControl.CanUserSortColumns)
            {
                return this;
            }

            // Transform is always offered so resizability can be queried, but Move, Resize and
            // Rotate below do nothing.
            if (patternInterface == PatternInterface.Transform)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        private bool CanResize()
        {
            // A cell with no column reports itself as not resizable rather than throwing.
            return this.OwnerCell.Column != null && this.OwnerCell.Column.IsResizable;
        }

        protected override bool IsContentElementCore()
        {
            return false;
        }

        #region IInvokeProvider members

        void IInvokeProvider.Invoke()
        {
            // Passing false to RequestSort.
            this.OwnerCell.RequestSort(false);
        }

        #endregion

        #region ITransformProvider members

        bool ITransformProvider.CanMove
        {
            get { return false; }
        }

        bool ITransformProvider.CanResize
        {
            // Depends on the column's IsResizable; CanMove and CanRotate are always false.
            get { return this.CanResize(); }
        }

        bool ITransformProvider.CanRotate
        {
            get { return false; }
        }

        void ITransformProvider.Move(double x, double y)
        {
        }

        void ITransformProvider.Resize(double width, double height)
        {
        }

        void ITransformProvider.Rotate(double degrees)
        {
        }

        #endregion
    }
}
