/*
 * Turns cell and row input into selection changes on the owning grid's CompositeSelectionHandler.
 * Both entry points first call SelectionIsAllowedAndInputIsValid, then derive the effective
 * modification options from the base dispatcher. Cell input selects the parent row's item when
 * SelectionUnit equals FullRow, and otherwise selects the cell itself. Row input selects the row's
 * item only when the FullRow flag is set. The handler is fetched through a replaceable delegate
 * each time Selection is read.
 */
using System;
using Telerik.Windows.Controls.GridView.Selection;
using Telerik.Windows.Data.Selection;
namespace Telerik.Windows.Controls.GridView.Selection
{
    internal class CellAndRowSelectionDispatcher : SelectionDispatcherBase
    {
        public CellAndRowSelectionDispatcher(GridViewDataControl owner)
            : base(owner)
        {
            // This default provider reads Owner.Selection on every call instead of capturing one
            // handler, so it follows whatever handler the owner currently exposes.
            Func<CompositeSelectionHandler> selectionHandlerProvider = delegate
            {
                return this.Owner.Selection;
            };
            this.SelectionHandlerProvider = selectionHandlerProvider;
        }
        public CompositeSelectionHandler Selection
        {
            get
            {
                return this.SelectionHandlerProvider();
            }
        }
        public Func<CompositeSelectionHandler> SelectionHandlerProvider { get; set; }
        public override void HandleSelectionForCellInput(GridViewCell cell, SelectionModificationOptions allowedModifications)
        {
            if (this.SelectionIsAllowedAndInputIsValid(cell))
            {
                this.HandleSelectionForValidCellInput(cell, allowedModifications);
            }
        }
        public override void HandleSelectionForRowInput(GridViewRow row, SelectionModificationOptions allowedModifications)
        {
            if (this.SelectionIsAllowedAndInputIsValid(row))
            {
                this.HandleSelectionForValidRowInput(allowedModifications, row);
            }
        }
        private void HandleSelectionForValidCellInput(GridViewCell cell, SelectionModificationOptions allowedModifications)
        {
            SelectionModificationOptions effectiveSelectionModificationOptions = base.GetEffectiveSelectionModificationOptions(allowedModifications);
            // This test uses exact equality, so a SelectionUnit that combines FullRow with other
            // flags falls through to cell selection. The row path below tests only the FullRow
            // bit.
            if (this.Owner.SelectionUnit == GridViewSelectionUnit.FullRow)
            {
                this.Selection.PerformRowSelection(cell.ParentRow.Item, effectiveSelectionModificationOptions);
                return;
            }
            // Wraps the cell in a GridViewCellInfo so the handler works with cell info rather than
            // the visual cell.
            this.Selection.PerformCellSelection(new GridViewCellInfo(cell), effectiveSelectionModificationOptions);
        }
        private void HandleSelectionForValidRowInput(SelectionModificationOptions allowedModifications, GridViewRow row)
        {
            SelectionModificationOptions effectiveSelectionModificationOptions = base.GetEffectiveSelectionModificationOptions(allowedModifications);
            // When the FullRow bit is absent, for example when the unit is only Cell, row input
            // leaves the selection unchanged.
            if ((this.Owner.SelectionUnit & GridViewSelectionUnit.FullRow) == GridViewSelectionUnit.FullRow)
            {
                this.Selection.PerformRowSelection(row.Item, effectiveSelectionModificationOptions);
            }
        }
    }
}
