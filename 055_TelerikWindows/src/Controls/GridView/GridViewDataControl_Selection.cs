/*
 * Manages selection for the grid control. It exposes the selected cells and the cell-selection
 * events, and when the selection unit changes it drops whichever of row or cell selection no
 * longer applies. It also turns mouse and tap input into selection changes, and it sorts by
 * column. Mouse-down handlers decide whether to clear the current selection, start a drag
 * selection, or defer the change to mouse-up by setting the shared handleSelectionOnMouseUp flag;
 * mouse-up applies a deferred change only when no drag is running, and tap move and tap up end
 * drags and reset that flag. Sorting commits any pending edit, raises a cancellable Sorting event,
 * rebuilds the sort descriptors with notifications suspended, and then hands the Sorted event to
 * an async action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Data;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView.Selection;
using System.ComponentModel;
using Telerik.Windows.Data.Selection;
namespace Telerik.Windows.Controls.GridView
{
    public partial class GridViewDataControl
    {
        public IList<GridViewCellInfo> SelectedCells
        {
            // Reads through to CellSelection.SelectedCells on every access.
            get { return this.CellSelection.SelectedCells; }
        }

        /// <summary>
        /// Occurs then the selected cells are changed.
        /// </summary>
        public event EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged
        {
            add { this.jc += value; }
            remove { this.jc -= value; }
        }

        /// <summary>
        /// Occurs just before the selected cells are changed.
        /// </summary>
        public event EventHandler<GridViewSelectedCellsChangingEventArgs> SelectedCellsChanging
        {
            add { this.jd += value; }
            remove { this.jd -= value; }
        }

        /// <summary>
        /// Gets or sets the selection unit.
        /// </summary>
        public GridViewSelectionUnit SelectionUnit
        {
            get
            {
                return (GridViewSelectionUnit)this.GetValue(SelectionUnitProperty);
            }
            set
            {
                this.SetValue(SelectionUnitProperty, value);
            }
        }

        /// <summary>
        /// Property-changed callback for SelectionUnitProperty. Switching to FullRow drops all cell
        /// selection. Any other unit drops item selection and the stored selected indices, so only
        /// the kind of selection that fits the new unit survives the switch.
        /// </summary>
        private static void OnSelectionUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridView = d as GridViewDataControl;
            GridViewSelectionUnit newSelectionUnit = (GridViewSelectionUnit)e.NewValue;

            if (newSelectionUnit == GridViewSelectionUnit.FullRow)
            {
                gridView.CellSelection.UnselectAll();
            }
            else
            {
                gridView.ItemSelection.UnselectAll();
                if (gridView.SelectedIndicesHolder != null)
                {
                    gridView.SelectedIndicesHolder.ClearSelectedIndices();
                }
            }

            // This runs after the clear above, so the indices holder is set up afresh or reset
            // against an already emptied selection.
            if (gridView.ShouldInitializeSelectedIndexHolder())
            {
                gridView.InitializeSelectedIndexHolder();
            }
            else
            {
                gridView.ResetSelectedIndexHolder();
            }

            // Both cells and rows are targeted, since the unit decides which of them shows
            // selection (see ShouldRowDisplayVisualCues).
            gridView.NotifyPropertyChanged(d, GridViewDataControl.SelectionUnitPropertyName, e, UpdateTarget.Cells | UpdateTarget.Rows);
        }

        /// <summary>
        /// Creates and raises the changed args only when SelectedCellsChanged has subscribers. The
        /// command requery and the SelectedCells property change happen on every call, so bindings
        /// and command states are refreshed even with no subscribers.
        /// </summary>
        internal virtual void OnSelectedCellsChanged(CellInfoCollection selectedCells, CellInfoCollection unselectedCells)
        {
            if (this.jc != null)
            {
                GridViewSelectedCellsChangedEventArgs e = new GridViewSelectedCellsChangedEventArgs(selectedCells, unselectedCells);

                this.jc(this, e);
            }

            this.SuggestCommandRequery();
            this.OnPropertyChanged("SelectedCells");
        }

        /// <summary>
        /// True only for the FullRow unit; every other unit, such as Cell or Mixed, makes cells
        /// show the selection cues instead.
        /// </summary>
        internal bool ShouldRowDisplayVisualCues()
        {
            if (this.SelectionUnit == GridViewSelectionUnit.FullRow)
                return true;

            return false;
        }

        internal bool ShouldCellDisplayVisualCues()
        {
            return !this.ShouldRowDisplayVisualCues();
        }

        protected virtual void OnSelectedCellsChanging(GridViewSelectedCellsChangingEventArgs args)
        {
            if (this.jd != null)
            {
                this.jd(this, args);
            }
        }

        /// <summary>
        /// Raises SelectedCellsChanging with the proposed added and removed cells and the change's
        /// IsCancelable value. It returns false only when a handler set Cancel, so the caller can
        /// abandon the change; with no handlers it returns true.
        /// </summary>
        internal bool RequestCellSelectionChange(SelectedCellsChange selectionChange)
        {
            GridViewSelectedCellsChangingEventArgs args = new GridViewSelectedCellsChangingEventArgs(selectionChange.SelectedCells, selectionChange.UnselectedCells, selectionChange.IsCancelable);
            this.OnSelectedCellsChanging(args);

            return !args.Cancel;
        }

        /// <summary>
        /// Throws ArgumentException for an item that is not in Items. When columns exist, the
        /// anchor becomes the item's cell in the first column and goes through the cell overload,
        /// so the cell anchor is set as well. With no columns, only the item anchor is set.
        /// </summary>
        public void SetSelectionAnchor(object anchorItem)
        {
            if (!this.Items.Contains(anchorItem))
                throw new ArgumentException("Supplied item does not belong to this GridViewDataControl", "anchorItem");

            if (this.HasColumns)
            {
                GridViewCellInfo anchorInfo = new GridViewCellInfo(anchorItem, this.Columns[0], this);
                this.SetSelectionAnchor(anchorInfo);
            }
            else
            {
                this.Selection.SetAnchorItem(anchorItem);
            }
        }

        public void SetSelectionAnchor(GridViewCellInfo anchorInfo)
        {
            // Cell info that fails IsValidForDataControl for this control is rejected before it
            // reaches the selection.
            if (!anchorInfo.IsValidForDataControl(this))
            {
                throw new ArgumentException("Supplied GridViewCellInfo is not valid for this GridViewDataControl", "anchorInfo");
            }

            this.Selection.SetAnchor(anchorInfo);
        }

        public object GetSelectionAnchorItem()
        {
            // The item anchor and the cell anchor are kept separately by item selection and cell
            // selection, so this result and GetSelectionAnchorCell can differ.
            return this.Selection.ItemSelection.SelectionAnchor;
        }

        public GridViewCellInfo GetSelectionAnchorCell()
        {
            return this.Selection.CellSelection.Anchor;
        }

        /// <summary>
        /// When selection is switched off, an active selection drag is ended so no drag keeps
        /// changing the selection; switching selection on does nothing here.
        /// </summary>
        protected override void OnCanUserSelectChanged(bool oldValue, bool newValue)
        {
            if (!newValue && this.SelectionDrag != null)
            {
                this.SelectionDrag.End();
            }
        }

        #region SelectAllItems / UnselectAllItems

        internal void SelectAllItems()
        {
            this.Selection.SelectAllItems();
        }

        internal void UnselectAllItems()
        {
            this.Selection.UnselectAllItems();
        }

        #endregion SelectAllItems / UnselectAllItems

        #region SelectAll / UnselectAll

        public void SelectAll()
        {
            // The holder is updated before Selection.SelectAll runs, so code reacting to that call
            // already sees every index marked as selected.
            if (this.SelectedIndicesHolder != null)
            {
                this.SelectedIndicesHolder.SetSelectedIndicesOnSelectAll();
            }

            this.Selection.SelectAll();
        }

        public void UnselectAll()
        {
            // ClearSelectedCells follows the general unselect, so no selected cells remain
            // afterwards whatever the selection unit.
            this.Selection.UnselectAll();
            this.Selection.CellSelection.ClearSelectedCells();
        }

        public void Select(System.Collections.IEnumerable items)
        {
            this.Selection.Select(items);
        }

        public void Unselect(System.Collections.IEnumerable items)
        {
            this.Selection.Unselect(items);
        }

        #endregion SelectAll / UnselectAll

        protected override void RaiseSelectionChangedEvent(SelectionChangeEventArgs args)
        {
            // After the base raises the event, the details provider update is queued at Loaded
            // priority, so it runs after higher-priority dispatcher work such as rendering.
            // Commands are then asked to requery their state.
            base.RaiseSelectionChangedEvent(args);
            this.Dispatcher.BeginInvoke(new Action(this.UpdateDetailsProvider), DispatcherPriority.Loaded);
            this.SuggestCommandRequery();
        }

        protected override void SetIsSelected(object item, bool isSelected)
        {
            // When no row is returned for the item, neither this method nor SetIsCurrent changes
            // anything.
            GridViewRow row = this.GetRowForItem(item, false);

            if (row != null)
            {
                row.IsSelected = isSelected;
            }
        }

        protected override void SetIsCurrent(object item, bool isCurrent)
        {
            GridViewRow row = this.GetRowForItem(item, false);
            if (row != null)
            {
                row.IsCurrent = isCurrent;
            }
        }

        /// <summary>
        /// Clears any local IsSelected value first, then syncs the cell with the computed state.
        /// This way the cell reflects the current selection rather than a value left on it earlier.
        /// </summary>
        internal void InitializeCellSelectionState(GridViewCell cell)
        {
            if (cell != null)
            {
                cell.ClearValue(GridViewCell.IsSelectedProperty);
                bool isSelected = this.IsCellSelected(cell);
                cell.SyncIsSelected(isSelected);
            }
        }

        /// <summary>
        /// In FullRow mode, a cell counts as selected exactly when its parent row is selected. In
        /// any other mode, the cell selection is asked whether this cell's info is selected.
        /// </summary>
        private bool IsCellSelected(GridViewCell cell)
        {
            if (cell == null)
            {
                return false;
            }

            if (this.SelectionUnit == GridViewSelectionUnit.FullRow)
            {
                return GridViewDataControl.IsParentRowSelected(cell);
            }

            return this.CellSelection.IsSelectedLinear(cell.GetCellInfo());
        }

        private static bool IsParentRowSelected(GridViewCell cell)
        {
            if (cell == null || cell.ParentRow == null)
            {
                return false;
            }

            return cell.ParentRow.IsSelected;
        }

        /// <summary>
        /// Compares the cell's info with currentCellInfo. When they match and CurrentCell already
        /// has a value, CurrentCell is pointed at this cell instance. If CurrentCell is null, it
        /// stays null.
        /// </summary>
        internal void InitializeCellCurrentState(GridViewCell cell)
        {
            if (cell != null)
            {
                GridViewCellInfo cellInfo = cell.GetCellInfo();
                bool isCellCurrent = cellInfo == this.currentCellInfo;
                cell.SyncIsCurrent(isCellCurrent);
                if (isCellCurrent && this.CurrentCell != null)
                {
                    this.CurrentCell = cell;
                }
            }
        }

        /// <summary>
        /// Same as the overload above, except that the cell info is built from the given item
        /// instead of the cell's own.
        /// </summary>
        internal void InitializeCellCurrentState(GridViewCell cell, object item)
        {
            if (cell != null)
            {
                GridViewCellInfo cellInfo = cell.GetCellInfo(item);
                bool isCellCurrent = cellInfo == this.currentCellInfo;
                cell.SyncIsCurrent(isCellCurrent);
                if (isCellCurrent && this.CurrentCell != null)
                {
                    this.CurrentCell = cell;
                }
            }
        }

        /// <summary>
        /// Applies selection to the current cell as plain input with no modifier options. This
        /// happens only when the current cell has a parent row whose item is still in Items;
        /// otherwise nothing changes.
        /// </summary>
        internal void SelectCurrentUnit()
        {
            if (!this.GetCanPerformSelectionOnCurrentUnit())
            {
                return;
            }

            this.SelectionDispatcher.HandleSelectionForCellInput(this.CurrentCell, SelectionModificationOptions.None);
        }

        private bool GetCanPerformSelectionOnCurrentUnit()
        {
            return this.CurrentCell != null &&
                   this.CurrentCell.ParentRow != null &&
                   this.Items.Contains(this.CurrentCell.ParentRow.Item);
        }

        /// <summary>
        /// Raises the accessibility IsSelected change through the peer cached for the row's item.
        /// Nothing happens when the control has no grid automation peer or when no peer is cached
        /// for that item.
        /// </summary>
        internal void RaiseIsSelectedChangedAutomationEvent(GridViewRow container, bool isSelected)
        {
            RadGridViewAutomationPeer rootPeer = UIElementAutomationPeer.FromElement(this) as RadGridViewAutomationPeer;
            if (rootPeer == null)
            {
                return;
            }
            DataItemAutomationPeer automationPeer = rootPeer.CachedPeers.FindPeer(container.Item);
            if (automationPeer != null)
            {
                automationPeer.RaiseAutomationIsSelectedChanged(isSelected);
            }
        }

        /// <summary>
        /// Handles the selection logic based on the user input.
        /// </summary>
        internal void HandleMouseDownSelection(GridViewCell cell, bool allowDrag, Point mousePosition)
        {
            // Cells that fail either selection check are ignored. The mouse-up flag is set before
            // the clear and drag checks. If a drag is then prepared, the flag is reset, because
            // selection was already applied on the press; otherwise a press on a selected cell or
            // row is finished on mouse-up.
            if (!this.CanPerformSelectionOnCell(cell) || !this.CanPerformItemSelectionOnCell(cell))
            {
                return;
            }

            if (ShouldHandleSelectionOnMouseUp(cell))
            {
                this.handleSelectionOnMouseUp = true;
            }

            if (this.ShouldClearSelection(cell))
            {
                this.UnselectAll();
            }

            // Row dragging needs allowDrag, the FullRow flag in the unit and an unselected row,
            // and the Mixed unit is excluded here. Example: with the FullRow unit, allowDrag true
            // and a press on an unselected row, the flag stays false, row dragging is prepared and
            // the cell is selected at once.
            if (this.ShouldEnableRowSelectionDragging(allowDrag, cell.ParentRow.IsSelected)
                && this.SelectionUnit != GridViewSelectionUnit.Mixed)
            {
                this.SelectionDrag.PrepareForRowDragging(mousePosition);
                this.SelectionDispatcher.HandleSelectionForCellInput(cell, SelectionModificationOptions.MinimallyModifyAndExtend);

                this.handleSelectionOnMouseUp = false;
            }
            else if (this.ShouldEnableCellSelectionDragging(allowDrag, cell.IsSelected))
            {
                this.SelectionDrag.PrepareForCellDragging(mousePosition);
                this.SelectionDispatcher.HandleSelectionForCellInput(cell, SelectionModificationOptions.MinimallyModifyAndExtend);

                this.handleSelectionOnMouseUp = false;
            }
        }

        /// <summary>
        /// Unlike the cell overload, the clear and drag checks run first. Selection is then applied
        /// immediately unless ShouldHandleSelectionOnMouseUp defers it. Preparing a row drag here
        /// does not reset the mouse-up flag.
        /// </summary>
        internal void HandleMouseDownSelection(GridViewRow row, bool allowDrag, Point mousePosition)
        {
            if (!this.CanPerformSelectionOnItem(row))
            {
                return;
            }

            if (this.ShouldClearSelection(row))
            {
                this.UnselectAll();
            }

            if (this.ShouldEnableRowSelectionDragging(allowDrag, row.IsSelected))
            {
                this.SelectionDrag.PrepareForRowDragging(mousePosition);
            }

            if (this.ShouldHandleSelectionOnMouseUp(row))
            {
                this.handleSelectionOnMouseUp = true;
            }
            else
            {
                this.SelectionDispatcher.HandleSelectionForRowInput(row, SelectionModificationOptions.MinimallyModifyAndExtend);
            }
        }

        /// <summary>
        /// For the Mixed unit, an Extended-mode press without Ctrl always clears, and a Single-mode
        /// press clears only an unselected row. In every other case, the selection clears only for
        /// a selected row when the drag action is ExtendedSelect.
        /// </summary>
        private bool ShouldClearSelection(GridViewRow row)
        {
            if (this.SelectionUnit == GridViewSelectionUnit.Mixed)
            {
                if (this.SelectionMode == System.Windows.Controls.SelectionMode.Extended && !KeyboardModifiers.IsControlDown)
                {
                    return true;
                }

                if (this.SelectionMode == System.Windows.Controls.SelectionMode.Single)
                {
                    return !row.IsSelected;
                }
            }

            return row.IsSelected && this.DragElementAction == Telerik.Windows.Controls.GridView.Selection.DragAction.ExtendedSelect;
        }

        /// <summary>
        /// Follows the same rules as the row overload, with two differences. The
        /// Extended-without-Ctrl case clears only for an unselected cell, and the final check also
        /// counts a cell whose parent row is selected.
        /// </summary>
        private bool ShouldClearSelection(GridViewCell cell)
        {
            if (this.SelectionUnit == GridViewSelectionUnit.Mixed)
            {
                if (this.SelectionMode == System.Windows.Controls.SelectionMode.Extended && !KeyboardModifiers.IsControlDown && !cell.IsSelected)
                {
                    return true;
                }

                if (this.SelectionMode == System.Windows.Controls.SelectionMode.Single)
                {
                    return !cell.IsSelected;
                }
            }

            return (cell.IsSelected || cell.ParentRow.IsSelected) && this.DragElementAction == Telerik.Windows.Controls.GridView.Selection.DragAction.ExtendedSelect;
        }

        /// <summary>
        /// Handles the selection logic based on the user input.
        /// </summary>
        internal void HandleMouseUpSelection(GridViewCell cell)
        {
            // Cells that are neither selected nor in a selected row are ignored. With the Cell
            // flag in the unit, a deferred change is applied only if no drag is running. Otherwise
            // the parent row's overload handles it, and the flag is cleared afterwards.
            if (cell == null)
            {
                return;
            }

            if (!ShouldHandleSelectionOnMouseUp(cell))
            {
                return;
            }

            if ((this.SelectionUnit & GridViewSelectionUnit.Cell) == GridViewSelectionUnit.Cell)
            {
                if (this.ShouldProcessSelectionOnMouseUp())
                {
                    this.SelectionDispatcher.HandleSelectionForCellInput(cell, SelectionModificationOptions.MinimallyModifyAndExtend);
                }
            }
            else
            {
                this.HandleMouseUpSelection(cell.ParentRow as GridViewRow);
                this.handleSelectionOnMouseUp = false;
            }
        }

        /// <summary>
        /// Row selection is applied only when it was deferred, no drag is running and the unit has
        /// the FullRow flag. Any call that passes the two checks above also ends the drag and
        /// clears the flag.
        /// </summary>
        internal void HandleMouseUpSelection(GridViewRow row)
        {
            if (!this.CanPerformSelectionOnItem(row))
            {
                return;
            }

            if (!this.ShouldHandleSelectionOnMouseUp(row))
            {
                return;
            }

            if (this.ShouldProcessSelectionOnMouseUp() && (this.SelectionUnit & GridViewSelectionUnit.FullRow) == GridViewSelectionUnit.FullRow)
            {
                this.SelectionDispatcher.HandleSelectionForRowInput(row, SelectionModificationOptions.MinimallyModifyAndExtend);
            }

            this.SelectionDrag.End();
            this.handleSelectionOnMouseUp = false;
        }

        private bool ShouldProcessSelectionOnMouseUp()
        {
            // A deferred selection is skipped once the press has turned into a drag.
            return this.handleSelectionOnMouseUp && !this.SelectionDrag.IsDragging;
        }

        /// <summary>
        /// For the Mixed unit, Multiple mode never defers. Otherwise, a press on a selected row
        /// defers to mouse-up as long as at least one item is selected.
        /// </summary>
        private bool ShouldHandleSelectionOnMouseUp(GridViewRowItem row)
        {
            if (this.SelectionUnit == GridViewSelectionUnit.Mixed)
            {
                return row.IsSelected && (this.SelectionMode != System.Windows.Controls.SelectionMode.Multiple && this.SelectedItems.Count > 0);
            }

            return row.IsSelected && this.SelectedItems.Count > 0;
        }

        /// <summary>
        /// A press on a selected cell, or on any cell of a selected row, is deferred to mouse-up.
        /// </summary>
        private static bool ShouldHandleSelectionOnMouseUp(GridViewCell cell)
        {
            return cell.IsSelected || cell.ParentRow.IsSelected;
        }

        /// <summary>
        /// The Mixed unit adds one rule to the general check: Multiple selection mode never starts
        /// a row drag.
        /// </summary>
        private bool ShouldEnableRowSelectionDragging(bool allowDrag, bool isActiveRowSelected)
        {
            if (this.SelectionUnit == GridViewSelectionUnit.Mixed)
            {
                return allowDrag
                    && (this.SelectionUnit & GridViewSelectionUnit.FullRow) == GridViewSelectionUnit.FullRow
                    && !isActiveRowSelected
                    && !(this.SelectionMode == System.Windows.Controls.SelectionMode.Multiple);
            }

            return allowDrag
                && (this.SelectionUnit & GridViewSelectionUnit.FullRow) == GridViewSelectionUnit.FullRow
                && !isActiveRowSelected;
        }

        /// <summary>
        /// Cell dragging starts only from an unselected cell, with allowDrag set and the Cell flag
        /// in the unit.
        /// </summary>
        private bool ShouldEnableCellSelectionDragging(bool allowDrag, bool isActiveCellSelected)
        {
            return allowDrag
                && (this.SelectionUnit & GridViewSelectionUnit.Cell) == GridViewSelectionUnit.Cell
                && !isActiveCellSelected;
        }

        protected override void OnSelectedItemChanged(object oldItem, object newItem)
        {
            // With the Cell unit, SelectedItem is reset to null, so only cells carry the
            // selection.
            if (this.SelectionUnit == GridViewSelectionUnit.Cell)
            {
                this.SelectedItem = null;
            }
            else
            {
                // When the item is cleared without Ctrl and only one item can be selected, the
                // cells belonging to the old item are removed from cell selection.
                if (!KeyboardModifiers.IsControlDown && !this.CanSelectMultipleItems && newItem == null)
                {
                    CellInfoCollection cells = this.CellSelection.SelectedCells;
                    var cellsToUnselect = from x in cells
                                          where x.Item != null && x.Item == oldItem
                                          select x;

                    foreach (GridViewCellInfo cell in cellsToUnselect)
                    {
                        this.CellSelection.Unselect(cell);
                    }
                }
            }

            // A newly selected item gives the indices holder a chance to update its indices.
            if (newItem != null && this.SelectedIndicesHolder != null)
            {
                int pageIndex;
                this.SelectedIndicesHolder.UpdateIndicesIfNecessary(newItem, out pageIndex);
            }
        }

        internal SelectedIndicesHolder SelectedIndicesHolder
        {
            get
            {
                return this.selectedIndicesHolder;
            }

            set
            {
                if (this.selectedIndicesHolder != value)
                {
                    this.selectedIndicesHolder = value;
                }
            }
        }

        internal bool IsTapInside { get; set; }

        internal void OnTapDown()
        {
            this.FocusIfNeeded();
        }

        /// <summary>
        /// Feeds the pointer movement to the drag. Once the movement becomes a drag, the deferred
        /// mouse-up selection is cancelled.
        /// </summary>
        internal void OnTapMove(Point position)
        {
            try
            {
                this.SelectionDrag.ProcessMouseMove(position);
                if (this.SelectionDrag.IsDragging)
                {
                    this.handleSelectionOnMouseUp = false;
                }
            }
            catch (Exception)
            {
                // Any exception during the move ends the drag and clears the flag, so the control
                // does not stay mid-drag.
                this.SelectionDrag.End();
                this.handleSelectionOnMouseUp = false;
            }
        }

        internal void OnTapUp(Point position)
        {
            // Ends the drag and clears the deferred-selection flag regardless of where the tap
            // ends.
            this.SelectionDrag.End();
            this.handleSelectionOnMouseUp = false;
        }

        internal SelectionDrag GetSelectionDrag()
        {
            return this.SelectionDrag;
        }

        /// <summary>Occurs when the <see cref="GridViewDataControl.SortDescriptors"/> has changed and sorted.</summary>
        public event EventHandler<GridViewSortedEventArgs> Sorted
        {
            add { this.AddHandler(GridViewDataControl.SortedEvent, value); }
            remove { this.RemoveHandler(GridViewDataControl.SortedEvent, value); }
        }

        /// <summary>Occurs while the items of the <see cref="GridViewDataControl"/> are being sorted.</summary>
        public event EventHandler<GridViewSortingEventArgs> Sorting
        {
            add { this.AddHandler(GridViewDataControl.SortingEvent, value); }
            remove { this.RemoveHandler(GridViewDataControl.SortingEvent, value); }
        }

        internal void RaiseSortedEvent(GridViewColumn sortColumn)
        {
            // The args and their routed event are set up now, while the raise itself is handed to
            // ExecuteAsyncAction.
            GridViewSortedEventArgs e = new GridViewSortedEventArgs(sortColumn);
            e.RoutedEvent = SortedEvent;

            this.ExecuteAsyncAction(
                () =>
                {
                    this.RaiseEvent(e);
                });
        }

        internal virtual void OnSorting(GridViewSortingEventArgs e)
        {
            e.RoutedEvent = SortingEvent;

            this.RaiseEvent(e);
        }

        internal void Sort(GridViewColumn column, bool appendToExisting)
        {
            // Sorting does nothing when the pending edit cannot be committed.
            if (!this.CommitEdit())
            {
                return;
            }

            CursorManager.PerformTimeConsumingOperation(
                this,
                () =>
                {
                    // The Sorting handlers may cancel the sort, but column sort states are updated
                    // from the args in either case.
                    GridViewSortingEventArgs e = GridViewSortingEventArgs.FromColumn(column, appendToExisting);
                    this.OnSorting(e);
                    if (!e.Cancel)
                    {
                        this.PerformSorting(e);
                    }

                    this.UpdateColumnSortStatesOnSort(e);
                });
        }

        internal void PerformSorting(GridViewSortingEventArgs sortingArgs)
        {
            // All descriptor changes happen between SuspendNotifications and ResumeNotifications,
            // so listeners see them as one update.
            this.SortDescriptors.SuspendNotifications();

            // Multi-column sorting replaces only this column's descriptor and keeps the others,
            // while single-column sorting clears every descriptor first.
            if (sortingArgs.IsMultipleColumnSorting)
            {
                // find existing SortDescriptor
                ISortDescriptor existingSortDescriptor = this.FindExistingSortDescriptor(sortingArgs.Column);
                if (existingSortDescriptor != null)
                {
                    // remove existing SortDescriptor
                    if (!this.SortDescriptors.Remove(existingSortDescriptor))
                    {
                        // Runs when the found descriptor is not in SortDescriptors, for example
                        // one converted from a collection view's SortDescription. It falls back
                        // first to a ColumnSortDescriptor bound to the column, then to a plain
                        // SortDescriptor whose Member equals the column's sort member path.
                        var existingGridSortDescriptors = from sd in this.SortDescriptors.OfType<ColumnSortDescriptor>()
                                                          where sd.Column == sortingArgs.Column
                                                          select sd;

                        var list = existingGridSortDescriptors.ToList();
                        ColumnSortDescriptor existingGridSortDescriptor = list.Count > 0 ? list[0] : null;

                        if (existingGridSortDescriptor != null)
                        {
                            this.SortDescriptors.Remove(existingGridSortDescriptor);
                        }
                        else
                        {
                            this.SortDescriptors.Remove((from sd in this.SortDescriptors.OfType<SortDescriptor>()
                                                         where sd.Member == sortingArgs.Column.EffectiveSortMemberPath
                                                         select sd).FirstOrDefault());
                        }
                    }
                }
            }
            else
            {
                // reset all sorting if this is not a multiple column sorting
                this.SortDescriptors.Clear();
            }

            // if sort is not None, add the new SortDescriptor
            ColumnSortDescriptor newSortDescriptor = sortingArgs.NewSortingState.CreateSortDescriptor();
            // Example: a multi-column sort on columns A and B where B moves to no sort. B's old
            // descriptor is removed above, no new one is added here, and A's descriptor stays.
            if (newSortDescriptor != null)
            {
                newSortDescriptor.Column = sortingArgs.Column;
                this.SortDescriptors.Add(newSortDescriptor);
            }

            this.SortDescriptors.ResumeNotifications();

            // Records a feature-usage entry made of the column's sort member path, a dot, and the
            // new state's name, with "Remove" in place of the None state.
            if (sortingArgs != null && sortingArgs.Column != null)
            {
                string sortDirection = sortingArgs.NewSortingState == SortingState.None
                    ? "Remove"
                    : sortingArgs.NewSortingState.ToString();
                TraceMonitor.TrackAtomicFeature(
                    this,
                    "Sorted",
                    string.Format("{0}.{1}", sortingArgs.Column.EffectiveSortMemberPath, sortDirection));
            }

            // Sorted is raised even when the new state added no descriptor.
            this.RaiseSortedEvent(sortingArgs.Column);
        }

        private ISortDescriptor FindExistingSortDescriptor(GridViewColumn column)
        {
            // When the control works directly with ItemsSource, the source's own sort lists are
            // searched in this order: a queryable view's column descriptor, then its member-based
            // descriptor, then a collection view's matching SortDescription converted by
            // AsSortDescriptor.
            if (DataItemCollection.ShouldWorkDirectlyWithSource(this.ItemsSource))
            {
                var queryableCollectionView = this.ItemsSource as IQueryableCollectionView;
                if (queryableCollectionView != null)
                {
                    var existingGridSortDescriptors = from sd in queryableCollectionView.SortDescriptors.OfType<ColumnSortDescriptor>()
                                                      where sd.Column == column
                                                      select sd;

                    ColumnSortDescriptor existingGridSortDescriptor = existingGridSortDescriptors.FirstOrDefault();

                    if (existingGridSortDescriptor != null)
                    {
                        return existingGridSortDescriptor;
                    }

                    var existingSortDescriptors = from sd in queryableCollectionView.SortDescriptors.OfType<SortDescriptor>()
                                                  where sd.Member == column.EffectiveSortMemberPath
                                                  select sd;

                    SortDescriptor existingSortDescriptor = existingSortDescriptors.FirstOrDefault();

                    if (existingSortDescriptor != null)
                    {
                        return existingSortDescriptor;
                    }
                }

                var collectionView = this.ItemsSource as ICollectionView;

                if (collectionView != null && collectionView.CanSort)
                {
                    foreach (var simpleSortDescriptor in collectionView.SortDescriptions)
                    {
                        if (simpleSortDescriptor.PropertyName == column.EffectiveSortMemberPath)
                        {
                            return simpleSortDescriptor.AsSortDescriptor();
                        }
                    }
                }
            }

            // Reached when not working with the source directly, or when nothing matched there.
            // Only the control's own column descriptors for this column are considered, and the
            // result is null if none exists.
            return this.SortDescriptors.OfType<ColumnSortDescriptor>().Where(sd => sd.Column == column).FirstOrDefault();
        }
    }
}
