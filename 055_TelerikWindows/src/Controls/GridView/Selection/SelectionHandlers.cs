/*
 * Drives row and cell selection for a grid from mouse and keyboard input.
 * CompositeSelectionHandler is the entry point: PerformRowSelection and PerformCellSelection read
 * the Shift and Ctrl state, the selection mode and the modification options, then call the owner's
 * ItemSelection (created on first use) or CellSelection. SelectionDrag feeds mouse moves into
 * these same two methods with ExtendOnly once the pointer has moved past the system drag distance.
 * Cell changes in PerformCellSelection are grouped in using blocks around BeginSelectionChange,
 * and CellSelectionChange is a disposable that begins a selection on its handler and ends it once.
 * The helper types carry changed cells, check cells against the owner's items and columns, keep
 * cells of removed items or columns resolvable, and push selection state onto cell containers.
 */
using System;
using Telerik.Windows.Controls.GridView.Selection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Data.Selection;

namespace Telerik.Windows.Controls.GridView.Selection
{
    /// <summary>
    /// A change of a cell collection: the added and removed cells (never null).
    /// </summary>
    internal class NotifyCellInfoCollectionChangedEventArgs : EventArgs
    {
        public NotifyCellInfoCollectionChangedEventArgs(GridViewDataControl owner, CellInfoCollectionChangeType changeType, CellInfoCollection addedCells, CellInfoCollection removedCells)
        {
            this.ChangeType = changeType;
            // Null collections are replaced by empty ones tied to the owner, so a handler can
            // enumerate AddedCells and RemovedCells without checking for null.
            this.AddedCells = addedCells ?? new CellInfoCollection(owner);
            this.RemovedCells = removedCells ?? new CellInfoCollection(owner);
        }

        public CellInfoCollectionChangeType ChangeType { get; private set; }

        public CellInfoCollection AddedCells { get; private set; }

        public CellInfoCollection RemovedCells { get; private set; }
    }

    /// <summary>
    /// The cells of an item that was removed from the grid: the item is no longer found by index.
    /// </summary>
    internal class CellInfoCollectionForRemovedItem : CellInfoCollection
    {
        private readonly object removedItem;

        public CellInfoCollectionForRemovedItem(GridViewDataControl owner, IEnumerable<CellRegion> regions, object removedItem)
            : base(owner, regions)
        {
            this.removedItem = removedItem;
        }

        /// <summary>
        /// Returns the stored item for every location, whatever its row index, so these cells still
        /// report their item after the grid has dropped it.
        /// </summary>
        protected override object GetItemForLocation(CellLocation location)
        {
            return this.removedItem;
        }
    }

    /// <summary>
    /// The cells of a column that was removed from the grid: the column is no longer found by index.
    /// </summary>
    internal class CellInfoCollectionForRemovedColumn : CellInfoCollection
    {
        private readonly GridViewColumn removedColumn;

        public CellInfoCollectionForRemovedColumn(GridViewDataControl owner, IEnumerable<CellRegion> regions, GridViewColumn removedColumn)
            : base(owner, regions)
        {
            this.removedColumn = removedColumn;
        }

        /// <summary>
        /// Returns the stored column for every location, whatever its column index, so these cells
        /// still report their column after the grid has dropped it.
        /// </summary>
        protected override GridViewColumn GetColumnForLocation(CellLocation location)
        {
            return this.removedColumn;
        }
    }

    /// <summary>
    /// A cell is valid for a collection when its item and column belong to the collection's grid.
    /// </summary>
    internal class CellInfoCollectionCellValidator : ICellInfoValidator
    {
        private readonly CellInfoCollection collection;

        public CellInfoCollectionCellValidator(CellInfoCollection collection)
        {
            this.collection = collection;
        }

        public bool IsCellValid(GridViewCellInfo info)
        {
            var owner = this.collection.Owner;
            // The null checks run first, so a cell with no item or column is rejected without
            // searching the owner's collections. A cell whose item is gone from Items is invalid
            // even if its column is still present.
            return info != null && info.Item != null && info.Column != null
                && owner.Items.Contains(info.Item) && owner.Columns.Contains(info.Column);
        }

        public bool IsPublicCellValid(GridViewCellInfo info)
        {
            // The public check applies exactly the same rule as the internal one.
            return this.IsCellValid(info);
        }
    }

    /// <summary>
    /// The cells a pending selection change selects and unselects.
    /// </summary>
    internal class SelectedCellsChange
    {
        public CellInfoCollection SelectedCells { get; set; }

        public CellInfoCollection UnselectedCells { get; set; }

        public bool IsCancelable { get; set; }

        /// <summary>
        /// Only the two collections are reset; IsCancelable keeps whatever value it had.
        /// </summary>
        public void Clear()
        {
            this.SelectedCells = null;
            this.UnselectedCells = null;
        }
    }

    /// <summary>
    /// A batch of cell selection changes: begun when made, ended (and reported once) when disposed.
    /// </summary>
    internal sealed class CellSelectionChange : IDisposable
    {
        /// <summary>
        /// Set to null by the first Dispose, so a second Dispose does not call EndSelection again;
        /// each instance makes exactly one BeginSelection call.
        /// </summary>
        private CellSelectionHandler handler;

        public CellSelectionChange(CellSelectionHandler handler)
        {
            this.handler = handler;
            this.handler.BeginSelection();
        }

        public void Dispose()
        {
            if (this.handler != null)
            {
                this.handler.EndSelection();
                this.handler = null;
            }
        }
    }

    /// <summary>
    /// Shows the selection state of cells on their containers.
    /// </summary>
    internal abstract class CellSelectionStateChanger
    {
        protected CellSelectionStateChanger(GridViewDataControl owner)
        {
            this.Owner = owner;
        }

        public GridViewDataControl Owner { get; private set; }

        public abstract void UpdateCellSelectionState(CellInfoCollection cells, bool isSelected);
    }

    /// <summary>
    /// Finds each changed cell's row through its item and updates the cell.
    /// </summary>
    internal class ContainerFromItemCellSelectionStateChanger : CellSelectionStateChanger
    {
        public ContainerFromItemCellSelectionStateChanger(GridViewDataControl owner)
            : base(owner)
        {
        }

        public override void UpdateCellSelectionState(CellInfoCollection cells, bool isSelected)
        {
            if (cells == null)
            {
                return;
            }

            // Grouping by item gives one container lookup per row rather than per cell. For
            // example, three changed cells in one row cause a single ContainerFromItem call.
            foreach (var byItem in cells.GroupBy(c => c.Item))
            {
                var row = this.Owner.ItemContainerGenerator.ContainerFromItem(byItem.Key) as GridViewRowItem;
                // Items with no container, or whose container is not a GridViewRowItem, are
                // skipped, so their cells get no visual update from this call.
                if (row == null)
                {
                    continue;
                }

                // Only the cells whose column appears among this item's changed cells are synced;
                // the row's other cells keep their current state.
                foreach (GridViewCell cell in row.Cells.OfType<GridViewCell>())
                {
                    if (byItem.Any(info => info.Column == cell.Column))
                    {
                        cell.SyncIsSelected(isSelected);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the selection state of rows.
    /// </summary>
    internal abstract class RowSelectionStateChanger
    {
        public abstract void UpdateRowSelectionState();
    }

    /// <summary>
    /// The selected items, for fast look-up.
    /// </summary>
    internal class InternalSelectionItemsStorage
    {
        /// <summary>
        /// Duplicate items in the source collapse to one entry, and the hash set keeps look-up fast
        /// whatever the number of selected items.
        /// </summary>
        private readonly HashSet<object> items = new HashSet<object>();

        public InternalSelectionItemsStorage(IEnumerable items)
        {
            foreach (var item in items)
            {
                this.items.Add(item);
            }
        }

        public bool Contains(object item)
        {
            // Null is reported as not selected, even when the source sequence contained a null.
            return item != null && this.items.Contains(item);
        }
    }

    /// <summary>
    /// The first and last selected item index of a full-row extended selection, so cell regions
    /// are searched between them only. -1 means none.
    /// </summary>
    internal class SelectedIndicesHolder
    {
        private readonly GridViewDataControl owner;

        public SelectedIndicesHolder(GridViewDataControl owner)
        {
            this.owner = owner;
            // A new holder starts with no range, both indices at -1.
            this.ClearSelectedIndices();
        }

        public int FirstSelectedIndex { get; private set; }

        public int LastSelectedIndex { get; private set; }

        public void ClearSelectedIndices()
        {
            this.FirstSelectedIndex = -1;
            this.LastSelectedIndex = -1;
        }

        public void SetSelectedIndicesOnSelectAll()
        {
            int count = this.owner.Items.Count;
            // An empty grid gives First -1 and Last 0 - 1 = -1, the same no-range marker. With 5
            // items the range becomes 0 to 4.
            this.FirstSelectedIndex = count > 0 ? 0 : -1;
            this.LastSelectedIndex = count - 1;
        }

        /// <summary>
        /// Widens the range to take in the item; pageIndex is the item's index.
        /// </summary>
        public void UpdateIndicesIfNecessary(object item, out int pageIndex)
        {
            // An item that is not in Items gives -1. The range is then left unchanged, and the
            // caller gets -1 through pageIndex.
            pageIndex = this.owner.Items.IndexOf(item);
            if (pageIndex < 0)
            {
                return;
            }

            // A First of -1 means the range is empty, so any found index starts it. With a range
            // of 3 to 7, an item at 1 gives 1 to 7 and an item at 9 gives 3 to 9. An item at 5
            // added to an empty range gives 5 to 5, because Last was -1.
            if (this.FirstSelectedIndex < 0 || pageIndex < this.FirstSelectedIndex)
            {
                this.FirstSelectedIndex = pageIndex;
            }

            if (pageIndex > this.LastSelectedIndex)
            {
                this.LastSelectedIndex = pageIndex;
            }
        }
    }

    /// <summary>
    /// The item selection of a grid.
    /// </summary>
    internal class GridViewItemSelectionHandler : ItemSelectionHandler
    {
        public GridViewItemSelectionHandler(DataItemCollection items, GridViewDataControl owner, bool isSelectionSynchronized)
            : base(items, owner, isSelectionSynchronized)
        {
        }
    }

    /// <summary>
    /// Item and cell selection together, by the grid's selection unit and the keyboard modifiers:
    /// a plain click selects one unit, Ctrl toggles it, Shift selects the range from the anchor.
    /// </summary>
    internal class CompositeSelectionHandler
    {
        private readonly GridViewDataControl owner;

        public CompositeSelectionHandler(GridViewDataControl owner)
        {
            this.owner = owner;
        }

        public CellSelectionHandler CellSelection
        {
            get { return this.owner.CellSelection; }
        }

        public ItemSelectionHandler ItemSelection
        {
            get
            {
                // Created lazily with selection synchronization off and given the owner's current
                // SelectionMode, so callers never get a null ItemSelection.
                if (this.owner.ItemSelection == null)
                {
                    this.owner.ItemSelection = new GridViewItemSelectionHandler(this.owner.Items, this.owner, false);
                    this.owner.ItemSelection.SelectionMode = this.owner.SelectionMode;
                }

                return this.owner.ItemSelection;
            }
        }

        /// <summary>
        /// True for every selection unit except FullRow.
        /// </summary>
        private bool SelectsCells
        {
            get { return this.owner.SelectionUnit != GridViewSelectionUnit.FullRow; }
        }

        public void PerformRowSelection(object item, SelectionModificationOptions options)
        {
            var selection = this.ItemSelection;
            // The mode is copied again on each call, so a mode changed on the grid after the
            // handler was created still takes effect.
            selection.SelectionMode = this.owner.SelectionMode;
            // Extending is checked first, so Shift+Ctrl selects a range, with the Ctrl state
            // passed on to SelectRange. Next comes toggling. Otherwise the item becomes the only
            // selection, unless MinimallyModifyAndExtend is set and the item is already the sole
            // selected item; in that case nothing changes.
            if ((options & SelectionModificationOptions.ExtendOnly) == SelectionModificationOptions.ExtendOnly || KeyboardModifiers.IsShiftDown)
            {
                selection.SelectRange(item, KeyboardModifiers.IsControlDown);
            }
            else if (KeyboardModifiers.IsControlDown || this.owner.SelectionMode == SelectionMode.Multiple)
            {
                selection.Toggle(item);
            }
            else if (!((options & SelectionModificationOptions.MinimallyModifyAndExtend) == SelectionModificationOptions.MinimallyModifyAndExtend
                && selection.GetIsItemSelected(item) && this.owner.SelectedItems.Count == 1))
            {
                selection.SelectJustOneItem(item);
            }
        }

        public void PerformCellSelection(GridViewCellInfo cellInfo, SelectionModificationOptions options)
        {
            var cells = this.CellSelection;
            bool extend = (options & SelectionModificationOptions.ExtendOnly) == SelectionModificationOptions.ExtendOnly || KeyboardModifiers.IsShiftDown;
            // Extending needs an anchor and a mode other than Single; without them the input is
            // handled below as a plain or Ctrl click.
            if (extend && cells.Anchor != null && this.owner.SelectionMode != SelectionMode.Single)
            {
                var from = cells.ConvertToCellLocation(cells.Anchor);
                var to = cells.ConvertToCellLocation(cellInfo);
                // The corners are normalized so the region runs from the smaller to the larger
                // index on each axis. An anchor at column 4, row 2 and a target at column 1, row 6
                // give a region from (1,2) to (4,6).
                var region = CellRegion.CreateFromPoints(
                    Math.Min(from.ColumnIndex, to.ColumnIndex),
                    Math.Min(from.RowIndex, to.RowIndex),
                    Math.Max(from.ColumnIndex, to.ColumnIndex),
                    Math.Max(from.RowIndex, to.RowIndex));
                using (cells.BeginSelectionChange())
                {
                    // Without Ctrl, DeselectUnnecessary is called with the region before the
                    // region is selected; with Ctrl the existing selection stays and the region is
                    // added to it.
                    if (!KeyboardModifiers.IsControlDown)
                    {
                        cells.DeselectUnnecessary(region);
                    }

                    cells.Select(region);
                }

                // The anchor is not moved when extending, so later Shift clicks or drag moves
                // still span from the same origin.
                return;
            }

            using (cells.BeginSelectionChange())
            {
                // Ctrl or Multiple mode flips the one cell and leaves the rest of the selection
                // alone.
                if (KeyboardModifiers.IsControlDown || this.owner.SelectionMode == SelectionMode.Multiple)
                {
                    if (cells.IsSelected(cellInfo))
                    {
                        cells.Unselect(cellInfo);
                    }
                    else
                    {
                        cells.Select(cellInfo);
                    }
                }
                else
                {
                    // A plain click clears every selected cell and then selects only this one,
                    // inside the same batch.
                    cells.DeselectAll();
                    cells.Select(cellInfo);
                }
            }

            // Only non-extending input reaches this point, so only a plain or toggling click moves
            // the anchor.
            cells.Anchor = cellInfo;
        }

        public void HandleColumnsChanged(ColumnCollectionChangedAction action, int oldDisplayIndex, GridViewColumn oldColumn, int newDisplayIndex)
        {
            this.CellSelection.HandleColumnsChanged(action, oldDisplayIndex, oldColumn, newDisplayIndex);
        }

        public void Select(IEnumerable items)
        {
            foreach (var item in items)
            {
                this.ItemSelection.Select(item);
            }
        }

        public void Unselect(IEnumerable items)
        {
            // The items are copied to a list first, so the loop still works when Unselect changes
            // the collection that was passed in.
            foreach (var item in items.Cast<object>().ToList())
            {
                this.ItemSelection.Unselect(item);
            }
        }

        public void SelectAll()
        {
            // Cell unit selects only cells, FullRow selects only items, and any other unit selects
            // both.
            if (this.SelectsCells)
            {
                this.CellSelection.SelectAll();
            }

            if (this.owner.SelectionUnit != GridViewSelectionUnit.Cell)
            {
                this.SelectAllItems();
            }
        }

        public void UnselectAll()
        {
            // Items are cleared before cells; both are always cleared, whatever the selection
            // unit.
            this.UnselectAllItems();
            this.CellSelection.UnselectAll();
        }

        public void SelectAllItems()
        {
            this.ItemSelection.SelectionMode = this.owner.SelectionMode;
            this.ItemSelection.SelectAll();
        }

        public void UnselectAllItems()
        {
            this.ItemSelection.UnselectAll();
        }

        public void SetAnchor(GridViewCellInfo anchor)
        {
            this.CellSelection.Anchor = anchor;
            // The anchor must not be null, because its Item is read here; the item anchor follows
            // the cell anchor's row.
            this.ItemSelection.SelectionAnchor = anchor.Item;
        }

        public void SetAnchorItem(object item)
        {
            this.ItemSelection.SelectionAnchor = item;
        }
    }

    /// <summary>
    /// Selection by dragging the mouse over rows or cells: after the button goes down on a row or
    /// cell, moving over others extends the selection from there.
    /// </summary>
    internal class SelectionDrag
    {
        private readonly GridViewDataControl owner;
        private Point start;
        private SelectionDragUnit unit;

        public SelectionDrag(GridViewDataControl owner)
        {
            this.owner = owner;
        }

        public bool IsDragging { get; private set; }

        public void PrepareForRowDragging(Point position)
        {
            this.start = position;
            this.unit = SelectionDragUnit.Row;
        }

        public void PrepareForCellDragging(Point position)
        {
            this.start = position;
            this.unit = SelectionDragUnit.Cell;
        }

        public void ProcessMouseMove(Point position)
        {
            // Moves do nothing before a Prepare call, after End, when the user can't select, or in
            // Single mode.
            if (this.unit == SelectionDragUnit.None || !this.owner.CanUserSelect || this.owner.SelectionMode == SelectionMode.Single)
            {
                return;
            }

            // Until the pointer has moved at least the system drag distance on one axis from the
            // press point, the input still counts as a click. Once dragging has started, every
            // move extends the selection.
            if (!this.IsDragging
                && Math.Abs(position.X - this.start.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - this.start.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            this.IsDragging = true;
            if (this.unit == SelectionDragUnit.Cell)
            {
                // The first cell found under the pointer is used. A cell without a parent row is
                // ignored.
                var cell = this.owner.GetElementsInHostCoordinates<GridViewCell>(position).FirstOrDefault();
                if (cell != null && cell.ParentRow != null)
                {
                    // ExtendOnly makes PerformCellSelection span the region from the existing
                    // anchor to this cell, without needing Shift.
                    this.owner.Selection.PerformCellSelection(new GridViewCellInfo(cell), SelectionModificationOptions.ExtendOnly);
                }
            }
            else
            {
                var row = this.owner.GetElementsInHostCoordinates<GridViewRow>(position).FirstOrDefault();
                if (row != null && row.Item != null)
                {
                    this.owner.Selection.PerformRowSelection(row.Item, SelectionModificationOptions.ExtendOnly);
                }
            }
        }

        public void End()
        {
            // The unit is reset as well, so later moves are ignored until the next Prepare call.
            this.IsDragging = false;
            this.unit = SelectionDragUnit.None;
        }
    }
}

namespace Telerik.Windows.Data.Selection
{
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Hands row and cell input to the grid's selection, when selection is allowed.
    /// </summary>
    internal abstract class SelectionDispatcherBase : ISelectionDispatcher
    {
        protected SelectionDispatcherBase(GridViewDataControl owner)
        {
            this.Owner = owner;
        }

        public GridViewDataControl Owner { get; private set; }

        /// <summary>
        /// Gets a value indicating whether input toggles the selection (Ctrl, or multiple selection).
        /// </summary>
        public bool ShouldToggleSelection
        {
            get { return KeyboardModifiers.IsControlDown || this.Owner.SelectionMode == System.Windows.Controls.SelectionMode.Multiple; }
        }

        public abstract void HandleSelectionForRowInput(GridViewRow row, SelectionModificationOptions allowedModifications);

        public abstract void HandleSelectionForCellInput(GridViewCell cell, SelectionModificationOptions allowedModifications);

        /// <summary>
        /// The allowed modifications, less extending when the selection mode can't extend.
        /// </summary>
        protected SelectionModificationOptions GetEffectiveSelectionModificationOptions(SelectionModificationOptions allowedModifications)
        {
            if (this.Owner.SelectionMode == System.Windows.Controls.SelectionMode.Single)
            {
                // In Single mode only the ExtendOnly bit is removed and all other bits are kept.
                // For example, ExtendOnly combined with MinimallyModifyAndExtend becomes
                // MinimallyModifyAndExtend alone.
                return allowedModifications & ~SelectionModificationOptions.ExtendOnly;
            }

            return allowedModifications;
        }

        /// <summary>
        /// True when the user may select and the input element belongs to the grid.
        /// </summary>
        protected bool SelectionIsAllowedAndInputIsValid(FrameworkElement input)
        {
            // The GridViewDataControl ancestor that ParentOfType finds for the input must be this
            // owner, so input coming from a different grid is rejected.
            return input != null && this.Owner.CanUserSelect && input.ParentOfType<GridViewDataControl>() == this.Owner;
        }
    }
}
