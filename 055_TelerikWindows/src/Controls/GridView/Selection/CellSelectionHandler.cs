/*
 * Keeps the grid's set of selected cells and turns changes to it into batched, cancellable
 * selection changes. Edits to SelectedCells come back through its CellsChanged event and are
 * merged into a pending SelectedCellsChange; BeginSelection opens a batch and EndSelection asks
 * the owner through RequestCellSelectionChange whether to commit it. A commit updates the visual
 * selection state of cells and notifies the owner, while a refusal reverts the visuals and
 * restores SelectedCells. Item and column collection changes are forwarded to SelectedCells so
 * stored regions follow shifting indices.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Telerik.Windows.Data;
using SelectionMode = System.Windows.Controls.SelectionMode;

namespace Telerik.Windows.Controls.GridView.Selection
{
    internal class CellSelectionHandler
    {
        private GridViewDataControl owner;

        /// <summary>
        /// Pending added and removed cells of the current batch; shared by the CellsChanged
        /// handler, BeginSelection and EndSelection, and emptied by CleanUp.
        /// </summary>
        private SelectedCellsChange selectionChange;

        private SelectionMode selectionMode;

        /// <summary>
        /// Runs as one batch so the reduction to the first selected cell reaches the owner as a
        /// single change; with zero or one cell selected nothing happens.
        /// </summary>
        private void ToggleSingleSelect()
        {
            if (this.SelectedCells.Count <= 1)
            {
                return;
            }

            this.BeginSelection();
            GridViewCellInfo firstCell = this.SelectedCells[0];
            this.DeselectAll();
            this.Select(firstCell);
            this.EndSelection();
        }

        public GridViewCellInfo Anchor
        {
            get;
            internal set;
        }

        internal bool ChangeInProgress { get; private set; }

        public CellInfoCollection SelectedCells { get; private set; }

        public bool CanMultipleSelect
        {
            // Reads the owner's SelectionMode, not the value stored in this handler's
            // selectionMode field.
            get { return this.owner.SelectionMode != SelectionMode.Single; }
        }

        internal SelectionMode SelectionMode
        {
            get
            {
                return this.selectionMode;
            }
            // Switching to Single trims an existing multi-cell selection, except when the owner
            // selects whole rows.
            set
            {
                this.selectionMode = value;
                if (this.selectionMode == SelectionMode.Single && this.owner != null && this.owner.SelectionUnit != GridViewSelectionUnit.FullRow)
                {
                    this.ToggleSingleSelect();
                }
            }
        }

        #region Selection

        /// <summary>
        /// CleanUp resets this to true after every batch, so a false value covers only the batch it
        /// was set for.
        /// </summary>
        public bool AllowSelectionCancellation { get; set; }


        /// <summary>
        /// The pending change is created before subscribing, because the CellsChanged handler reads
        /// it.
        /// </summary>
        internal CellSelectionHandler(GridViewDataControl owner, CellInfoCollection selectedCellsCollection)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.selectionChange = new SelectedCellsChange();

            this.owner = owner;

            this.SelectedCells = selectedCellsCollection;
            this.SelectedCells.CellsChanged += this.InternalSelectedCells_CellsChanged;
        }

        public CellSelectionHandler(GridViewDataControl owner)
            : this(owner, new CellInfoCollection(owner))
        {
        }

        /// <summary>
        /// Remove passes only OldItems[0] with OldStartingIndex; Reset clears the collection
        /// through its no-notification path and also clears its cache.
        /// </summary>
        public void HandleItemsChanged(NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.SelectedCells.OnItemAdded(args.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.SelectedCells.OnItemRemoved(args.OldStartingIndex, args.OldItems[0]);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    this.SelectedCells.OnItemReplaced(args.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    this.SelectedCells.OnItemMoved(args.OldStartingIndex, args.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.ClearSelectedeCellsNoNotification();
                    break;
            }
        }

        /// <summary>
        /// Indices passed on are column display indices; Reset clears SelectedCells through
        /// ClearNoNotifications.
        /// </summary>
        public void HandleColumnsChanged(ColumnCollectionChangedAction action, int oldDisplayIndex, GridViewColumn oldColumn, int newDisplayIndex)
        {
            switch (action)
            {
                case ColumnCollectionChangedAction.Add:
                    this.SelectedCells.OnColumnAdded(newDisplayIndex);
                    break;
                case ColumnCollectionChangedAction.Remove:
                    this.SelectedCells.OnColumnRemoved(oldDisplayIndex, oldColumn);
                    break;
                case ColumnCollectionChangedAction.Replace:
                    this.SelectedCells.OnColumnReplaced(oldDisplayIndex, oldColumn);
                    break;
                case ColumnCollectionChangedAction.Move:
                    this.SelectedCells.OnColumnMoved(oldDisplayIndex, newDisplayIndex);
                    break;
                case ColumnCollectionChangedAction.Reset: 
                    this.SelectedCells.ClearNoNotifications();
                    break;
            }
        }

        /// <summary>
        /// During a batch a Critical change is committed as its own batch; other changes are merged
        /// into the pending sets, removals before additions. Outside a batch, the merged pending
        /// sets become the content of a batch that is opened, coerced and closed right away.
        /// </summary>
        private void InternalSelectedCells_CellsChanged(object sender, NotifyCellInfoCollectionChangedEventArgs e)
        {
            if (ChangeInProgress &&
                e.ChangeType == CellInfoCollectionChangeType.Critical)
            {
                InteruptCurrentChangeAndCommitCriticalChange(e);
            }
            else
            {
                UpdatePendingChangesForRemovedCells(e.RemovedCells);
                UpdatePendingChangesForAddedCells(e.AddedCells);
            }

            if (!ChangeInProgress)
            {
                BeginSelection();
                CoerceSelectedCellsIfNeeded(e);
                EndSelection();
            }
        }

        /// <summary>
        /// Acts only in Single mode after an addition leaves more than one cell selected: the first
        /// cell in SelectedCells is kept and the rest unselected, inside the batch the caller has
        /// open.
        /// </summary>
        private void CoerceSelectedCellsIfNeeded(NotifyCellInfoCollectionChangedEventArgs e)
        {
            bool anyAddedCells = e.AddedCells.Count > 0;
            bool manySelected = this.SelectedCells.Count > 1;
            bool singleSelectMode = this.owner.SelectionMode == SelectionMode.Single;

            bool needsCoersion = anyAddedCells && manySelected && singleSelectMode;
            if (needsCoersion)
            {
                GridViewCellInfo first = this.SelectedCells[0];
                this.DeselectAll();
                this.Select(first);
            }
        }

        /// <summary>
        /// Closes the running batch, commits the critical change as a batch of its own, then
        /// reopens a batch so the caller's later EndSelection still has one to close.
        /// </summary>
        private void InteruptCurrentChangeAndCommitCriticalChange(NotifyCellInfoCollectionChangedEventArgs e)
        {
            this.EndSelection();
            this.BeginSelection(e.RemovedCells, e.AddedCells);
            this.EndSelection();
            this.BeginSelection();
        }

        /// <summary>
        /// Covers every row and column of the grid; it opens no batch, so callers wrap it in
        /// BeginSelection and EndSelection.
        /// </summary>
        public void DeselectAll()
        {
            var numberOfRows = this.owner.Items.Count;
            var numberOfColumns = this.owner.Columns.Count;
            var entreRegion = new CellRegion(0, 0, numberOfColumns, numberOfRows);
            this.Unselect(entreRegion);
        }

        /// <summary>
        /// Unselects every cell outside selectionRegion using the up to four strips from Remove; a
        /// region that misses the grid entirely leaves the selection untouched.
        /// </summary>
        internal void DeselectUnnecessary(CellRegion selectionRegion)
        {
            var numberOfRows = this.owner.Items.Count;
            var numberOfColumns = this.owner.Columns.Count;
            var entreRegion = new CellRegion(0, 0, numberOfColumns, numberOfRows);
            var regionsToRemoveSelection = entreRegion.Remove(selectionRegion);

            foreach (CellRegion region in regionsToRemoveSelection)
            {
                this.Unselect(region);
            }
        }

        /// <summary>
        /// Added cells are first taken out of the pending unselected set, so a cell removed and
        /// re-added in one batch ends up only as selected. When no set is pending, the event's
        /// collection itself becomes the pending set.
        /// </summary>
        private void UpdatePendingChangesForAddedCells(CellInfoCollection addedCells)
        {
            if (selectionChange.SelectedCells == null)
            {
                selectionChange.SelectedCells = addedCells;
            }
            else if (addedCells.Count > 0)
            {
                CellInfoCollection.RemoveIntersectingRegions(selectionChange.UnselectedCells, addedCells);
                selectionChange.SelectedCells.Unite(addedCells);
            }
        }

        /// <summary>
        /// Mirror of the added case: removed cells leave the pending selected set before joining
        /// the unselected set.
        /// </summary>
        private void UpdatePendingChangesForRemovedCells(CellInfoCollection removedCells)
        {
            if (selectionChange.UnselectedCells == null)
            {
                selectionChange.UnselectedCells = removedCells;
            }
            else if (removedCells.Count > 0)
            {
                CellInfoCollection.RemoveIntersectingRegions(selectionChange.SelectedCells, removedCells);
                selectionChange.UnselectedCells.Unite(removedCells);
            }
        }

        internal void BeginSelection()
        {
            BeginSelection(selectionChange.UnselectedCells, selectionChange.SelectedCells);
        }

        /// <summary>
        /// Null arguments are replaced with new empty collections, so after any BeginSelection both
        /// pending sets are non-null.
        /// </summary>
        internal void BeginSelection(CellInfoCollection pendingCellsToUnselect, CellInfoCollection pendinCellToSelect)
        {
            if (pendingCellsToUnselect == null)
            {
                this.selectionChange.UnselectedCells = new CellInfoCollection(this.owner);
            }
            else
            {
                this.selectionChange.UnselectedCells = pendingCellsToUnselect;
            }

            if (pendinCellToSelect == null)
            {
                this.selectionChange.SelectedCells = new CellInfoCollection(this.owner);
            }
            else
            {
                this.selectionChange.SelectedCells = pendinCellToSelect;
            }

            this.ChangeInProgress = true;
        }

        /// <summary>
        /// Without both pending sets nothing happens and ChangeInProgress keeps its value; with
        /// both sets empty the owner is not asked and no event is raised.
        /// </summary>
        internal void EndSelection()
        {
            if (this.selectionChange.SelectedCells == null || this.selectionChange.UnselectedCells == null)
            {
                return;
            }

            if (selectionChange.SelectedCells.Count > 0 || selectionChange.UnselectedCells.Count > 0)
            {
                this.EndPendingSelection();
            }
            else
            {
                this.EndEmptySelection();
            }
        }

        private void EndEmptySelection()
        {
            this.ChangeInProgress = false;
            this.CleanUp();
        }

        /// <summary>
        /// The owner's answer is checked before any state changes; the exception for a refused
        /// non-cancellable change leaves the pending sets and ChangeInProgress as they were.
        /// </summary>
        private void EndPendingSelection()
        {
            var selectionAllowed = this.RequestSelectionChange();
            this.ThrowExceptionNonCancellableSelectionChangeWasNotAllowed(selectionAllowed);

            if (selectionAllowed)
            {
                this.EndAllowedSelection();
            }
            else
            {
                this.EndCancelledSelection();
            }
        }

        private void ThrowExceptionNonCancellableSelectionChangeWasNotAllowed(bool selectionAllowed)
        {
            var selectionCannotBeCancelled = !this.AllowSelectionCancellation & !selectionAllowed;
            if (selectionCannotBeCancelled)
            {
                throw new System.InvalidOperationException("Cell selection cannot be cancelled when triggered by change in SelectedItems");
            }
        }

        /// <summary>
        /// Visuals are unselected before selected. ChangeInProgress is cleared before the event, so
        /// changes made by its handlers take the no-batch path of the CellsChanged handler.
        /// </summary>
        private void EndAllowedSelection()
        {
            this.SetSelectionState(selectionChange.UnselectedCells, false);
            this.SetSelectionState(selectionChange.SelectedCells, true);
            this.ChangeInProgress = false;
            this.RaiseSelectionChangedIfNeeded(selectionChange.SelectedCells, selectionChange.UnselectedCells);
            this.CleanUp();
        }

        private void CleanUp()
        {
            selectionChange.Clear();
            this.AllowSelectionCancellation = true;
        }

        /// <summary>
        /// Reverses the visual states of the batch, then puts SelectedCells back: cells that were
        /// to be selected are removed and cells that were to be unselected are added again, between
        /// SuspendNotifications and ResumeNotifications.
        /// </summary>
        private void EndCancelledSelection()
        {
            this.SetSelectionState(selectionChange.UnselectedCells, true);
            this.SetSelectionState(selectionChange.SelectedCells, false);

            this.RestoreSelectedCells(selectionChange.SelectedCells, selectionChange.UnselectedCells);

            this.ChangeInProgress = false;
            this.CleanUp();
        }

        private void RestoreSelectedCells(CellInfoCollection cellsToSelect, CellInfoCollection cellsToUnselect)
        {
            this.SelectedCells.SuspendNotifications();
            this.SelectedCells.RemoveIntersectingRegions(cellsToSelect);
            this.SelectedCells.Unite(cellsToUnselect);
            this.SelectedCells.ResumeNotifications();
        }


        /// <summary>
        /// The change is marked cancelable from AllowSelectionCancellation, and the owner's boolean
        /// answer chooses between commit and revert.
        /// </summary>
        private bool RequestSelectionChange()
        {
            selectionChange.IsCancelable = this.AllowSelectionCancellation;
            return this.owner.RequestCellSelectionChange(selectionChange);
        }

        /// <summary>
        /// Does nothing in Single mode; clearing and adding the whole grid happen inside one batch,
        /// so the owner sees a single change.
        /// </summary>
        public void SelectAll()
        {
            if (!this.CanMultipleSelect)
            {
                return;
            }

            this.BeginSelection();
            
            int rowCount = this.owner.Items.Count;
            int columnCount = this.owner.Columns.Count;
            var region = new CellRegion(0,0, columnCount, rowCount);
            this.SelectedCells.Clear();
            this.Select(region);
            
            this.EndSelection();
        }

        public void UnselectAll()
        {
            this.BeginSelection();

            int rowCount = this.owner.Items.Count;
            int columnCount = this.owner.Columns.Count;
            var region = new CellRegion(0, 0, columnCount, rowCount);
            this.Unselect(region);

            this.EndSelection();
        }

        /// <summary>
        /// Not batched here; when no batch is running, the CellsChanged handler opens and closes
        /// one for this change.
        /// </summary>
        public void ClearSelectedCells()
        {
            this.SelectedCells.Clear();
        }

        public void ClearSelectedeCellsNoNotification()
        {
            this.SelectedCells.ClearNoNotifications();
            this.SelectedCells.ClearCache();
        }

        /// <summary>
        /// A null collection is ignored; otherwise the cells' visual state is set by the changer
        /// picked for the collection's size.
        /// </summary>
        internal void SetSelectionState(CellInfoCollection cellsCollection, bool isSelected)
        {
            if (cellsCollection == null)
            {
                return;
            }

            CellSelectionStateChanger selectionStateChanger = GetSelectionStateChanger(cellsCollection);
            if (selectionStateChanger != null)
            {
                selectionStateChanger.UpdateCellSelectionState(cellsCollection, isSelected);
            }
        }

        /// <summary>
        /// The row-tracking changer is chosen only when the collection has at least
        /// numberOfVisibleCellsThreshhold cells and no fewer than the tracked cells. 1000 cells
        /// with 400 tracked take the row-tracking path; 500 cells take the container-from-item path
        /// whatever the tracked count.
        /// </summary>
        private CellSelectionStateChanger GetSelectionStateChanger(CellInfoCollection cellsCollection)
        {
            int numberOfTrackedCells = this.owner.GetNumberOfTrackedCells();

            bool trackingRootsAreSmaller = numberOfTrackedCells <= cellsCollection.Count;
            bool isReasonable = cellsCollection.Count >= numberOfVisibleCellsThreshhold;

            if (trackingRootsAreSmaller && isReasonable)
            {
                return new RowTrackingRootSelectionStateChanger(this.owner);
            }

            return new ContainerFromItemCellSelectionStateChanger(this.owner);
        }

        /// <summary>
        /// The owner is notified only when at least one of the two sets holds cells.
        /// </summary>
        private void RaiseSelectionChangedIfNeeded(CellInfoCollection selectedCells, CellInfoCollection unselectedCells)
        {
            if (selectedCells == null || unselectedCells == null)
            {
                return;
            }

            if (!selectedCells.IsEmpty || !unselectedCells.IsEmpty)
            {
                this.owner.OnSelectedCellsChanged(selectedCells, unselectedCells);
            }
        }

        /// <summary>
        /// Changes made here go through SelectedCells, whose CellsChanged event this handler
        /// subscribes to.
        /// </summary>
        public void Select(GridViewCellInfo cellInfo)
        {
            this.SelectedCells.Add(cellInfo);
        }

        public void Select(CellRegion cellRegion)
        {
            this.SelectedCells.AddRegion(cellRegion);
        }

        public void Unselect(CellRegion cellRegion)
        {
            this.SelectedCells.RemoveRegion(cellRegion);
        }

        public void Unselect(GridViewCellInfo cellInfo)
        {
            this.SelectedCells.Remove(cellInfo);
        }

        public bool IsSelected(GridViewCellInfo cellInfo)
        {
            return this.SelectedCells.Contains(cellInfo);
        }

        /// <summary>
        /// Checks each stored region in turn and stops at the first that holds the cell.
        /// </summary>
        public bool IsSelectedLinear(GridViewCellInfo cellInfo)
        {
            foreach (var region in this.SelectedCells.Regions)
            {
                bool isSelectedLinear = this.IsSelectedLinear(cellInfo, region);
                if (isSelectedLinear)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Matches the column by display index and the row by reference equality of the item read
        /// from Items; rows at or past Items.Count are skipped.
        /// </summary>
        private bool IsSelectedLinear(GridViewCellInfo cellInfo, CellRegion region)
        {
            int columnIndex = cellInfo.Column.DisplayIndex;

            DataItemCollection dataItemCollection = this.owner.Items;
            int numberOfRows = dataItemCollection.Count;

            if (region.ContainsColumn(columnIndex))
            {
                for (int rowIndex = region.Top; rowIndex <= region.Bottom; rowIndex++)
                {
                    if (rowIndex < numberOfRows)//there are cells in empty space from client perspective
                    {
                        var item = dataItemCollection[rowIndex];
                        if (item == cellInfo.Item)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a new CellSelectionChange bound to this handler on each call.
        /// </summary>
        public CellSelectionChange BeginSelectionChange()
        {
            return new CellSelectionChange(this);
        }
        #endregion

        /// <summary>
        /// Row comes from the item's position in Items and column from DisplayIndex, passed in
        /// CellLocation's column-then-row order.
        /// </summary>
        internal CellLocation ConvertToCellLocation(GridViewCellInfo cellInfo)
        {
            int rowIndex = this.owner.Items.IndexOf(cellInfo.Item);
            int columnIndex = cellInfo.Column.DisplayIndex;
            return new CellLocation(columnIndex, rowIndex);
        }
        /// <summary>
        /// Minimum collection size for the row-tracking visual update chosen in
        /// GetSelectionStateChanger.
        /// </summary>
        private static int numberOfVisibleCellsThreshhold = 700;
    }
}
