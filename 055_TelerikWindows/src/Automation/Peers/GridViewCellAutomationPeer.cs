/*
 * Exposes one grid cell to UI automation through the grid-item, table-item and value patterns.
 * Row, Column and the spans are plain settable values that the peer's creator fills in, such as
 * CreateCellAutomationPeer in the data-item peer, and they are not derived from the cell. Name,
 * automation IDs and the item status are built from the cell's row item, its column and its state.
 * The peer exposes at most one child peer, for the cell's content element or for the editor
 * element while the cell is in edit mode.
 */
namespace Telerik.Windows.Automation.Peers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Exposes <see cref="GridViewCell" /> types to UI automation.
    /// </summary>
    public class GridViewCellAutomationPeer : FrameworkElementAutomationPeer, ITableItemProvider, IGridItemProvider, IValueProvider
    {
        /// <summary>
        /// Name format string.
        /// </summary>
        private const string NameFormatString = "Item: {0}, Column Display Index: {1}";

        /// <inheritdoc/>
        protected override string GetHelpTextCore()
        {
            return "GridViewCell";
        }

        /// <summary>
        /// Yields null when the cell is not attached to a grid control.
        /// </summary>
        private GridViewHeaderRow HeaderRow
        {
            get
            {
                if ((this.OwnerCell.ParentDataControl != null))
                {
                    return this.OwnerCell.ParentDataControl.HeaderRow;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Serves as the grid-item column, as the number shown in the name, and as the position
        /// used to pick the column header cell.
        /// </summary>
        internal int Column { get; set; }

        internal int Row { get; set; }

        internal int ColumnSpan { get; set; }

        internal int RowSpan { get; set; }

        internal GridViewCell OwnerCell
        {
            get
            {
                return (GridViewCell)this.Owner;
            }
        }

        /// <summary>
        /// Required by the constructor and returned to clients as the containing grid.
        /// </summary>
        internal GridViewDataControlAutomationPeer ParentGridPeer { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewCellAutomationPeer" /> class.
        /// </summary>
        /// <param name="owner">The owner <see cref="GridViewCell" />.</param>
        /// <param name="parentGridViewDataControlPeer">The automation peer of the parent grid.</param>
        public GridViewCellAutomationPeer(GridViewCell owner, GridViewDataControlAutomationPeer parentGridViewDataControlPeer)
            : base(owner)
        {
            if (parentGridViewDataControlPeer == null)
            {
                throw new ArgumentNullException("parentGridViewDataControlPeer", "Parent grid cannot be null");
            }

            this.ParentGridPeer = parentGridViewDataControlPeer;
        }

        /// <inheritdoc/>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        /// <inheritdoc/>
        protected override string GetNameCore()
        {
            if (this.OwnerCell != null && this.OwnerCell.ParentRow != null)
            {
                // Uses the assigned Column rather than the column's display index; an item whose
                // ToString is "Order 5" with Column 2 gives "Item: Order 5, Column Display Index:
                // 2".
                return string.Format(NameFormatString, this.OwnerCell.ParentRow.Item, Column);
            }
            else
            {
                return base.GetNameCore();
            }
        }

        /// <inheritdoc/>
        protected override bool IsKeyboardFocusableCore()
        {
            return true;
        }

        /// <inheritdoc/>
        protected override string GetAutomationIdCore()
        {
            if (this.OwnerCell != null &&
                this.OwnerCell.ParentRow != null &&
                this.OwnerCell.Column != null && this.OwnerCell.ParentDataControl != null)
            {
                // Combines the item's index in the grid's Items with the column's DisplayIndex, so
                // an item at index 4 in display column 1 gives "Cell_4_1".
                return string.Format("Cell_{0}_{1}",
                    this.OwnerCell.ParentDataControl.Items.IndexOf(this.OwnerCell.ParentRow.Item),
                    this.OwnerCell.Column.DisplayIndex);
            }
            else
            {
                return base.GetAutomationIdCore();
            }
        }

        /// <inheritdoc/>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <inheritdoc/>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // The peer implements all three patterns itself, so it returns itself for each of
            // them.
            if (patternInterface == PatternInterface.GridItem)
            {
                return this;
            }

            if (patternInterface == PatternInterface.TableItem)
            {
                return this;
            }

            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        /// <inheritdoc/>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> result = new List<AutomationPeer>();

            UIElement childElement = this.GetChildAutomationElement();
            if (childElement != null)
            {
                if (this.OwnerCell != null &&
                this.OwnerCell.ParentRow != null &&
                this.OwnerCell.Column != null && this.OwnerCell.ParentDataControl != null)
                {
                    // Writes the AutomationId onto the content element every time children are
                    // requested, for example "CellElement_4_1", and this replaces any ID already
                    // set on that element.
                    AutomationProperties.SetAutomationId(
                        childElement,
                        string.Format(
                        "CellElement_{0}_{1}",
                        this.OwnerCell.ParentDataControl.Items.IndexOf(this.OwnerCell.ParentRow.Item),
                        this.OwnerCell.Column.DisplayIndex));
                }

                // The content element gets its own peer or a generic fallback, so a non-null
                // element always yields exactly one child.
                result.Add(CreateAutomationPeerForElement(childElement));
            }

            return result;
        }

        /// <inheritdoc/>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerCell != null)
            {
                // Joins thirteen cell properties in a fixed order, each followed by "!#", with
                // null references written as empty text. Consumers that split on the delimiter
                // depend on this order.
                string dataItemStatus = string.Format(
                    "{0}!#{1}!#{2}!#{3}!#{4}!#{5}!#{6}!#{7}!#{8}!#{9}!#{10}!#{11}!#{12}!#",
                    this.OwnerCell.Column != null ? this.OwnerCell.Column.ToString() : string.Empty,
                    this.OwnerCell.DataColumn != null ? this.OwnerCell.DataColumn.ToString() : string.Empty,
                    this.OwnerCell.HasValidationErrors.ToString(),
                    this.OwnerCell.DisplayVisualCues.ToString(),
                    this.OwnerCell.IsCurrent.ToString(),
                    this.OwnerCell.IsInEditMode.ToString(),
                    this.OwnerCell.IsSelected.ToString(),
                    this.OwnerCell.IsValid.ToString(),
                    this.OwnerCell.ParentRow != null ? this.OwnerCell.ParentRow.ToString() : string.Empty,
                    this.OwnerCell.ParentRowValid.ToString(),
                    this.OwnerCell.Value != null ? this.OwnerCell.Value.ToString() : string.Empty,
                    this.OwnerCell.VerticalGridLinesBrush != null ? this.OwnerCell.VerticalGridLinesBrush.ToString() : string.Empty,
                    this.OwnerCell.VerticalGridLinesWidth.ToString());

                // The control's base status follows directly after the final delimiter.
                return string.Format("{0}{1}", dataItemStatus, this.OwnerCell.GetBaseControlItemStatus());
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the main element of the content of the cell.
        /// </summary>
        /// <returns>The main element of the cell content.</returns>
        private UIElement GetChildAutomationElement()
        {
            if (this.OwnerCell == null)
            {
                return null;
            }

            // In edit mode the content is an editor presenter, and the editor inside it is the
            // element exposed. If the content is not a presenter, the plain content is used
            // instead.
            if (this.OwnerCell.IsInEditMode)
            {
                GridViewEditorPresenter presenter = this.OwnerCell.Content as GridViewEditorPresenter;
                if (presenter != null)
                {
                    return presenter.Content as UIElement;
                }
            }

            return this.OwnerCell.Content as UIElement;
        }

        private static AutomationPeer CreateAutomationPeerForElement(UIElement element)
        {
            // Prefers the element's own peer and otherwise builds a generic framework-element or
            // UI-element peer.
            AutomationPeer result = UIElementAutomationPeer.CreatePeerForElement(element);
            if (result != null)
            {
                return result;
            }

            FrameworkElement feElement = element as FrameworkElement;
            if (feElement != null)
            {
                return new FrameworkElementAutomationPeer(feElement);
            }

            return new UIElementAutomationPeer(element);
        }

        private bool CanDisplayHeaders()
        {
            // Headers need a grid control with ShowColumnHeaders turned on and an existing header
            // row.
            return this.OwnerCell.ParentDataControl != null && this.OwnerCell.ParentDataControl.ShowColumnHeaders && this.HeaderRow != null;
        }

        int IGridItemProvider.Column
        {
            get { return this.Column; }
        }

        int IGridItemProvider.ColumnSpan
        {
            get { return this.ColumnSpan; }
        }

        IRawElementProviderSimple IGridItemProvider.ContainingGrid
        {
            get { return this.ProviderFromPeer(this.ParentGridPeer); }
        }

        int IGridItemProvider.Row
        {
            get { return this.Row; }
        }

        int IGridItemProvider.RowSpan
        {
            get { return this.RowSpan; }
        }

        IRawElementProviderSimple[] ITableItemProvider.GetColumnHeaderItems()
        {
            if (this.CanDisplayHeaders())
            {
                // The header cell is picked by the Column position among the header row's cells,
                // so Column must match that ordering.
                AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(this.HeaderRow.Cells[this.Column]);
                if (peer != null)
                {
                    return new List<IRawElementProviderSimple>(1) { this.ProviderFromPeer(peer) }.ToArray();
                }
            }

            // Returns null when headers are not shown or when the header cell has no peer.
            return null;
        }

        IRawElementProviderSimple[] ITableItemProvider.GetRowHeaderItems()
        {
            // The grid cell has no row headers, so this always returns an empty array.
            List<IRawElementProviderSimple> providers = new List<IRawElementProviderSimple>();

            return providers.ToArray();
        }

        /// <inheritdoc/>
        public bool IsReadOnly
        {
            get
            {
                // Read-only state follows the cell's column setting.
                return this.OwnerCell.Column.IsReadOnly;
            }
        }

        /// <inheritdoc/>
        public void SetValue(string value)
        {
        }

        /// <inheritdoc/>
        public string Value
        {
            get
            {
                // A null cell value is reported as empty text.
                if (this.OwnerCell.Value == null)
                {
                    return string.Empty;
                }

                return this.OwnerCell.Value.ToString();
            }
        }
    }
}
