/*
 * Supplies UI Automation data for a grid row: a name from the bound item, an id from the item's
 * index, a status string of row properties each ending in "!#", and a list of child peers.
 * GetChildrenCore finds the data control's peer and looks up a cached data-item peer for the row's
 * item, storing it in a field. It then builds cell peers through CreateCellAutomationPeer, which
 * reads that field to choose each cell's events source, so the lookup must run before the cell
 * loop. Children are added in a fixed order: data-item peer, cells, details presenter, frozen
 * columns splitter, toggle button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Define the automation peer for the <see cref="GridViewRow"/> control.
    /// </summary>
    public class GridViewRowAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Reassigned, possibly to null, on every GetChildrenCore call and read by
        /// CreateCellAutomationPeer, so it holds the result of the latest call.
        /// </summary>
        private DataItemAutomationPeer dataItemAutomationPeer;
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewRowAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public GridViewRowAutomationPeer(GridViewRow owner)
            : base(owner)
        {
        }

        internal GridViewRow OwnerGridViewRow
        {
            get
            {
                return this.Owner as GridViewRow;
            }
        }

        /// <summary>
        /// Resolved again on each read. Null when the row has no GridViewDataControl or when that
        /// control's peer is not a GridViewDataControlAutomationPeer. FromElement only returns a
        /// peer that already exists and does not create one.
        /// </summary>
        internal virtual GridViewDataControlAutomationPeer OwnerDataControlPeer
        {
            get
            {
                GridViewDataControlAutomationPeer ownerDataControlPeer = null;

                // Requires the owner to be a GridViewRow, since the cast result is dereferenced
                // without a check.
                GridViewDataControl owner = this.OwnerGridViewRow.GridViewDataControl;
                if (owner != null)
                {
                    ownerDataControlPeer = UIElementAutomationPeer.FromElement(owner) as GridViewDataControlAutomationPeer;
                }
                return ownerDataControlPeer;
            }
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            return "GridViewRow";
        }

        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        /// <returns>The name.</returns>
        protected override string GetNameCore()
        {
            // Uses the item's ToString when an item is bound, and the fixed name otherwise.
            if (this.OwnerGridViewRow != null && this.OwnerGridViewRow.Item != null)
            {
                return this.OwnerGridViewRow.Item.ToString();
            }
            return "GridViewRow";
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>DataItem</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataItem;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override string GetAutomationIdCore()
        {
            if (this.OwnerGridViewRow.GridViewDataControl != null)
            {
                // The id is the position the data control's Items reports for the row's item; for
                // example, index 3 gives "Row_3".
                return string.Format("Row_{0}", this.OwnerGridViewRow.GridViewDataControl.Items.IndexOf(this.OwnerGridViewRow.Item));
            }

            return base.GetAutomationIdCore();
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerGridViewRow != null)
            {
                // The row's own fields come first, followed by the base control status as
                // returned.
                return string.Format("{0}{1}"
                    , this.GetBaseItemStatusProperties()
                    , this.OwnerGridViewRow.GetBaseControlItemStatus());
            }

            return string.Empty;
        }

        /// <summary>
        /// Appends fourteen fields, each followed by "!#". The append order fixes each field's
        /// position in the status string, so inserting or reordering fields shifts every later one.
        /// </summary>
        protected string GetBaseItemStatusProperties()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.ActionOnLostFocus.ToString()));

            // DetailsVisibility is nullable. When it is unset, the field is empty but keeps its
            // separator ("!#"), so later fields stay in place.
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.DetailsVisibility.HasValue ? this.OwnerGridViewRow.DetailsVisibility.ToString() : string.Empty));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.DisplayVisualCues.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.HasHierarchy.ToString()));
            // A null brush likewise gives an empty field rather than dropping it.
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.HorizontalGridLinesBrush != null ? this.OwnerGridViewRow.HorizontalGridLinesBrush.ToString() : string.Empty));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.HorizontalGridLinesWidth.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.HorizontalOffset.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.IndentLevel.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.IsExpandable.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.IsExpanded.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.IsInEditMode.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.IsValid.ToString()));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.VerticalGridLinesBrush != null ? this.OwnerGridViewRow.VerticalGridLinesBrush.ToString() : string.Empty));
            sb.Append(string.Format("{0}!#", this.OwnerGridViewRow.VerticalGridLinesWidth.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <returns>List of the children</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> childers = new List<AutomationPeer>();

            GridViewDataControlAutomationPeer dataControlPeer = this.OwnerDataControlPeer;
            if (dataControlPeer != null)
            {
                // When the row itself is null, no lookup is made and the field is cleared. A null
                // result makes the cells report events through this row peer.
                this.dataItemAutomationPeer = this.OwnerGridViewRow != null ? dataControlPeer.CachedPeers.FindPeer(this.OwnerGridViewRow.Item) : null;
                if (this.dataItemAutomationPeer != null)
                {
                    childers.Add(this.dataItemAutomationPeer);
                }
            }

            // Creates one peer per cell and passes the cell's index in Cells as its column number.
            // For example, the third cell gets column 2. Cells whose peer comes back null are
            // skipped.
            for (int i = 0; i < this.OwnerGridViewRow.Cells.Count; i++)
            {
                AutomationPeer cellAutomationPeer = this.CreateCellAutomationPeer(this.OwnerGridViewRow.Cells[i], i);
                if (cellAutomationPeer != null)
                {
                    childers.Add(cellAutomationPeer);
                }
            }

            // The details presenter is included only when the row has one. CreatePeerForElement
            // makes a peer if none exists yet.
            if (this.OwnerGridViewRow != null && this.OwnerGridViewRow.DetailsPresenter != null)
            {
                AutomationPeer detailsPresenterAutomationPeer = UIElementAutomationPeer.CreatePeerForElement(this.OwnerGridViewRow.DetailsPresenter);
                if (detailsPresenterAutomationPeer != null)
                {
                    childers.Add(detailsPresenterAutomationPeer);
                }
            }

            // Only the first splitter returned by ChildrenOfType is added, and the same applies to
            // the toggle button below.
            FrozenColumnsSplitter frozenColunmsSplitter = this.OwnerGridViewRow.ChildrenOfType<FrozenColumnsSplitter>().FirstOrDefault();
            if (frozenColunmsSplitter != null)
            {
                AutomationPeer frozenColunmsSplitterPeer = UIElementAutomationPeer.CreatePeerForElement(frozenColunmsSplitter);
                if (frozenColunmsSplitterPeer != null)
                {
                    childers.Add(frozenColunmsSplitterPeer);
                }
            }

            GridViewToggleButton toggleButton = this.OwnerGridViewRow.ChildrenOfType<GridViewToggleButton>().FirstOrDefault();
            if (toggleButton != null)
            {
                AutomationPeer buttonPeer = UIElementAutomationPeer.CreatePeerForElement(toggleButton);
                if (buttonPeer != null)
                {
                    childers.Add(buttonPeer);
                }
            }

            return childers;
        }

        /// <summary>
        /// Casts directly to GridViewCellAutomationPeer, so an element whose peer is of another
        /// type throws InvalidCastException. Grid position and events source are set only when the
        /// data control peer exists; otherwise the peer is returned unconfigured.
        /// </summary>
        protected virtual AutomationPeer CreateCellAutomationPeer(UIElement owner, int column)
        {
            GridViewCellAutomationPeer cellAutomationPeer = (GridViewCellAutomationPeer)UIElementAutomationPeer.CreatePeerForElement(owner);

            if (this.OwnerDataControlPeer != null && cellAutomationPeer != null)
            {
                // The row index comes from the data control peer's Items, while
                // GetAutomationIdCore uses the control's own Items. Both spans are set to 0.
                cellAutomationPeer.Row = this.OwnerDataControlPeer.Items.IndexOf(this.OwnerGridViewRow.Item);
                cellAutomationPeer.Column = column;
                cellAutomationPeer.ColumnSpan = 0;
                cellAutomationPeer.RowSpan = 0;

                // Cell events go to the data-item peer found by the latest GetChildrenCore call,
                // or to this row peer when none was found.
                if (dataItemAutomationPeer != null)
                {
                    cellAutomationPeer.EventsSource = dataItemAutomationPeer;
                }
                else
                {
                    cellAutomationPeer.EventsSource = this;
                }
            }

            return cellAutomationPeer;
        }
    }
}
