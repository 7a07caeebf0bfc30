/*
 * Keeps a grid's columns in step with three pieces of derived state. The first is a display-order
 * map from visual position to collection index. The second is a per-position width store used for
 * rendering. The third is the pixel widths of star, auto and fixed columns. Collection edits pass
 * through the InsertItem/SetItem checks into OnCollectionChanged, which updates the star count,
 * the width store and the display map in that order, tells the owning control to adjust selection,
 * and only then raises the event. Property changes routed in through NotifyPropertyChanged keep
 * the same state current. Width work either runs in a deferred Render-priority dispatcher pass or
 * runs at once when a MinWidth, MaxWidth, Width, viewport or resize change arrives; space is taken
 * from or given to unused viewport space, star columns and non-star columns in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the collection of columns within the control.
    /// </summary>
    internal class GridViewColumnCollectionInternal : GridViewColumnCollection
    {
        /// <summary>
        /// Entry i holds the collection index of the column shown at display position i. The list
        /// is filled lazily by InitializeDisplayIndexes through the DisplayIndexes getter, and
        /// emptied by ClearDisplayIndexMap and on a Reset.
        /// </summary>
        private List<int> displayIndexes;
        /// <summary>
        /// True only while ClearDisplayIndexes resets DisplayIndex values, so that
        /// OnDisplayIndexChanged ignores the change notifications this causes instead of
        /// reshuffling the map.
        /// </summary>
        private bool clearingDisplayIndex;
        /// <summary>
        /// Width snapshot taken by OnColumnResizeStarted and written back by
        /// OnColumnResizeCompleted when a resize is cancelled; null outside a resize.
        /// </summary>
        private Dictionary<GridViewColumn, GridViewLength> originalWidths;
        /// <summary>
        /// Per-position width slots read by rendering. Created lazily by the IndexStorage property
        /// and dropped to null on a Reset, so the next access starts from an empty store.
        /// </summary>
        private IRenderInfo indexStorage;

        #region Columns dictionaries

        /// <summary>
        /// Cached block lists, set through properties that notify the presenters. The matching
        /// Recreate flags mark them as stale.
        /// </summary>
        private List<RealizedColumnsBlock> createdColumnsBlockListForNonVirtualizedRows;
        private List<RealizedColumnsBlock> createdColumnsBlockListForVirtualizedRows;

        #endregion

        #region Initialization

        /// <summary>
        /// The display map starts as an empty list with DisplayIndexesCreated still false, so the
        /// first read of DisplayIndexes builds it from the columns' DisplayIndex values. Both block
        /// lists start null with their Recreate flags raised, so the first consumer builds them.
        /// </summary>
        internal GridViewColumnCollectionInternal(GridViewDataControl dataControl) : base(dataControl)
        {
            this.DisplayIndexes = new List<int>(5);

            this.GridViewDataControl = dataControl;

            this.CreatedColumnsBlockListForNonVirtualizedRows = null;
            this.CreatedColumnsDisplayIndexBlockListForNonVirtualizedRows = null;
            this.RecreateColumnsBlockListForNonVirtualizedRows = true;

            this.CreatedColumnsBlockListForVirtualizedRows = null;
            this.CreatedColumnsDisplayIndexBlockListForVirtualizedRows = null;
            this.RecreateColumnsBlockListForVirtualizedRows = true;
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Rejects null. Once the map exists, the column's DisplayIndex is checked with isAdding
        /// true, so a value equal to the current Count is allowed. For example, with 3 columns a
        /// new column with DisplayIndex 3 passes and 4 throws. IsFrozen is coerced after the column
        /// is in the collection.
        /// </summary>
        protected override void InsertItem(int index, GridViewColumn item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "Column cannot be null!");
            }

            if (this.DisplayIndexesCreated)
            {
                this.CheckDisplayIndex(item, item.DisplayIndex, true);
            }

            base.InsertItem(index, item);

            item.CoerceValue(GridViewColumn.IsFrozenProperty);
        }

        /// <summary>
        /// A column already attached to a control is accepted only when it is the same column
        /// already stored at that index, so re-setting a slot to its own column passes. The
        /// DisplayIndex check uses isAdding false, so it must be below Count.
        /// </summary>
        protected override void SetItem(int index, GridViewColumn item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "Column cannot be null!");
            }

            if (index >= this.Count || index < 0)
            {
                throw new ArgumentOutOfRangeException("index", string.Format("Index out of range {0}", item.Header));
            }

            // the column is set for the first time, there is already one added
            // the replace operation will fail, because ObservableCollection.SetItem first removes the item and then appends the new one
            if (item.DataControl != null && this[index] != item)
            {
                throw new ArgumentException(string.Format("Invalid column {0}", item.Header), "item");
            }

            if (this.DisplayIndexesCreated)
            {
                this.CheckDisplayIndex(item, item.DisplayIndex);
            }

            base.SetItem(index, item);

            item.CoerceValue(GridViewColumn.IsFrozenProperty);
        }

        /// <summary>
        /// Runs in a fixed order: star count, appearance and frozen state, width slots, display map
        /// with selection updates, aggregates, and finally the base event. Handlers of the event
        /// therefore see all derived state already updated.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only visible star columns counted toward VisibleStarColumnCount, so only they are
            // subtracted when removed or replaced.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (var removedColumn in e.OldItems)
                {
                    var gridViewColumn = removedColumn as GridViewColumn;
                    if (gridViewColumn != null && gridViewColumn.IsVisible)
                    {
                        if (gridViewColumn.Width.IsStar)
                        {
                            this.VisibleStarColumnCount--;
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset zeroes the star count outright instead of walking old items.
                this.VisibleStarColumnCount = 0;
            }

            // Added or replacing columns are counted if visible and star-sized, and get their
            // appearance properties. When a control is attached they also get their frozen state.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (IFieldDescriptor column in e.NewItems)
                {
                    var gridViewColumn = column as GridViewColumn;
                    if (gridViewColumn != null)
                    {
                        if (gridViewColumn.IsVisible)
                        {
                            if (gridViewColumn.Width.IsStar)
                            {
                                this.VisibleStarColumnCount++;
                            }
                        }

                        this.SetColumnAppearanceProperties(gridViewColumn);

                        if (this.GridViewDataControl != null)
                        {
                            int frozenColumnCount = this.GridViewDataControl.FrozenColumnCount;
                            // Frozen means the column's display position falls inside the frozen
                            // prefix. For example, with FrozenColumnCount 2, DisplayIndex 1 is
                            // frozen and DisplayIndex 3 is not; with a count of 0 nothing is
                            // frozen.
                            gridViewColumn.IsFrozen = gridViewColumn.DisplayIndex < frozenColumnCount && frozenColumnCount > 0;
                        }
                    }
                }
            }

            // Reused below as the exclusive end of the old or new index range.
            int index = 0;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    // Each added column gets a width slot. Hidden columns store 0 so they take no
                    // room in the rendered layout.
                    foreach (var newItem in e.NewItems)
                    {
                        for (int endIndex = e.NewStartingIndex + e.NewItems.Count, i = e.NewStartingIndex; i < endIndex; i++)
                        {
                            var column = newItem as GridViewColumn;
                            double width = column.IsVisible ? column.ActualWidth : 0;

                            // A slot inside the current store is inserted at the collection index,
                            // shifting later slots. For example, with 4 slots a column added at
                            // index 2 goes into slot 2. At or past the end, the column's
                            // DisplayIndex decides the slot.
                            if (i < this.IndexStorage.Count)
                            {
                                this.IndexStorage.Insert(i, width);                                
                            }
                            else if (this.IsDisplayIndexValid(column, column.DisplayIndex, true))
                            {
                                // A column with an unset DisplayIndex (-1 at its default value) is
                                // valid and is appended. An explicit index inside the store is
                                // inserted there, and one beyond it is appended.
                                if (column.DisplayIndex >= 0)
                                {
                                    if (column.DisplayIndex < this.IndexStorage.Count)
                                    {
                                        this.IndexStorage.Insert(column.DisplayIndex, width);
                                    }
                                    else
                                    {
                                        this.IndexStorage.Add(width);
                                    }
                                }
                                else
                                {
                                    this.IndexStorage.Add(width);
                                }
                                
                            }
                            else
                            {
                                this.IndexStorage.Add(width);
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    // For a move, the slot is removed from its old position and inserted again
                    // at the new one. Widths are later
                    // written back per display index through the DisplayIndex change
                    // notifications.
                    index = e.OldStartingIndex + e.OldItems.Count;
                    for (int i = e.OldStartingIndex; i < index; i++)
                    {
                        this.IndexStorage.RemoveAt(i);
                    }

                    // The moved columns' widths are reinserted at their new collection positions,
                    // with 0 for hidden columns. Per-display-index values are corrected later by
                    // the DisplayIndex notifications.
                    index = e.NewStartingIndex + e.NewItems.Count;
                    for (int i = e.NewStartingIndex; i < index; i++)
                    {
                        var column = e.NewItems[i - e.NewStartingIndex] as GridViewColumn;
                        this.IndexStorage.Insert(i, column.IsVisible ? column.ActualWidth : 0);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:

                    // Slots are removed by the column's DisplayIndex rather than by collection
                    // index, and columns at -1 have no slot. This must run before
                    // ClearDisplayIndexes further down resets DisplayIndex on the removed columns.
                    foreach (var column in e.OldItems.OfType<GridViewColumn>().Where(c => c.DisplayIndex != -1))
                    {
                        this.IndexStorage.RemoveAt(column.DisplayIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:

                    // Replaced slots are removed from the old starting index, and the replacement
                    // columns' ActualWidth values are inserted at the same positions.
                    index = e.OldStartingIndex + e.OldItems.Count;
                    for (int i = e.OldStartingIndex; i < index; i++)
                    {
                        this.IndexStorage.RemoveAt(i);
                    }

                    index = e.NewStartingIndex + e.NewItems.Count;
                    for (int i = e.OldStartingIndex; i < index; i++)
                    {
                        var column = e.NewItems[i - e.OldStartingIndex] as GridViewColumn;
                        this.IndexStorage.Insert(i, column.ActualWidth);
                    }
                    
                    break;

                case NotifyCollectionChangedAction.Reset:

                    // Only the field is cleared; the IndexStorage getter creates a fresh, empty
                    // store on next use.
                    this.indexStorage = null;
                    
                    break;
            }

            // The map is patched in place only when it already exists. Otherwise it is built later
            // from the columns' current DisplayIndex values, so no patching is needed.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (this.DisplayIndexesCreated)
                    {
                        this.SetDisplayIndexForNewColumns(e.NewItems, e.NewStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    if (this.DisplayIndexesCreated)
                    {
                        this.SetDisplayIndexForMovedColumn(e.OldStartingIndex, e.NewStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (this.DisplayIndexesCreated)
                    {
                        // Works from the removed collection index and the first removed column.
                        // Selection is told the removed display position before
                        // ClearDisplayIndexes resets the removed columns to -1.
                        this.SetDisplayIndexForRemovedColumns(e.OldItems, e.OldStartingIndex);
                    }
                    //clear display index will set the display index to -1, so the selection cannot get the correct column index
                    this.ClearDisplayIndexes(e.OldItems, e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (this.DisplayIndexesCreated)
                    {
                        //clear display index will set the display index to -1, so the selection cannot get the correct column index
                        this.SetDisplayIndexForReplacedColumn(e.OldItems, e.NewItems);
                    }
                    // ClearDisplayIndexes skips columns that also appear in NewItems, so replacing
                    // a column with itself keeps its DisplayIndex.
                    this.ClearDisplayIndexes(e.OldItems, e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (this.DisplayIndexesCreated)
                    {
                        // The map is emptied but DisplayIndexesCreated stays true, and selection
                        // is told of a Reset with -1 positions.
                        this.DisplayIndexes.Clear();
                        this.GridViewDataControl.UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction.Reset, -1, null, -1);
                    }
                    break;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var firstNewItem = e.NewItems.OfType<GridViewColumn>().FirstOrDefault();

                bool shouldCalculateAggregates = firstNewItem != null && !firstNewItem.IsAutoGenerated && firstNewItem.AggregateFunctions.Any() && this.GridViewDataControl != null;

                if (this.GridViewDataControl != null && this.GridViewDataControl.Items != null && this.GridViewDataControl.Items.ElementType != null && this.GridViewDataControl.Items.ElementType.IsDynamicMetaObjectProvider())
                {
                    shouldCalculateAggregates = true;
                }

                if (shouldCalculateAggregates)
                {
                    this.GridViewDataControl.CalculateAggregates();
                }
            }

            // Raised last so subscribers see the updated star count, width slots and display map.
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Each column's filters are cleared, then every column's DisplayIndex is cleared
        /// (newColumns is null, so none are kept). The control reference is updated before the base
        /// clear empties the list.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var column in this)
            {
                column.ClearFilters();
            }

            this.ClearDisplayIndexes(this, null);
            this.GridViewDataControl.UpdateGridViewDataControlReference(this, true);
            base.ClearItems();
        }

        /// <summary>
        /// Filters are cleared only for an index inside the collection. Other indexes are left to
        /// base.RemoveItem.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            if (index < this.Count)
            {
                var item = this[index];
                item.ClearFilters();
            }

            base.RemoveItem(index);
        }

        #endregion

        #region Notify Property Changed

        /// <summary>
        /// Routes property change notifications to the columns.
        /// </summary>
        internal void NotifyPropertyChanged(DependencyObject d,
                                string propertyName,
                                DependencyPropertyChangedEventArgs e,
                                UpdateTarget target)
        {
            // The collection-level branch runs only for targets that include the column
            // collection. The per-column forwarding below is decided separately, so one
            // notification can take both paths.
            if (GridViewPropertyUpdater.ShouldUpdateColumnCollection(target))
            {
                var gridColumn = d as GridViewColumn;
                
                // For a DisplayIndex change, the slot position is the new DisplayIndex or, while
                // it is negative, the collection index. The map is reshuffled first. Then the slot
                // gets the width (0 when hidden) and both block lists are marked stale.
                if (e.Property == GridViewColumn.DisplayIndexProperty)
                {
                    int index = gridColumn.DisplayIndex < 0 ? this.IndexOf(gridColumn) : gridColumn.DisplayIndex;
                    this.OnDisplayIndexChanged(gridColumn, (int)e.OldValue, (int)e.NewValue);
                    if (index >= 0)
                    {
                        double width = gridColumn.IsVisible ? gridColumn.ActualWidth : 0;
                        this.IndexStorage.Update(index, width);
                        this.InvalidateColumn(true);
                    }
                }
                else if (e.Property == GridViewColumn.WidthProperty || propertyName == "ActualWidth" ||
                         e.Property == GridViewColumn.WidthProperty || propertyName == "Width")
                {
                    // Width changes touch only visible columns with an assigned display position,
                    // and only the virtualized-row block list is marked stale.
                    int index = gridColumn.DisplayIndex;
                    if (gridColumn.IsVisible && index >= 0)
                    {
                        // A NaN ActualWidth falls back to MinWidth. For example, MinWidth 20 with
                        // ActualWidth NaN writes 20 into the slot.
                        double actualWidth = double.IsNaN(gridColumn.ActualWidth) ? gridColumn.MinWidth : gridColumn.ActualWidth;
                        this.IndexStorage.Update(index, actualWidth);
                        this.InvalidateColumn(false);
                    }
                }
                else if (e.Property == GridViewDataControl.FrozenColumnCountProperty)
                {
                    // Block lists are marked stale before the frozen flags are moved between
                    // display positions.
                    this.InvalidateColumn(false);
                    this.OnFrozenColumnCountChanged((int)e.OldValue, (int)e.NewValue);
                }
                else if (e.Property == GridViewColumn.IsVisibleProperty)
                {
                    // The star count changes only when a star column actually flips visibility:
                    // false to true adds one and true to false removes one. A deferred width pass
                    // is then queued, and the slot takes ActualWidth or 0.
                    if (gridColumn.Width.IsStar && !(bool)e.OldValue && (bool)e.NewValue)
                    {
                        this.VisibleStarColumnCount++;
                    }
                    else if (gridColumn.Width.IsStar && (bool)e.OldValue && !(bool)e.NewValue)
                    {
                        this.VisibleStarColumnCount--;
                    }
                    this.InvalidateColumnWidthsCalculation();

                    this.InvalidateColumn(true);
                    int index = gridColumn.DisplayIndex < 0 ? this.IndexOf(gridColumn) : gridColumn.DisplayIndex;
                    if (gridColumn.IsVisible && index >= 0)
                    {
                        double width = gridColumn.ActualWidth;
                        this.IndexStorage.Update(index, width);                        
                    }
                    else
                    {
                        this.IndexStorage.Update(index, 0);
                    }
                }
                else if (e.Property == GridViewDataControl.EnableColumnVirtualizationProperty)
                {
                    // Switching column virtualization invalidates both block lists, because the
                    // realized column set can change for every row.
                    this.InvalidateColumn(true);
                }
                else if (e.Property == GridViewDataControl.CellsPanelHorizontalOffsetProperty)
                {
                    this.OnCellsPanelHorizontalOffsetChanged(e);
                }
                else if (e.Property == GridViewDataControl.HorizontalScrollOffsetProperty || string.Compare(propertyName, "ViewportWidth", StringComparison.Ordinal) == 0)
                {
                    // => when the horizontalOffset or viewportWidth change, UpdateTarget.ColumnVirtualization available => update realized column's indices
                    this.InvalidateColumn(false);
                }
                else if (string.Compare(propertyName, "IsReadOnlyBinding", StringComparison.Ordinal) == 0)
                {
                    // Bound columns recompute their read-only check after the grid's read-only
                    // binding changes.
                    this.InvalidateColumnsReadOnlyAccessFunc();
                }
            }

            // Each column gets the same notification tagged UpdateTarget.Columns. The loop bound
            // is taken once at the start.
            if (GridViewPropertyUpdater.ShouldUpdateColumns(target))
            {
                // notify normal changes
                for (int i = 0, count = this.Count; i < count; i++)
                {
                    this.Items[i].NotifyPropertyChanged(d, e, UpdateTarget.Columns);
                }
            }
        }

        /// <summary>
        /// Only GridViewBoundColumnBase columns carry the read-only function, so other column kinds
        /// are skipped.
        /// </summary>
        private void InvalidateColumnsReadOnlyAccessFunc()
        {
            for (int i = 0, count = this.Count; i < count; i++)
            {
                GridViewBoundColumnBase column = this.Items[i] as GridViewBoundColumnBase;
                if (column != null)
                {
                    column.InvalidateParentGridReadOnlyAccesFunc();
                }
            }
        }

        #endregion

        #region Display Index Mapping

        /// <summary>
        /// Returns null for any position outside the map. Reading DisplayIndexes builds the map if
        /// needed. For example, with map [2,0,1], display position 0 yields this[2].
        /// </summary>
        internal GridViewColumn ColumnFromDisplayIndex(int displayIndex)
        {
            if (displayIndex < 0 || displayIndex > this.DisplayIndexes.Count - 1)
            {
                return null;
            }
            return this[DisplayIndexes[displayIndex]];
        }

        /// <summary>
        /// Reading this builds the map on first use. The setter is used only by the constructor and
        /// bypasses that.
        /// </summary>
        internal List<int> DisplayIndexes
        {
            get
            {
                if (!this.DisplayIndexesCreated)
                {
                    this.InitializeDisplayIndexes();
                }

                return this.displayIndexes;
            }
            private set
            {
                this.displayIndexes = value;
            }
        }

        /// <summary>
        /// Re-entrancy guard. While it is set, SetDisplayIndexForColumn returns at once, so
        /// DisplayIndex assignments made during a reshuffle do not start another reshuffle.
        /// </summary>
        private bool UpdatingDisplayIndexes { get; set; }
        
        /// <summary>
        /// Uses the column's collection index as the default display position.
        /// </summary>
        private int CoerceDefaultDisplayIndex(GridViewColumn column)
        {
            return this.CoerceDefaultDisplayIndex(column, this.IndexOf(column));
        }

        /// <summary>
        /// Only a column whose DisplayIndex is still at its default gets the given value. The guard
        /// is set around the assignment and its previous value is restored, so nested calls keep an
        /// outer guard. Returns the value now in effect: the assigned one or the column's explicit
        /// DisplayIndex.
        /// </summary>
        private int CoerceDefaultDisplayIndex(GridViewColumn column, int newDisplayIndex)
        {
            if (GridViewPropertyUpdater.IsDefaultValue(column, GridViewColumn.DisplayIndexProperty))
            {
                bool previous = UpdatingDisplayIndexes;
                try
                {
                    UpdatingDisplayIndexes = true;
                    column.DisplayIndex = newDisplayIndex;
                }
                finally
                {
                    UpdatingDisplayIndexes = previous;
                }
                return newDisplayIndex;
            }
            return column.DisplayIndex;
        }

        /// <summary>
        /// Ignores the first assignment from -1 and changes caused by clearing. A DisplayIndex
        /// returned to its default is coerced to the collection index. If that equals the old
        /// value, nothing is raised or moved.
        /// </summary>
        private void OnDisplayIndexChanged(GridViewColumn column, int oldDisplayIndex, int newDisplayIndex)
        {
            if (oldDisplayIndex == -1 || this.clearingDisplayIndex)
            {
                return;
            }

            // Replaces the raw new value, so a cleared DisplayIndex moves the column back to its
            // collection position rather than to -1.
            newDisplayIndex = this.CoerceDefaultDisplayIndex(column);
            if (newDisplayIndex == oldDisplayIndex)
            {
                return;
            }

            this.GridViewDataControl.OnColumnDisplayIndexChanged(new GridViewColumnEventArgs(column));
            this.SetDisplayIndexForColumn(oldDisplayIndex, newDisplayIndex);
        }

        /// <summary>
        /// Moves one map entry, then shifts the DisplayIndex of the columns it passed. Example: map
        /// [0,1,2,3] moving display 3 to 1 becomes [0,3,1,2], and the columns now at display 2 and
        /// 3 go from 1 to 2 and from 2 to 3. The guard keeps those assignments from recursing, and
        /// selection is told of the move.
        /// </summary>
        private void SetDisplayIndexForColumn(int oldDisplayIndex, int newDisplayIndex)
        {
            if (this.UpdatingDisplayIndexes)
            {
                return;
            }

            if (!this.DisplayIndexesCreated)
            {
                return;
            }

            try
            {
                this.UpdatingDisplayIndexes = true;
                int item = DisplayIndexes[oldDisplayIndex];
                this.DisplayIndexes.RemoveAt(oldDisplayIndex);
                this.DisplayIndexes.Insert(newDisplayIndex, item);

                // Moving left pushes the skipped columns one step right. Moving right pulls the
                // columns from the old position up to before the new one one step left.
                if (newDisplayIndex < oldDisplayIndex)
                {
                    for (int i = newDisplayIndex + 1; i <= oldDisplayIndex; i++)
                    {
                        this.ColumnFromDisplayIndex(i).DisplayIndex += 1;
                    }
                }
                else
                {
                    for (int i = oldDisplayIndex; i < newDisplayIndex; i++)
                    {
                        this.ColumnFromDisplayIndex(i).DisplayIndex -= 1;
                    }
                }

                this.GridViewDataControl.UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction.Move, oldDisplayIndex, null, newDisplayIndex);
            }
            finally
            {
                this.UpdatingDisplayIndexes = false;
            }
        }

        /// <summary>
        /// A collection Move keeps display order. The moved column's entry is removed, the other
        /// entries are renumbered, and it is reinserted at the same display position with its new
        /// collection index. Example: map [0,1,2], moving collection index 0 to 2, goes to [0,1]
        /// and then [2,0,1]. Selection receives collection indices.
        /// </summary>
        private void SetDisplayIndexForMovedColumn(int oldColumnIndex, int newColumnIndex)
        {
            int oldDisplayIndex = this.RemoveFromDisplayIndexes(oldColumnIndex);
            this.InsertInDisplayIndexes(oldDisplayIndex, newColumnIndex);

            this.GridViewDataControl.UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction.Move, oldColumnIndex, null, newColumnIndex);
        }

        /// <summary>
        /// Handles only the first new column. A default DisplayIndex becomes the collection index.
        /// The column is placed in the map, and every column displayed after it moves up by one.
        /// Example: map [0,1] with a column added at index 2 and explicit DisplayIndex 0 gives
        /// [2,0,1], and the old columns go to 1 and 2.
        /// </summary>
        private void SetDisplayIndexForNewColumns(IList newColumns, int startingIndex)
        {
            try
            {
                this.UpdatingDisplayIndexes = true;

                var newColumn = (GridViewColumn)newColumns[0];
                int newDisplayIndex;
                int columnIndex = startingIndex;
                newDisplayIndex = this.CoerceDefaultDisplayIndex(newColumn, columnIndex);

                this.InsertInDisplayIndexes(newDisplayIndex, columnIndex);

                // Only positions after the new column's position are bumped. Earlier ones keep
                // their DisplayIndex.
                for (int i = 0; i < this.DisplayIndexes.Count; i++)
                {
                    if (i > newDisplayIndex)
                    {
                        newColumn = this.ColumnFromDisplayIndex(i);
                        newColumn.DisplayIndex += 1;
                    }
                }

                this.GridViewDataControl.UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction.Add, -1, null, newDisplayIndex);
            }
            finally
            {
                this.UpdatingDisplayIndexes = false;
            }
        }

        /// <summary>
        /// After this, the next read of DisplayIndexes rebuilds the map from the columns' current
        /// values.
        /// </summary>
        internal void ClearDisplayIndexMap()
        {
            this.DisplayIndexes.Clear();
            this.DisplayIndexesCreated = false;
        }

        /// <summary>
        /// Builds the map in three passes: explicit indices, default fills, then ordered output.
        /// </summary>
        internal void InitializeDisplayIndexes()
        {
            if (!this.DisplayIndexesCreated)
            {
                // Set before building, so the DisplayIndexes reads in the last pass do not
                // re-enter. It also turns on the range checks made by CheckDisplayIndex.
                this.DisplayIndexesCreated = true;

                int length = this.Count;
                Dictionary<int, int> indexMap = new Dictionary<int, int>();
                for (int i = 0; i < length; i++)
                {
                    GridViewColumn column = this[i];
                    int newDisplayIndex = column.DisplayIndex;

                    this.CheckDisplayIndex(column, newDisplayIndex);

                    // Explicit indices are recorded first, and two columns claiming the same
                    // position throw.
                    if (newDisplayIndex >= 0)
                    {
                        if (indexMap.ContainsKey(newDisplayIndex))
                        {
                            throw new ArgumentException("GridViewDataControl_DuplicateDisplayIndex");
                        }

                        indexMap.Add(newDisplayIndex, i);
                    }
                }

                // Columns left at the default take the lowest free positions in collection order.
                // Example: 3 columns where the second has DisplayIndex 0: the first gets 1, the
                // third gets 2, and the map becomes [1,0,2].
                int currentDefault = 0;
                for (int i = 0; i < length; i++)
                {
                    GridViewColumn column = this[i];
                    bool IsDefaultValue = GridViewPropertyUpdater.IsDefaultValue(column, GridViewColumn.DisplayIndexProperty);

                    if (IsDefaultValue)
                    {
                        while (indexMap.ContainsKey(currentDefault))
                        {
                            currentDefault++;
                        }

                        this.CoerceDefaultDisplayIndex(column, currentDefault);
                        indexMap.Add(currentDefault, i);
                        currentDefault++;
                    }
                }

                // Every column adds exactly one distinct key below Count, so keys 0..Count-1 are
                // all present when this pass reads them in order.
                for (int i = 0; i < length; i++)
                {
                    DisplayIndexes.Add(indexMap[i]);
                }
            }
        }

        /// <summary>
        /// Handles one removal at the starting collection index. The entry is removed, remaining
        /// entries are renumbered, and each column displayed at or after the freed position moves
        /// down by one. Example: map [2,0,1] removing collection index 0 frees display 1, leaves
        /// [1,0], and the column now at display 1 goes from 2 to 1.
        /// </summary>
        private void SetDisplayIndexForRemovedColumns(IList oldColumns, int startingIndex)
        {
            try
            {
                this.UpdatingDisplayIndexes = true;

                GridViewColumn column;
                int removedIndex = this.RemoveFromDisplayIndexes(startingIndex);
                // By now the column is gone from the collection, so ColumnFromDisplayIndex
                // resolves through the renumbered map.
                for (int i = 0; i < this.DisplayIndexes.Count; i++)
                {
                    if (i >= removedIndex)
                    {
                        column = this.ColumnFromDisplayIndex(i);
                        column.DisplayIndex -= 1;
                    }
                }

                this.GridViewDataControl.UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction.Remove, removedIndex, (GridViewColumn)oldColumns[0], -1);
            }
            finally
            {
                this.UpdatingDisplayIndexes = false;
            }
        }

        /// <summary>
        /// The new column's DisplayIndex, coerced to the collection index when at its default, is
        /// compared with the old column's. The map is reshuffled only when they differ. Selection
        /// then gets a Replace at that position.
        /// </summary>
        private void SetDisplayIndexForReplacedColumn(IList oldColumns, IList newColumns)
        {
            if (oldColumns != null && oldColumns.Count > 0 && newColumns != null && newColumns.Count > 0)
            {
                var oldColumn = oldColumns[0] as GridViewColumn;
                var newColumn = newColumns[0] as GridViewColumn;

                if (oldColumn != null && newColumn != null)
                {
                    int newDisplayIndex = this.CoerceDefaultDisplayIndex(newColumn);
                    if (oldColumn.DisplayIndex != newDisplayIndex)
                    {
                        this.SetDisplayIndexForColumn(oldColumn.DisplayIndex, newDisplayIndex);
                    }

                    this.GridViewDataControl.UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction.Replace, newDisplayIndex, oldColumn, newDisplayIndex);
                }
            }
        }

        /// <summary>
        /// Returns each removed column's DisplayIndex to its default, with the flag set so
        /// OnDisplayIndexChanged ignores the change. A column also listed among the new columns
        /// keeps its value. Entries are cast to GridViewColumn.
        /// </summary>
        private void ClearDisplayIndexes(IList oldColumns, IList newColumns)
        {
            if (oldColumns != null)
            {
                try
                {
                    this.clearingDisplayIndex = true;
                    for (int i = oldColumns.Count, j = 0; j < i; j++)
                    {
                        var oldColumn = (GridViewColumn)oldColumns[j];
                        // Contains on the new list is how a column replaced by itself is detected.
                        if (newColumns == null || !newColumns.Contains(oldColumn))
                        {
                            oldColumn.ClearValue(GridViewColumn.DisplayIndexProperty);
                        }
                    }
                }
                finally
                {
                    this.clearingDisplayIndex = false;
                }
            }
        }

        /// <summary>
        /// Rules: -1 is valid only while the property is unset. A non-negative value must be below
        /// Count, or at most Count when adding. Example with Count 3: adding accepts 0 to 3 and
        /// otherwise 0 to 2. Count already includes the new column when called from
        /// OnCollectionChanged, but not from InsertItem.
        /// </summary>
        private bool IsDisplayIndexValid(GridViewColumn column, int displayIndex, bool isAdding)
        {
            if (displayIndex == -1 && GridViewPropertyUpdater.IsDefaultValue(column, GridViewColumn.DisplayIndexProperty))
            {
                return true;
            }
            else if (displayIndex >= 0)
            {
                return isAdding ? displayIndex <= this.Count : displayIndex < this.Count;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts a collection index at a display position, then bumps every other entry at or
        /// above that collection index, because those columns moved one place in the collection.
        /// Example: map [1,0] inserting collection index 1 at display 0 gives [1,1,0], then
        /// [1,2,0].
        /// </summary>
        private void InsertInDisplayIndexes(int newDisplayIndex, int columnIndex)
        {
            this.DisplayIndexes.Insert(newDisplayIndex, columnIndex);
            for (int i = 0; i < this.DisplayIndexes.Count; i++)
            {
                if (DisplayIndexes[i] >= columnIndex && i != newDisplayIndex)
                {
                    ++DisplayIndexes[i];
                }
            }
        }

        /// <summary>
        /// Inverse of InsertInDisplayIndexes. The collection index must be in the map. Returns the
        /// display position it held.
        /// </summary>
        private int RemoveFromDisplayIndexes(int columnIndex)
        {
            int displayIndex = this.DisplayIndexes.IndexOf(columnIndex);
            this.DisplayIndexes.RemoveAt(displayIndex);

            for (int i = 0; i < this.DisplayIndexes.Count; i++)
            {
                if (this.DisplayIndexes[i] >= columnIndex)
                {
                    --this.DisplayIndexes[i];
                }
            }

            return displayIndex;
        }

        internal void CheckDisplayIndex(GridViewColumn column, int displayIndex)
        {
            this.CheckDisplayIndex(column, displayIndex, false);
        }

        /// <summary>
        /// Throws only once the map exists, checked through the owning control's InternalColumns.
        /// Before that, invalid values are left for InitializeDisplayIndexes to catch.
        /// </summary>
        internal void CheckDisplayIndex(GridViewColumn column, int displayIndex, bool isAdding)
        {
            if (!this.IsDisplayIndexValid(column, displayIndex, isAdding) && GridViewDataControl.InternalColumns.DisplayIndexesCreated)
            {
                throw new ArgumentOutOfRangeException("displayIndex", string.Format("DisplayIndex out of range! {0}", column.Header));
            }
        }

        /// <summary>
        /// Frozen state follows display order, and the range is capped at Count. Example with 5
        /// columns: raising the count from 1 to 3 freezes display 1 and 2, and lowering it from 3
        /// to 1 unfreezes the same two.
        /// </summary>
        private void OnFrozenColumnCountChanged(int oldFrozenCount, int newFrozenCount)
        {
            if (newFrozenCount > oldFrozenCount)
            {
                for (int i = oldFrozenCount, j = Math.Min(newFrozenCount, this.Count); i < j; i++)
                {
                    this.ColumnFromDisplayIndex(i).IsFrozen = true;
                }
            }
            else
            {
                for (int i = newFrozenCount, j = Math.Min(oldFrozenCount, this.Count); i < j; i++)
                {
                    this.ColumnFromDisplayIndex(i).IsFrozen = false;
                }
            }
        }

        #endregion

        #region Star Columns

        /// <summary>
        /// Scans the columns directly instead of using the counter, optionally skipping one column.
        /// perStarWidth stays 0 when no visible star column has both a non-zero Value and
        /// DesiredValue.
        /// </summary>
        private bool HasVisibleStarColumnsPrivate(GridViewColumn columnToSkip, out double perStarWidth)
        {
            bool hasStarColumns = false;
            perStarWidth = 0;

            foreach (var item in this)
            {
                if (columnToSkip != item && item.IsVisible)
                {
                    var width = item.Width;

                    if (width.IsStar)
                    {
                        hasStarColumns = true;

                        // The ratio comes from the first qualifying star column. Example: 2* with
                        // DesiredValue 300 gives 150 per star.
                        if (!DoubleUtil.AreClose(width.Value, 0) && !DoubleUtil.AreClose(width.DesiredValue, 0))
                        {
                            perStarWidth = width.DesiredValue / width.Value;
                            break;
                        }
                    }
                }
            }

            return hasStarColumns;
        }

        private bool HasVisibleStarColumnsPrivate(out double perStarWidth)
        {
            return this.HasVisibleStarColumnsPrivate(null, out perStarWidth);
        }

        private bool HasVisibleStarColumnsPrivate(GridViewColumn ignoredColumn)
        {
            double perStarWidth;
            return this.HasVisibleStarColumnsPrivate(ignoredColumn, out perStarWidth);
        }

        /// <summary>
        /// Reads the maintained counter instead of scanning the columns.
        /// </summary>
        internal bool HasVisibleStarColumns
        {
            get
            {
                return this.VisibleStarColumnCount > 0;
            }
        }

        /// <summary>
        /// Maintained by OnCollectionChanged and by IsVisible changes in NotifyPropertyChanged.
        /// </summary>
        internal int VisibleStarColumnCount { get; set; }

        /// <summary>
        /// Star space is the viewport width minus the DisplayValue of the visible non-star columns.
        /// Example: viewport 800 with fixed columns of 100 and 150 leaves 550. A NaN anywhere in
        /// the sum aborts the pass.
        /// </summary>
        private void RecalculateStarColumnWidths()
        {
            double totalAvailableWidth = GridViewDataControl.GetViewportWidthForColumns();

            double nonStarColumnsWidthSum = 0;
            foreach (var item in this)
            {
                var width = item.Width;
                if ((item.IsVisible && !width.IsStar))
                {
                    nonStarColumnsWidthSum += width.DisplayValue;
                }
            }

            if (double.IsNaN(nonStarColumnsWidthSum))
            {
                return;
            }

            this.CalculateStarColumnWidths(totalAvailableWidth - nonStarColumnsWidthSum);
        }

        /// <summary>
        /// Distributes space over visible star columns by their star values, within MinWidth and
        /// MaxWidth, and returns the total width assigned. The total is first clamped between the
        /// summed minimums and maximums. Each pass first sets aside columns whose share is below
        /// MinWidth, then fixes at most one column whose share exceeds MaxWidth.
        /// </summary>
        private double CalculateStarColumnWidths(double availableStarSpace)
        {
            List<GridViewColumn> columnsParticipating = new List<GridViewColumn>();
            List<GridViewColumn> columnsAlreadyFixed = new List<GridViewColumn>();
            double starColumnSum = 0;
            double sumMinWidth = 0;
            double sumMaxWidth = 0;
            double actualWidth = 0;

            foreach (var item in this)
            {
                var width = item.Width;
                if (item.IsVisible && width.IsStar)
                {
                    columnsParticipating.Add(item);
                    starColumnSum += width.Value;
                    sumMinWidth += item.MinWidth;
                    sumMaxWidth += item.MaxWidth;
                }
            }

            // Clamping keeps each column's share reachable. Example: 100 px offered to two columns
            // with MinWidth 80 becomes 160.
            if (DoubleUtil.LessThan(availableStarSpace, sumMinWidth))
            {
                availableStarSpace = sumMinWidth;
            }

            if (DoubleUtil.GreaterThan(availableStarSpace, sumMaxWidth))
            {
                availableStarSpace = sumMaxWidth;
            }

            // Each pass either fixes one column at its MaxWidth for good or finishes every
            // remaining column, so the loop ends.
            while (columnsParticipating.Count > 0)
            {
                double perStarWidth = availableStarSpace / starColumnSum;

                for (int i = 0, participantCount = columnsParticipating.Count; i < participantCount; i++)
                {
                    var column = columnsParticipating[i];

                    var columnWidth = column.Width;
                    var minWidth = column.MinWidth;
                    var proportionalWidth = (availableStarSpace * columnWidth.Value) / starColumnSum;
                    // Example: 300 px across two 1* columns where the first has MinWidth 200. Its
                    // share of 150 is below 200, so it is set aside at 200 and the second column
                    // keeps 100 for 1*.
                    if (DoubleUtil.GreaterThan(minWidth, proportionalWidth))
                    {
                        availableStarSpace = Math.Max(0, availableStarSpace - minWidth);
                        starColumnSum = starColumnSum - columnWidth.Value;
                        columnsParticipating.RemoveAt(i);
                        i--;
                        participantCount--;
                        columnsAlreadyFixed.Add(column);
                    }
                }

                // Only the first column found over its MaxWidth is fixed per pass, because
                // removing it changes every remaining share.
                bool anyColumnMoved = false;
                for (int i = 0, participantCount = columnsParticipating.Count; i < participantCount; i++)
                {
                    var column = columnsParticipating[i];
                    var columnWidth = column.Width;
                    var maxWidth = column.MaxWidth;
                    var proportionalWidth = (availableStarSpace * columnWidth.Value) / starColumnSum;

                    if (DoubleUtil.LessThan(maxWidth, proportionalWidth))
                    {
                        anyColumnMoved = true;
                        columnsParticipating.RemoveAt(i);
                        availableStarSpace = availableStarSpace - maxWidth;
                        actualWidth = actualWidth + maxWidth;

                        starColumnSum = starColumnSum - columnWidth.Value;
                        column.UpdateWidthOnStarColumn(maxWidth, perStarWidth * columnWidth.Value, columnWidth.Value);
                        // The fixed column leaves the pool for good, and its MaxWidth counts
                        // toward the returned total.
                        break;
                    }
                }

                // Once a column is capped, the columns set aside at MinWidth go back into the pool
                // with their space and stars restored, because the shares have changed.
                if (anyColumnMoved)
                {
                    foreach (var column in columnsAlreadyFixed)
                    {
                        columnsParticipating.Add(column);
                        availableStarSpace += column.MinWidth;
                        starColumnSum += column.Width.Value;
                    }

                    columnsAlreadyFixed.Clear();
                }
                else
                {
                    // With no column over MaxWidth, set-aside columns get their MinWidth and the
                    // rest split the remaining space by stars. In the earlier example that gives
                    // 200 and 100.
                    foreach (var column in columnsAlreadyFixed)
                    {
                        var columnWidth = column.Width;
                        var minWidth = column.MinWidth;
                        column.UpdateWidthOnStarColumn(minWidth, columnWidth.Value * perStarWidth, columnWidth.Value);
                        actualWidth += minWidth;
                    }

                    columnsAlreadyFixed.Clear();

                    for (int i = 0, participantCount = columnsParticipating.Count; i < participantCount; i++)
                    {
                        var column = columnsParticipating[i];
                        var columnWidth = column.Width;
                        var adjustedWidth = (availableStarSpace * columnWidth.Value) / starColumnSum;
                        column.UpdateWidthOnStarColumn(adjustedWidth, columnWidth.Value * perStarWidth, columnWidth.Value);
                        actualWidth += adjustedWidth;
                    }

                    columnsParticipating.Clear();
                }
            }

            return actualWidth;
        }

        #endregion

        #region Width Calculations

        /// <summary>
        /// A change in the panel's horizontal offset counts as a change in available space: old
        /// minus new, so a positive value gives space to columns and a negative one takes it. This
        /// runs before a deferred width pass is queued, because the direct adjustment is skipped
        /// once a pass is pending.
        /// </summary>
        private void OnCellsPanelHorizontalOffsetChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateColumn(false);
            this.SetColumnWidthsOnAvailableSpaceChange(((double)e.OldValue) - ((double)e.NewValue), GridViewDataControl.GetViewportWidthForColumns());
            this.InvalidateColumnWidthsCalculation();
        }

        /// <summary>
        /// Cached average, recomputed on the next read after InvalidateAverageColumnWidth sets it
        /// back to null.
        /// </summary>
        private double? averageColumnWidth = null;
        internal void InvalidateAverageColumnWidth()
        {
            this.averageColumnWidth = null;
        }
        internal double AverageColumnWidth
        {
            get
            {
                if (!this.averageColumnWidth.HasValue)
                {
                    this.averageColumnWidth = GetAverageColumnWidth();
                }
                return this.averageColumnWidth.Value;
            }
        }

        /// <summary>
        /// Averages DisplayValue over visible columns whose value is not NaN, for example 100 and
        /// 200 give 150. Returns 0 when none qualify.
        /// </summary>
        private double GetAverageColumnWidth()
        {
            var columns = this.OfType<GridViewColumn>().Where(c => c.IsVisible && !double.IsNaN(c.Width.DisplayValue));
            if (columns.Any())
            {
                return columns.Sum(c => c.Width.DisplayValue) / columns.Count();
            }

            return 0d;
        }

        internal bool ColumnWidthsCalculationPending { get; private set; }

        /// <summary>
        /// Coalesces requests: only one dispatcher callback is queued while a pass is pending, and
        /// nothing is queued without an owning control. CalculateColumnWidths clears the flag.
        /// </summary>
        internal void InvalidateColumnWidthsCalculation()
        {
            if (this.ColumnWidthsCalculationPending || this.GridViewDataControl == null)
            {
                return;
            }

            // Render priority runs the pass in the next render-phase dispatcher cycle, so several
            // changes made in one turn produce a single recalculation.
            this.GridViewDataControl.Dispatcher.BeginInvoke(new DispatcherOperationCallback(CalculateColumnWidths), DispatcherPriority.Render, new object[] { this });
            this.ColumnWidthsCalculationPending = true;
        }

        /// <summary>
        /// Dispatcher callback. It ignores its argument, runs the full pass, and then tells the
        /// cell and header presenters through the DelayedColumnWidthComputation notification.
        /// </summary>
        private object CalculateColumnWidths(object arg)
        {
            this.CalculateColumnWidths();
            this.GridViewDataControl.NotifyPropertyChanged(this.GridViewDataControl, "DelayedColumnWidthComputation", new DependencyPropertyChangedEventArgs(), UpdateTarget.CellsPresenter | UpdateTarget.ColumnHeadersPresenter);

            return null;
        }

        /// <summary>
        /// With visible star columns, non-star widths are clamped first and then the whole viewport
        /// is divided. Without any, columns only grow toward their desired widths.
        /// </summary>
        private void CalculateColumnWidths()
        {
            if (this.HasVisibleStarColumns)
            {
                this.InitializeColumnDisplayValues();
                double totalSpace = GridViewDataControl.GetViewportWidthForColumns();
                this.SetSpaceForColumns(totalSpace);
            }
            else
            {
                this.SetAllColumnWidthsToDesiredValue();
            }

            this.ColumnWidthsCalculationPending = false;
        }

        /// <summary>
        /// Ensures the display value of the columns is between the MinWidth and MaxWidth values.
        /// </summary>
        private void InitializeColumnDisplayValues()
        {
            foreach (var item in this)
            {
                if (item.IsVisible)
                {
                    GridViewLength width = item.Width;
                    if (!width.IsStar)
                    {
                        var minWidth = item.MinWidth;
                        // A NaN desired width falls back to MinWidth, and the result is clamped.
                        // Example: desired 500 with MaxWidth 300 gives 300.
                        double value = GridViewPropertyUpdater.CoerceToMinMax(
                            DoubleUtil.IsNaN(width.DesiredValue) ? minWidth : width.DesiredValue,
                            minWidth, item.MaxWidth);

                        // Writes only on a real change, so unchanged columns get no width update.
                        if (!DoubleUtil.AreClose(width.DisplayValue, value))
                        {
                            item.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: a column displayed at 80 whose MinWidth rises to 100 grows to 100, and the 20
        /// comes from other columns only when star columns exist. When MinWidth falls, a star
        /// column sitting at the old minimum hands back the difference with a forced star
        /// recompute. A non-star column whose desired width is below the old minimum shrinks toward
        /// its desired width.
        /// </summary>
        internal void UpdateColumnWidthsAfterMinWidthChange(GridViewColumn changedColumn, double oldMinWidth)
        {
            GridViewLength width = changedColumn.Width;

            var minWidth = changedColumn.MinWidth;
            if (DoubleUtil.GreaterThan(minWidth, width.DisplayValue)) // column increase and move the rest out of grid
            {
                if (this.HasVisibleStarColumns)
                {
                    this.GetWidthFromColumns(changedColumn, minWidth - width.DisplayValue, false);
                }

                changedColumn.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, minWidth));
            }
            else if (DoubleUtil.LessThan(minWidth, oldMinWidth)) // decrease width that should be distributed to rest columns, or created free space
            {
                if (width.IsStar)
                {
                    if (DoubleUtil.AreClose(width.DisplayValue, oldMinWidth))
                    {
                        this.SetWidthToColumns(changedColumn, oldMinWidth - minWidth, true);
                    }
                }
                else if (DoubleUtil.GreaterThan(oldMinWidth, width.DesiredValue))
                {
                    // Example: desired 50, old MinWidth 100, new MinWidth 60 gives a display of
                    // 60, and 40 is offered to the other columns.
                    double newDisplayValue = Math.Max(width.DesiredValue, minWidth);
                    if (this.HasVisibleStarColumns)
                    {
                        this.SetWidthToColumns(changedColumn, oldMinWidth - newDisplayValue);
                    }

                    changedColumn.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, newDisplayValue));
                }
            }
        }

        /// <summary>
        /// A MaxWidth below the display width caps the column and offers the excess to the others
        /// when stars exist. A raised MaxWidth recomputes stars for a star column. For a non-star
        /// column that was capped below its desired width, it grows toward that width.
        /// </summary>
        internal void SetColumnWidthsOnMaxWidthChangeOfColumn(GridViewColumn changedColumn, double oldMaxWidth)
        {
            GridViewLength width = changedColumn.Width;

            var maxWidth = changedColumn.MaxWidth;
            // column is decreased and there are free space
            if (DoubleUtil.LessThan(maxWidth, width.DisplayValue))
            {
                if (this.HasVisibleStarColumns)
                {
                    // add the difference to columns
                    this.SetWidthToColumns(changedColumn, width.DisplayValue - maxWidth);
                }

                changedColumn.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, maxWidth));
            }
            // column is increased
            else if (DoubleUtil.GreaterThan(maxWidth, oldMaxWidth))
            {
                if (width.IsStar)
                {
                    this.RecalculateStarColumnWidths();
                }
                else if (DoubleUtil.LessThan(oldMaxWidth, width.DesiredValue)) // Desired value is out of bounds - DisplayValue was restricted by MaxWidth
                {
                    // Example: desired 400, old max 250, new max 350 needs 100 more. With 30 px of
                    // unused viewport, 70 is sought from star columns, and whatever they cannot
                    // give is subtracted from 350.
                    double newDisplayValue = Math.Min(width.DesiredValue, maxWidth);
                    if (this.HasVisibleStarColumns)
                    {
                        double giveAwayWidth = this.GetWidthFromUnusedSpace(false, newDisplayValue - oldMaxWidth);
                        giveAwayWidth = this.GetWidthFromStarColumns(changedColumn, giveAwayWidth);
                        newDisplayValue -= giveAwayWidth;
                    }
                    changedColumn.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, newDisplayValue));
                }
            }
        }

        /// <summary>
        /// Four cases: star to non-star with no visible stars left grows every column toward its
        /// desired width. Non-star to star recomputes. Star to star redistributes the stars. A
        /// non-star change while stars exist rebalances against the viewport.
        /// </summary>
        internal void SetColumnWidthsOnWidthChangeOfColumn(GridViewColumn changedColumn, GridViewLength oldWidth)
        {
            GridViewLength width = changedColumn.Width;
            bool hasStarColumns = this.HasVisibleStarColumns;

            // No more stars
            if (oldWidth.IsStar
                && !width.IsStar
                && !hasStarColumns)
            {
                this.SetAllColumnWidthsToDesiredValue();
            }
            else if (width.IsStar
                        && !oldWidth.IsStar)
            {
                // If no other visible star column exists, a full pass runs. Otherwise the column
                // starts at MinWidth plus whatever of its old width the non-star columns did not
                // absorb.
                if (!this.HasVisibleStarColumnsPrivate(changedColumn))
                {
                    this.CalculateColumnWidths();
                }
                else
                {
                    // Example: old display 200 and MinWidth 50 offer 150 to lagging non-star
                    // columns. If they take 100, the column starts at 100 before the star
                    // recompute.
                    double minWidth = changedColumn.MinWidth;
                    double startWidth = this.SetWidthToNonStarColumns(null, oldWidth.DisplayValue - minWidth);
                    changedColumn.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, minWidth + startWidth));
                    this.RecalculateStarColumnWidths();
                }
            }
            else if (width.IsStar
                        && oldWidth.IsStar)
            {
                this.RecalculateStarColumnWidths();
            }
            // Not star column => only the viewport width matters
            else if (hasStarColumns)
            {
                this.SetColumnWidthsOnNonStarWidthChange(changedColumn, oldWidth);
            }
        }

        /// <summary>
        /// This method recalculates the widths of the 
        /// star sized columns and the free space 
        /// and adjusts the auto sized columns 
        /// based on the changed value.
        /// </summary>
        /// <param name="availableSpaceChange">The change in available space.</param>
        /// <param name="newTotalAvailableSpace">The new total available space.</param>
        internal void SetColumnWidthsOnAvailableSpaceChange(double availableSpaceChange, double newTotalAvailableSpace)
        {
            // Skipped while a deferred pass is pending, since that pass recomputes everything.
            // Growth is given to columns, and shrinkage is taken from them against the new total.
            if (!this.ColumnWidthsCalculationPending && this.HasVisibleStarColumns)
            {
                if (DoubleUtil.GreaterThan(availableSpaceChange, 0))
                {
                    this.SetWidthToColumns(null, availableSpaceChange);
                }
                else if (DoubleUtil.LessThan(availableSpaceChange, 0))
                {
                    this.GetWidthFromColumns(null, Math.Abs(availableSpaceChange), false, newTotalAvailableSpace);
                }
            }
        }

        /// <summary>
        /// Only grows columns: each visible column below its desired width and not at MaxWidth
        /// becomes min(desired, MaxWidth). Example: desired 300, display 200, max 250 gives 250.
        /// </summary>
        private void SetAllColumnWidthsToDesiredValue()
        {
            foreach (var item in this)
            {
                if (item.IsVisible)
                {
                    var width = item.Width;
                    double maxWidth = item.MaxWidth;

                    if (DoubleUtil.GreaterThan(width.DesiredValue, width.DisplayValue) && !DoubleUtil.AreClose(width.DisplayValue, maxWidth))
                    {
                        item.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, Math.Min(width.DesiredValue, maxWidth)));
                    }
                }
            }
        }

        /// <summary>
        /// On growth, the extra width is sought elsewhere with the viewport overflow counted as
        /// already used. Whatever cannot be found is taken back from the column, but not below
        /// MinWidth. On shrinkage, the freed width, measured against the desired width clamped to
        /// the column's limits, is handed to the other columns.
        /// </summary>
        private void SetColumnWidthsOnNonStarWidthChange(GridViewColumn changedColumn, GridViewLength oldWidth)
        {
            GridViewLength width = changedColumn.Width;

            if (DoubleUtil.GreaterThan(width.DesiredValue, oldWidth.DisplayValue))
            {
                double giveAwayWidth = this.GetWidthFromColumns(changedColumn, width.DesiredValue - oldWidth.DisplayValue, changedColumn != null);
                if (DoubleUtil.GreaterThan(giveAwayWidth, 0))
                {
                    changedColumn.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, Math.Max(width.DisplayValue - giveAwayWidth, changedColumn.MinWidth)));
                }
            }
            else if (DoubleUtil.LessThan(width.DesiredValue, oldWidth.DisplayValue))
            {
                // Restrict giveaway width to preserve the space for the column at MinWidth
                double giveAwayWidth = GridViewPropertyUpdater.CoerceToMinMax(width.DesiredValue, changedColumn.MinWidth, changedColumn.MaxWidth);
                // Example: old display 200 and new desired 120 with MinWidth 150 give away 50, not
                // 80.
                this.SetWidthToColumns(changedColumn, oldWidth.DisplayValue - giveAwayWidth);
            }
        }

        /// <summary>
        /// The first sum covers MinWidth of every visible column, the third only that of visible
        /// star columns, and the second the MaxWidth of every visible column. The total is clamped
        /// between the first two sums.
        /// </summary>
        private void SetSpaceForColumns(double availableSpace)
        {
            double starColumnsMinWidthSum = 0;
            double columnsMaxWidthSum = 0;
            double nonStarColumnsMinWidthSum = 0;

            foreach (var item in this)
            {
                if (item.IsVisible)
                {
                    starColumnsMinWidthSum += item.MinWidth;
                    columnsMaxWidthSum += item.MaxWidth;

                    if (item.Width.IsStar)
                    {
                        nonStarColumnsMinWidthSum += item.MinWidth;
                    }
                }
            }

            if (DoubleUtil.LessThan(availableSpace, starColumnsMinWidthSum))
            {
                availableSpace = starColumnsMinWidthSum;
            }

            if (DoubleUtil.GreaterThan(availableSpace, columnsMaxWidthSum))
            {
                availableSpace = columnsMaxWidthSum;
            }

            // Non-star columns are fitted into the space left after reserving the star columns'
            // minimums, and the stars get those minimums plus the leftover. Example: 600 px, star
            // MinWidth 50, a fixed 200 column gives the stars 50 + 350 = 400.
            double nonStarColumnsWidth = this.SetSpaceForNonStarColumns(availableSpace - nonStarColumnsMinWidthSum);
            this.CalculateStarColumnWidths(nonStarColumnsMinWidthSum + nonStarColumnsWidth);
        }

        /// <summary>
        /// Shrinks non-star columns toward MinWidth when they overflow, and returns the space left
        /// over, never below zero.
        /// </summary>
        private double SetSpaceForNonStarColumns(double availableSpace)
        {
            double nonStarColumnsWidthSum = 0;
            foreach (var item in this)
            {
                var width = item.Width;
                if (item.IsVisible && !width.IsStar)
                {
                    nonStarColumnsWidthSum += width.DisplayValue;
                }
            }

            if (DoubleUtil.LessThan(availableSpace, nonStarColumnsWidthSum))
            {
                double widthToTakeAway = nonStarColumnsWidthSum - availableSpace;
                this.GetWidthFromNonStarColumns(null, widthToTakeAway);
            }

            return Math.Max(availableSpace - nonStarColumnsWidthSum, 0);
        }

        /// <summary>
        /// Captures every column's Width so a cancelled resize can restore it.
        /// </summary>
        internal void OnColumnResizeStarted()
        {
            this.originalWidths = new Dictionary<GridViewColumn, GridViewLength>();
            foreach (var column in this)
            {
                this.originalWidths[column] = column.Width;
            }
        }

        /// <summary>
        /// Restores only columns present in the snapshot, through the public Width property. The
        /// snapshot is dropped either way.
        /// </summary>
        internal void OnColumnResizeCompleted(bool cancel)
        {
            if (cancel && this.originalWidths != null)
            {
                foreach (var column in this)
                {
                    if (this.originalWidths.ContainsKey(column))
                    {
                        column.Width = this.originalWidths[column];
                    }
                }
            }

            this.originalWidths = null;
        }

        /// <summary>
        /// The change is clamped so the column stays within its limits. Example: display 100,
        /// MinWidth 40, a drag of -80 becomes -60. A clamped change of zero does nothing.
        /// Neighbours are found by display position.
        /// </summary>
        internal void RecalculateColumnWidthsOnColumnResize(GridViewColumn resizingColumn, double horizontalChange, bool retainAuto)
        {
            GridViewLength originalWidth = resizingColumn.Width;

            double suggestedWidth = originalWidth.DisplayValue + horizontalChange;
            if (DoubleUtil.LessThan(suggestedWidth, resizingColumn.MinWidth))
            {
                horizontalChange = resizingColumn.MinWidth - originalWidth.DisplayValue;
            }
            else if (DoubleUtil.GreaterThan(suggestedWidth, resizingColumn.MaxWidth))
            {
                horizontalChange = resizingColumn.MaxWidth - originalWidth.DisplayValue;
            }

            int displayIndex = resizingColumn.DisplayIndex;
            if (DoubleUtil.GreaterThan(horizontalChange, 0))
            {
                this.RecalculateColumnWidthsOnColumnPositiveResize(horizontalChange, displayIndex, retainAuto);
            }
            else if (DoubleUtil.LessThan(horizontalChange, 0))
            {
                this.RecalculateColumnWidthsOnNegativeResize(-horizontalChange, displayIndex, retainAuto);
            }
        }

        /// <summary>
        /// With star columns, the resizing column grows first into unused viewport space, then at
        /// the expense of star columns to its right, then non-star columns to its right. Without
        /// stars it simply grows.
        /// </summary>
        private void RecalculateColumnWidthsOnColumnPositiveResize(double horizontalChange, int columnIndex, bool retainAuto)
        {
            double starWidth = 0;
            if (this.HasVisibleStarColumnsPrivate(out starWidth))
            {
                horizontalChange = this.GetUnusedSpaceOnColumnPositiveResize(horizontalChange, columnIndex, retainAuto);
                horizontalChange = this.RecalculateStarColumnWidthsOnColumnPositiveResize(horizontalChange, columnIndex, starWidth, retainAuto);
                horizontalChange = this.RecalculateNonStarColumnWidthsOnPositiveResize(horizontalChange, columnIndex, retainAuto);
            }
            else
            {
                var column = this.ColumnFromDisplayIndex(columnIndex);
                SetColumnWidth(column, horizontalChange, retainAuto);
            }
        }

        /// <summary>
        /// Each pass shrinks the star columns to the right that are still above MinWidth by a
        /// uniform per-star amount. It stops when none have room or the change is used up.
        /// </summary>
        private double RecalculateStarColumnWidthsOnColumnPositiveResize(double horizontalChange, int columnIndex, double perStarWidth, bool retainAuto)
        {
            while (DoubleUtil.GreaterThan(horizontalChange, 0))
            {
                double minStarRatio = double.PositiveInfinity;
                double starFactors = this.GetStarOnPositiveResize(columnIndex + 1, out minStarRatio);

                if (!DoubleUtil.GreaterThan(starFactors, 0))
                {
                    break;
                }
                
                horizontalChange = this.SetStarValuesAfterPositiveResize(columnIndex, horizontalChange, minStarRatio, starFactors, perStarWidth, retainAuto);
                if (DoubleUtil.AreClose(horizontalChange, 0))
                {
                    break;
                }
            }

            return horizontalChange;
        }

        private static bool IsColumnResizable(GridViewColumn column)
        {
            return column.IsVisible && column.IsResizable;
        }

        /// <summary>
        /// Sums the star values of resizable star columns from startIndex on that are above
        /// MinWidth, and reports the smallest room per star.
        /// </summary>
        private double GetStarOnPositiveResize(int startIndex, out double minStarRatio)
        {
            minStarRatio = double.PositiveInfinity;
            double starFactors = 0;

            for (int i = startIndex, count = this.Count; i < count; i++)
            {
                var column = this.ColumnFromDisplayIndex(i);

                if (IsColumnResizable(column))
                {
                    var width = column.Width;

                    if (width.IsStar && !DoubleUtil.AreClose(width.Value, 0))
                    {
                        if (DoubleUtil.GreaterThan(width.DisplayValue, column.MinWidth))
                        {
                            starFactors += width.Value;

                            // Example: 2* at 300 with MinWidth 100 has 100 per star, and 1* at 80
                            // with MinWidth 20 has 60, so the minimum is 60 over 3 stars.
                            double toMaxRatio = (width.DisplayValue - column.MinWidth) / width.Value;
                            if (DoubleUtil.LessThan(toMaxRatio, minStarRatio))
                            {
                                minStarRatio = toMaxRatio;
                            }
                        }
                    }
                }
            }

            return starFactors;
        }

        /// <summary>
        /// Gives the resizing column up to one per-star step and takes that step from each
        /// qualifying star column to its right.
        /// </summary>
        private double SetStarValuesAfterPositiveResize(int index, double horizontalChange, double starRatio, double totalStars, double starWidth, bool retainAuto)
        {
            double perStarWidth = 0;
            double giveAwayWidth = 0;
            // Continuing the example: a change of 90 is below 60 × 3, so each star loses 30 and
            // the 2* column loses 60. A change of 300 takes 180 now and leaves 120 for the next
            // pass, in which the 1* column, now at its minimum, no longer counts.
            if (DoubleUtil.LessThan(horizontalChange, starRatio * totalStars))
            {
                perStarWidth = horizontalChange / totalStars;
                giveAwayWidth = horizontalChange;
                horizontalChange = 0;
            }
            else
            {
                perStarWidth = starRatio;
                giveAwayWidth = perStarWidth * totalStars;
                horizontalChange -= giveAwayWidth;
            }

            for (int i = index, count = this.Count; i < count; i++)
            {
                GridViewColumn column = this.ColumnFromDisplayIndex(i);
                GridViewLength width = column.Width;

                if (i == index)
                {
                    SetColumnWidth(column, giveAwayWidth, retainAuto);
                }
                else
                {
                    if (column.Width.IsStar && IsColumnResizable(column) && DoubleUtil.GreaterThan(width.DisplayValue, column.MinWidth))
                    {
                        double newWidth = width.DisplayValue - width.Value * perStarWidth;
                        // The new star value is the new width divided by the per-star width
                        // measured before the resize. Example: 240 at 150 per star becomes 1.6*.
                        column.UpdateWidthOnStarColumn(Math.Max(newWidth, column.MinWidth), newWidth, newWidth / starWidth);
                    }
                }
            }

            return horizontalChange;
        }

        /// <summary>
        /// Walks from the last display position back to the resizing column's right neighbour,
        /// shrinking non-star columns toward MinWidth until the change is covered. The resizing
        /// column grows by the total taken, and the uncovered rest is returned.
        /// </summary>
        private double RecalculateNonStarColumnWidthsOnPositiveResize(double change, int index, bool retainAuto)
        {
            if (DoubleUtil.GreaterThan(change, 0))
            {
                double surplus = 0;
                bool canceled = true;
                for (int i = this.Count - 1; canceled && i > index; i--)
                {
                    var column = this.ColumnFromDisplayIndex(i);

                    if (IsColumnResizable(column))
                    {
                        var width = column.Width;
                        var minWidth = column.MinWidth;
                        if (!width.IsStar && DoubleUtil.GreaterThan(width.DisplayValue, minWidth))
                        {
                            double additionalWidth = width.DisplayValue - minWidth;
                            if (DoubleUtil.GreaterThanOrClose(surplus + additionalWidth, change))
                            {
                                additionalWidth = change - surplus;
                                canceled = false;
                            }
                            // Shrunk columns are rewritten with a Pixel unit. Example: a change of
                            // 50 with rooms of 30 at the end and 40 before it takes 30 and then
                            // 20.
                            column.SetWidthInternal(new GridViewLength(width.Value, GridViewLengthUnitType.Pixel, width.DesiredValue, width.DisplayValue - additionalWidth));
                            surplus += additionalWidth;
                        }
                    }
                }

                if (DoubleUtil.GreaterThan(surplus, 0))
                {
                    var column = this.ColumnFromDisplayIndex(index);
                    SetColumnWidth(column, surplus, retainAuto);

                    change -= surplus;
                }
            }

            return change;
        }

        /// <summary>
        /// When shrinking, non-star columns to the right first regain width toward their desired
        /// widths, then star columns to the right grow, or to the left if none on the right can
        /// grow.
        /// </summary>
        private void RecalculateColumnWidthsOnNegativeResize(double change, int index, bool retainAuto)
        {
            double starWidth = 0;
            if (this.HasVisibleStarColumnsPrivate(out starWidth))
            {
                change = this.RecalculateNonStarColumnWidthsOnNegativeResize(change, index, retainAuto);
                change = this.RecalculateStarColumnWidthsOnNegativeResize(change, index, starWidth, retainAuto);

                if (DoubleUtil.GreaterThan(change, 0))
                {
                    var resizingCol = this.ColumnFromDisplayIndex(index);
                    if (!resizingCol.Width.IsStar)
                    {
                        // A non-star resizing column shrinks by the remaining amount directly.
                        SetColumnWidth(resizingCol, -change, retainAuto);
                    }
                    else if (index + 1 < this.Count)
                    {
                        // For a star resizing column, the rest goes to the first visible column to
                        // its right, and the star pass is run again starting at the resizing
                        // column's own position.
                        var col = this.TakeFirstVisibleColumn(index + 1);
                        if (col != null)
                        {
                            SetColumnWidth(col, change, retainAuto);

                            change = this.RecalculateStarColumnWidthsOnLateNegativeResize(change, index, starWidth, retainAuto);
                        }
                    }
                }
            }
            else
            {
                var column = this.ColumnFromDisplayIndex(index);
                SetColumnWidth(column, -change, retainAuto);
            }
        }

        /// <summary>
        /// Returns the first visible column at or after a display position, or null when none
        /// exists.
        /// </summary>
        private GridViewColumn TakeFirstVisibleColumn(int displayIndex)
        {
            var column = this.ColumnFromDisplayIndex(displayIndex);
            int curIdx = displayIndex;
            while (column != null && !column.IsVisible)
            {
                if ((curIdx + 1) >= this.Count)
                {
                    return null;
                }

                curIdx++;
                column = this.ColumnFromDisplayIndex(curIdx);
            }

            return column;
        }

        /// <summary>
        /// Non-star columns to the right that are below their desired width and not at MaxWidth
        /// grow back toward that width, left to right, until the change is absorbed. The resizing
        /// column shrinks by the total they took.
        /// </summary>
        private double RecalculateNonStarColumnWidthsOnNegativeResize(double change, int index, bool retainAuto)
        {
            if (DoubleUtil.GreaterThan(change, 0))
            {
                double surplus = 0;
                bool canceled = true;
                for (int i = index + 1, count = this.Count; canceled && i < count; i++)
                {
                    var column = this.ColumnFromDisplayIndex(i);

                    if (IsColumnResizable(column))
                    {
                        var width = column.Width;
                        if (!width.IsStar && DoubleUtil.LessThan(width.DisplayValue, width.DesiredValue)
                            && !DoubleUtil.AreClose(width.DisplayValue, column.MaxWidth))
                        {
                            double additionalWidth = width.DesiredValue - width.DisplayValue;
                            if (DoubleUtil.GreaterThanOrClose(surplus + additionalWidth, change))
                            {
                                additionalWidth = change - surplus;
                                canceled = false;
                            }
                            column.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, width.DisplayValue + additionalWidth));
                            surplus += additionalWidth;
                        }
                    }
                }

                if (DoubleUtil.GreaterThan(surplus, 0))
                {
                    var column = this.ColumnFromDisplayIndex(index);
                    SetColumnWidth(column, -surplus, retainAuto);

                    change -= surplus;
                }
            }

            return change;
        }

        /// <summary>
        /// Same loop as the right-side pass, but counting from the resizing column's own position
        /// and always stepping right.
        /// </summary>
        private double RecalculateStarColumnWidthsOnLateNegativeResize(double change, int index, double starWidth, bool retainAuto)
        {
            while (DoubleUtil.GreaterThan(change, 0))
            {
                double minStarDifference = double.PositiveInfinity;
                double totalStarFactors = this.GetFactorsForStarAfterNegativeResize(index, out minStarDifference);

                if (!DoubleUtil.GreaterThan(totalStarFactors, 0))
                {
                    break;
                }

                change = this.SetStarValuesForNegativeResize(index, change, minStarDifference, totalStarFactors, starWidth, 1, retainAuto);
                if (DoubleUtil.AreClose(change, 0))
                {
                    break;
                }
            }
            return change;
        }

        /// <summary>
        /// Star columns to the right are tried first. Only when none of them can grow does the pass
        /// switch to the left side with step -1.
        /// </summary>
        private double RecalculateStarColumnWidthsOnNegativeResize(double change, int index, double starWidth, bool retainAuto)
        {
            while (DoubleUtil.GreaterThan(change, 0))
            {
                double minStarDifference = double.PositiveInfinity;
                double totalStarFactors = this.GetFactorsForStarAfterNegativeResize(index + 1, out minStarDifference);

                int step = 1;
                if (DoubleUtil.AreClose(totalStarFactors, 0))
                {
                    totalStarFactors = this.GetFactorsForStarBeforeNegativeResize(index - 1, out minStarDifference);
                    step = -1;
                }

                if (!DoubleUtil.GreaterThan(totalStarFactors, 0))
                {
                    break;
                }

                change = this.SetStarValuesForNegativeResize(index, change, minStarDifference, totalStarFactors, starWidth, step, retainAuto);
                if (DoubleUtil.AreClose(change, 0))
                {
                    break;
                }
            }
            return change;
        }

        /// <summary>
        /// Room is measured up to MaxWidth as (MaxWidth − DisplayValue) / stars. Example: 2* at 100
        /// with MaxWidth 300 has 100 per star.
        /// </summary>
        private double GetFactorsForStarAfterNegativeResize(int startIndex, out double minStarRatio)
        {
            minStarRatio = double.PositiveInfinity;
            double starFactors = 0;

            for (int i = startIndex, count = this.Count; i < count; i++)
            {
                var column = this.ColumnFromDisplayIndex(i);

                if (IsColumnResizable(column))
                {
                    var width = column.Width;

                    if (width.IsStar && !DoubleUtil.AreClose(width.Value, 0))
                    {
                        if (DoubleUtil.LessThan(width.DisplayValue, column.MaxWidth))
                        {
                            starFactors += width.Value;

                            double toMaxRatio = (column.MaxWidth - width.DisplayValue) / width.Value;
                            if (DoubleUtil.LessThan(toMaxRatio, minStarRatio))
                            {
                                minStarRatio = toMaxRatio;
                            }
                        }
                    }
                }
            }

            return starFactors;
        }

        /// <summary>
        /// Mirror of the right-side scan, walking from startIndex down to 0.
        /// </summary>
        private double GetFactorsForStarBeforeNegativeResize(int startIndex, out double minStarRatio)
        {
            minStarRatio = double.PositiveInfinity;
            double starFactors = 0;

            for (int i = startIndex; i >= 0; i--)
            {
                var column = this.ColumnFromDisplayIndex(i);

                if (IsColumnResizable(column))
                {
                    var width = column.Width;
                    if (width.IsStar && !DoubleUtil.AreClose(width.Value, 0))
                    {
                        if (DoubleUtil.LessThan(width.DisplayValue, column.MaxWidth))
                        {
                            starFactors += width.Value;

                            double toMaxRatio = (column.MaxWidth - width.DisplayValue) / width.Value;
                            if (DoubleUtil.LessThan(toMaxRatio, minStarRatio))
                            {
                                minStarRatio = toMaxRatio;
                            }
                        }
                    }
                }
            }

            return starFactors;
        }

        /// <summary>
        /// The resizing column shrinks by up to one per-star step, and that amount spreads over
        /// qualifying star columns in the step direction. Example: a change of 50 with room 100
        /// over 2 stars gives 25 per star, so the column shrinks by 50 and the 2* column grows by
        /// 50.
        /// </summary>
        private double SetStarValuesForNegativeResize(int index, double change, double perStarLagRatio, double totalStarFactors, double perStarWidth, int step, bool retainAuto)
        {
            double appliedStarDifference = 0;
            double giveAwayWidth = 0;
            if (DoubleUtil.LessThan(change, perStarLagRatio * totalStarFactors))
            {
                appliedStarDifference = change / totalStarFactors;
                giveAwayWidth = change;
                change = 0;
            }
            else
            {
                appliedStarDifference = perStarLagRatio;
                giveAwayWidth = appliedStarDifference * totalStarFactors;
                change -= giveAwayWidth;
            }

            // The loop runs in the step's direction from the resizing column's position, and skips
            // negative positions.
            for (int i = index; step > 0 ? i < this.Count : i >= 0; i += step)
            {
                if (i >= 0)
                {
                    GridViewColumn column = this.ColumnFromDisplayIndex(i);
                    GridViewLength width = column.Width;

                    if (i == index)
                    {
                        SetColumnWidth(column, -giveAwayWidth, retainAuto);
                    }
                    else
                    {
                        if (column.Width.IsStar && IsColumnResizable(column) && DoubleUtil.LessThan(width.DisplayValue, column.MaxWidth))
                        {
                            double newWidth = width.DisplayValue + width.Value * appliedStarDifference;
                            column.UpdateWidthOnStarColumn(Math.Min(newWidth, column.MaxWidth), newWidth, newWidth / perStarWidth);
                        }
                    }
                }
            }

            return change;
        }

        /// <summary>
        /// Clamps the new display width to the column's limits, then writes it according to the
        /// unit: star columns get a recomputed star value, auto columns with retainAuto keep their
        /// unit, and everything else becomes absolute pixels.
        /// </summary>
        private static void SetColumnWidth(GridViewColumn column, double widthDelta, bool retainAuto)
        {
            var width = column.Width;
            double value = GridViewPropertyUpdater.CoerceToMinMax(width.DisplayValue + widthDelta, column.MinWidth, column.MaxWidth);

            if (width.IsStar)
            {
                // Per-star pixels derived from DesiredValue / Value. Example: 2* with desired 300
                // gives 150, so a new width of 450 becomes 3*.
                var actualWidth = width.DesiredValue / width.Value;
                column.UpdateWidthOnStarColumn(value, value, value / actualWidth);
                return;
            }
            
            // Example: an auto column at 120 grown by 30 stays auto at a display of 150 when
            // retainAuto is set. Otherwise it becomes a fixed 150 px.
            if (!width.IsAbsolute && retainAuto)
            {
                column.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, value));
                return;
            }
            
            column.SetWidthInternal(new GridViewLength(value, GridViewLengthUnitType.Pixel, value, value));
        }

        private double SetWidthToColumns(GridViewColumn columnToSkip, double giveAwayWidth)
        {
            return this.SetWidthToColumns(columnToSkip, giveAwayWidth, false);
        }

        /// <summary>
        /// Offered width is first limited by the viewport, then given to non-star columns below
        /// their desired widths, and then to star columns when some remains or a recompute is
        /// forced.
        /// </summary>
        private double SetWidthToColumns(GridViewColumn columnToSkip, double giveAwayWidth, bool recomputeStars)
        {
            double originalGiveAwayWidth = giveAwayWidth;
            // Passing whether a column is skipped selects the mode: a skipped column is treated as
            // already counted in the column total.
            giveAwayWidth = this.SetWidthToScrollViewerExcess(giveAwayWidth, columnToSkip != null);
            giveAwayWidth = this.SetWidthToNonStarColumns(columnToSkip, giveAwayWidth);

            if (DoubleUtil.GreaterThan(giveAwayWidth, 0) || recomputeStars)
            {
                double initialStarColumnsWidth = 0;
                double allStarMaxWidth = 0;

                bool starColumn = false;
                foreach (var item in this)
                {
                    var width = item.Width;
                    if (width.IsStar && item.IsVisible)
                    {
                        if (item == columnToSkip)
                        {
                            starColumn = true;
                        }

                        initialStarColumnsWidth += width.DisplayValue;
                        allStarMaxWidth += item.MaxWidth;
                    }
                }

                // When the skipped column is itself a star column, its width is already in the
                // star total, so only what earlier steps consumed is subtracted. Otherwise the
                // leftover is added to the star total.
                double totalStarColumnSpace = initialStarColumnsWidth;
                if (!starColumn)
                {
                    totalStarColumnSpace += giveAwayWidth;
                }
                else if (!DoubleUtil.AreClose(originalGiveAwayWidth, giveAwayWidth))
                {
                    totalStarColumnSpace -= (originalGiveAwayWidth - giveAwayWidth);
                }

                double actualStarColumnsWidth = Math.Min(totalStarColumnSpace, allStarMaxWidth);
                actualStarColumnsWidth = this.CalculateStarColumnWidths(actualStarColumnsWidth);
                // Returns how far the assigned star total exceeds the space given to it, or 0 when
                // it does not.
                giveAwayWidth = Math.Max(actualStarColumnsWidth - totalStarColumnSpace, 0);
            }

            return giveAwayWidth;
        }

        /// <summary>
        /// Works in rounds. If the lagging columns' combined lag covers what remains, it is split
        /// equally among them. Otherwise each gets the average lag. Example: 60 to give with lags
        /// of 40 and 60 gives each 30. The loop stops when nothing lags.
        /// </summary>
        private double SetWidthToNonStarColumns(GridViewColumn columnToSkip, double giveAwayWidth)
        {
            while (DoubleUtil.GreaterThan(giveAwayWidth, 0))
            {
                int columnsToGiveAwayTo = 0;
                double widthToGiveAwayPerColumn = this.FindAverageLaggingWidthOfNonStarColumns(columnToSkip, out columnsToGiveAwayTo);

                if (columnsToGiveAwayTo == 0)
                {
                    break;
                }

                double widthToGiveAway = widthToGiveAwayPerColumn * columnsToGiveAwayTo;
                if (DoubleUtil.GreaterThanOrClose(widthToGiveAway, giveAwayWidth))
                {
                    widthToGiveAwayPerColumn = giveAwayWidth / columnsToGiveAwayTo;
                    giveAwayWidth = 0;
                }
                else
                {
                    giveAwayWidth -= widthToGiveAway;
                }

                this.SetWidthToEveryNonStarColumn(columnToSkip, widthToGiveAwayPerColumn);
            }

            return giveAwayWidth;
        }

        /// <summary>
        /// Counts visible non-star columns, other than the ignored one, that are below their
        /// desired width and not at MaxWidth. Returns the mean of min(desired, MaxWidth) −
        /// DisplayValue over them.
        /// </summary>
        private double FindAverageLaggingWidthOfNonStarColumns(GridViewColumn ignoredColumn, out int countOfParticipatingColumns)
        {
            int maxPotentialReceivingColumns = 0;
            double totalSpaceForVisibleColumns = 0.0;
            double allSpaceAvailableForVisibleColumns = double.PositiveInfinity;
            countOfParticipatingColumns = 0;

            foreach (var item in this)
            {
                if (ignoredColumn != item && item.IsVisible)
                {
                    var width = item.Width;
                    if (!width.IsStar)
                    {
                        var maxWidth = item.MaxWidth;
                        if (DoubleUtil.LessThan(width.DisplayValue, width.DesiredValue) && !DoubleUtil.AreClose(width.DisplayValue, maxWidth))
                        {
                            countOfParticipatingColumns++;
                            double spaceAvailableForItem = 0;
                            spaceAvailableForItem = Math.Min(width.DesiredValue, maxWidth) - width.DisplayValue;
                            
                            maxPotentialReceivingColumns++;
                            totalSpaceForVisibleColumns += spaceAvailableForItem;
                        }
                    }
                }
            }

            allSpaceAvailableForVisibleColumns = totalSpaceForVisibleColumns / maxPotentialReceivingColumns;
            return allSpaceAvailableForVisibleColumns;
        }

        /// <summary>
        /// Adds the same amount to every lagging visible non-star column other than the ignored
        /// one.
        /// </summary>
        private void SetWidthToEveryNonStarColumn(GridViewColumn ignoredColumn, double perColumnGiveAwayWidth)
        {
            foreach (var item in this)
            {
                if (ignoredColumn != item && item.IsVisible)
                {
                    var width = item.Width;
                    if (!width.IsStar && DoubleUtil.LessThan(width.DisplayValue, Math.Min(width.DesiredValue, item.MaxWidth)))
                    {
                        item.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, width.DisplayValue + perColumnGiveAwayWidth));
                    }
                }
            }
        }

        /// <summary>
        /// Example with the column included: columns 900 in an 800 viewport with 150 offered leaves
        /// 50. With it not included: columns 700 in an 800 viewport limits 150 to 100.
        /// </summary>
        private double SetWidthToScrollViewerExcess(double giveAwayWidth, bool includedInColumnsWidth)
        {
            double viewportWidth = GridViewDataControl.GetViewportWidthForColumns();
            double columnsWidthSum = 0;
            foreach (var item in this)
            {
                if (item.IsVisible)
                {
                    columnsWidthSum += item.Width.DisplayValue;
                }
            }

            if (includedInColumnsWidth)
            {
                if (DoubleUtil.GreaterThan(columnsWidthSum, viewportWidth))
                {
                    double columnsExcess = columnsWidthSum - viewportWidth;
                    giveAwayWidth -= Math.Min(columnsExcess, giveAwayWidth);
                }
            }
            else
            {
                giveAwayWidth = Math.Min(giveAwayWidth, Math.Max(0, viewportWidth - columnsWidthSum));
            }

            return giveAwayWidth;
        }

        /// <summary>
        /// The resizing column grows by whatever free viewport space covers, and the still-needed
        /// rest is returned. Example: a change of 80 with 50 free grows the column by 50 and
        /// returns 30.
        /// </summary>
        private double GetUnusedSpaceOnColumnPositiveResize(double horizontalChange, int resizingColumnIndex, bool retainAuto)
        {
            double takeAwayWidth = this.GetWidthFromUnusedSpace(false, horizontalChange);
            if (DoubleUtil.LessThan(takeAwayWidth, horizontalChange))
            {
                var resizingColumn = this.ColumnFromDisplayIndex(resizingColumnIndex);
                SetColumnWidth(resizingColumn, horizontalChange - takeAwayWidth, retainAuto);
            }

            return takeAwayWidth;
        }

        /// <summary>
        /// Take away pixel width from unused GridView - viewport space.
        /// </summary>
        private double GetWidthFromUnusedSpace(bool spaceAlreadyUtilized, double takeAwayWidth, double totalAvailableWidth)
        {
            double totalColumnsWidth = 0;
            foreach (var item in this)
            {
                if (item.IsVisible)
                {
                    totalColumnsWidth += item.Width.DisplayValue;
                }
            }

            // In the already-used mode, the result is how far the columns overflow the viewport,
            // capped at the request, and 0 when they fit. Otherwise free viewport space is
            // subtracted from the request, never below 0.
            if (spaceAlreadyUtilized)
            {
                if (DoubleUtil.GreaterThanOrClose(totalAvailableWidth, totalColumnsWidth))
                {
                    return 0;
                }

                return Math.Min(totalColumnsWidth - totalAvailableWidth, takeAwayWidth);
            }
            else
            {
                double unusedSpace = totalAvailableWidth - totalColumnsWidth;
                if (DoubleUtil.GreaterThan(unusedSpace, 0))
                {
                    takeAwayWidth = Math.Max(0, takeAwayWidth - unusedSpace);
                }

                return takeAwayWidth;
            }
        }

        /// <summary>
        /// A viewport of 0 or less returns the request unchanged, so no unused space is counted.
        /// </summary>
        private double GetWidthFromUnusedSpace(bool spaceAlreadyUtilized, double takeAwayWidth)
        {
            double totalAvailableWidth = GridViewDataControl.GetViewportWidthForColumns();

            if (DoubleUtil.GreaterThan(totalAvailableWidth, 0))
            {
                return this.GetWidthFromUnusedSpace(spaceAlreadyUtilized, takeAwayWidth, totalAvailableWidth);
            }

            return takeAwayWidth;
        }

        private double GetWidthFromColumns(GridViewColumn ignoredColumn, double takeAwayWidth, bool widthAlreadyUtilized)
        {
            double totalAvailableWidth = GridViewDataControl.GetViewportWidthForColumns();
            return this.GetWidthFromColumns(ignoredColumn, takeAwayWidth, widthAlreadyUtilized, totalAvailableWidth);
        }

        /// <summary>
        /// Takes width from unused space, then star columns, then non-star columns, and returns
        /// what none of them could supply.
        /// </summary>
        private double GetWidthFromColumns(GridViewColumn ignoredColumn, double takeAwayWidth, bool widthAlreadyUtilized, double totalAvailableWidth)
        {
            takeAwayWidth = this.GetWidthFromUnusedSpace(widthAlreadyUtilized, takeAwayWidth, totalAvailableWidth);
            takeAwayWidth = this.GetWidthFromStarColumns(ignoredColumn, takeAwayWidth);
            takeAwayWidth = this.GetWidthFromNonStarColumns(ignoredColumn, takeAwayWidth);
            return takeAwayWidth;
        }

        /// <summary>
        /// Star columns are shrunk to their total minus the request, but not below their summed
        /// MinWidth. Example: stars at 300 with minimums of 250 asked for 80 are laid out at 250,
        /// and 30 is returned as not taken.
        /// </summary>
        private double GetWidthFromStarColumns(GridViewColumn ignoredColumn, double takeAwayWidth)
        {
            if (DoubleUtil.GreaterThan(takeAwayWidth, 0))
            {
                double initialStarColumnsWidth = 0;
                double allStarMinWidth = 0;

                foreach (var item in this)
                {
                    var width = item.Width;
                    if (width.IsStar && item.IsVisible)
                    {
                        // If the ignored column is a star column, the request is added to the
                        // total as well, so the stars are redistributed over their current total.
                        if (item == ignoredColumn)
                        {
                            initialStarColumnsWidth += takeAwayWidth;
                        }

                        initialStarColumnsWidth += width.DisplayValue;
                        allStarMinWidth += item.MinWidth;
                    }
                }

                if (!double.IsNaN(initialStarColumnsWidth))
                {
                    double totalStarColumnSpace = initialStarColumnsWidth - takeAwayWidth;
                    double actualStarColumnsWidth = this.CalculateStarColumnWidths(Math.Max(totalStarColumnSpace, allStarMinWidth));
                    takeAwayWidth = Math.Max(actualStarColumnsWidth - totalStarColumnSpace, 0);
                }
            }

            return takeAwayWidth;
        }

        /// <summary>
        /// In rounds, takes from every column with room the smallest room any of them has, so none
        /// drops below MinWidth. Example: 50 wanted with rooms of 10 and 40 takes 10 from each,
        /// then 30 from the second.
        /// </summary>
        private double GetWidthFromNonStarColumns(GridViewColumn ignoredColumn, double takeAwayWidth)
        {
            while (DoubleUtil.GreaterThan(takeAwayWidth, 0))
            {
                int columnsToTakeFrom = 0;
                double widthToTakeAwayPerColumn = this.GetMinimumWidthOfNonStarColumns(ignoredColumn, out columnsToTakeFrom);

                if (columnsToTakeFrom == 0)
                {
                    break;
                }

                double widthToTakeAway = widthToTakeAwayPerColumn * columnsToTakeFrom;
                if (DoubleUtil.GreaterThanOrClose(widthToTakeAway, takeAwayWidth))
                {
                    widthToTakeAwayPerColumn = takeAwayWidth / columnsToTakeFrom;
                    takeAwayWidth = 0;
                }
                else
                {
                    takeAwayWidth -= widthToTakeAway;
                }

                this.GetWidthFromEveryNonStarColumn(ignoredColumn, widthToTakeAwayPerColumn);
            }

            return takeAwayWidth;
        }

        /// <summary>
        /// The count reports how many columns have room. The result stays positive infinity when
        /// none do.
        /// </summary>
        private double GetMinimumWidthOfNonStarColumns(GridViewColumn ignoredColumn, out int countOfParticipatingColumns)
        {
            double allSpaceAvailableForVisibleColumns = double.PositiveInfinity;
            countOfParticipatingColumns = 0;

            foreach (var item in this)
            {
                if (ignoredColumn != item && item.IsVisible)
                {
                    var width = item.Width;
                    if (!width.IsStar)
                    {
                        var minWidth = item.MinWidth;
                        if (DoubleUtil.GreaterThan(width.DisplayValue, minWidth))
                        {
                            countOfParticipatingColumns++;
                            double availableSpaceForItem = width.DisplayValue - minWidth;
                            if (DoubleUtil.LessThan(availableSpaceForItem, allSpaceAvailableForVisibleColumns))
                            {
                                allSpaceAvailableForVisibleColumns = availableSpaceForItem;
                            }
                        }
                    }
                }
            }

            return allSpaceAvailableForVisibleColumns;
        }

        /// <summary>
        /// Subtracts the same amount from every visible non-star column above MinWidth, other than
        /// the ignored one.
        /// </summary>
        private void GetWidthFromEveryNonStarColumn(GridViewColumn ignoredColumn, double perColumnTakeAwayWidth)
        {
            foreach (var item in this)
            {
                if (ignoredColumn != item && item.IsVisible)
                {
                    var width = item.Width;
                    if (!width.IsStar && DoubleUtil.GreaterThan(width.DisplayValue, item.MinWidth))
                    {
                        item.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, width.DesiredValue, width.DisplayValue - perColumnTakeAwayWidth));
                    }
                }
            }
        }

        #endregion

        #region Columns dictionaries

        /// <summary>
        /// Raised by InvalidateColumn and by the constructor; nothing in this class lowers it.
        /// </summary>
        internal bool RecreateColumnsBlockListForNonVirtualizedRows { get; set; }

        /// <summary>
        /// Setting the list notifies the cell and header presenters under the name
        /// RealizedColumnsBlockListForNonVirtualizedRows.
        /// </summary>
        internal List<RealizedColumnsBlock> CreatedColumnsBlockListForNonVirtualizedRows
        {
            get
            {
                return this.createdColumnsBlockListForNonVirtualizedRows;
            }
            set
            {
                this.createdColumnsBlockListForNonVirtualizedRows = value;

                GridViewDataControl dataControl = this.GridViewDataControl;
                if (dataControl != null)
                {
                    dataControl.NotifyPropertyChanged(dataControl, "RealizedColumnsBlockListForNonVirtualizedRows", new DependencyPropertyChangedEventArgs(), UpdateTarget.CellsPresenter | UpdateTarget.ColumnHeadersPresenter);
                }
            }
        }

        internal List<RealizedColumnsBlock> CreatedColumnsDisplayIndexBlockListForNonVirtualizedRows { get; set; }

        internal bool RecreateColumnsBlockListForVirtualizedRows { get; set; }

        internal List<RealizedColumnsBlock> CreatedColumnsBlockListForVirtualizedRows
        {
            get
            {
                return this.createdColumnsBlockListForVirtualizedRows;
            }
            set
            {
                this.createdColumnsBlockListForVirtualizedRows = value;

                GridViewDataControl dataControl = this.GridViewDataControl;
                if (dataControl != null)
                {
                    dataControl.NotifyPropertyChanged(dataControl, "RealizedColumnsBlockListForVirtualizedRows", new DependencyPropertyChangedEventArgs(), UpdateTarget.CellsPresenter | UpdateTarget.ColumnHeadersPresenter);
                }
            }
        }

        internal List<RealizedColumnsBlock> CreatedColumnsDisplayIndexBlockListForVirtualizedRows { get; set; }

        /// <summary>
        /// Always marks the virtualized-row list stale. The non-virtualized list is marked only
        /// when asked, as for DisplayIndex, visibility or virtualization changes, and not for width
        /// or scroll changes.
        /// </summary>
        internal void InvalidateColumn(bool invalidateForNonVirtualizedRows)
        {
            this.RecreateColumnsBlockListForVirtualizedRows = true;

            if (invalidateForNonVirtualizedRows)
            {
                this.RecreateColumnsBlockListForNonVirtualizedRows = true;
            }
        }

        /// <summary>
        /// Scans in display order, not collection order, and returns -1 when no column is visible.
        /// </summary>
        internal int FirstVisibleDisplayIndex
        {
            get
            {
                for (int i = 0, count = this.Count; i < count; i++)
                {
                    GridViewColumn column = this.ColumnFromDisplayIndex(i);
                    if (column.IsVisible)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        internal int LastVisibleDisplayIndex
        {
            get
            {
                for (int i = this.Count - 1; i >= 0; i--)
                {
                    GridViewColumn column = this.ColumnFromDisplayIndex(i);
                    if (column.IsVisible)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        #endregion

        #region Efficient Column Rendering

        /// <summary>
        /// Created on first access, including after a Reset has discarded the previous store.
        /// </summary>
        internal IRenderInfo IndexStorage
        {
            get
            {
                if (this.indexStorage == null)
                {
                    this.indexStorage = new IndexStorage(0, 0);                    
                }
                return this.indexStorage;
            }
        }

        #endregion

        #region Columns Properties

        /// <summary>
        /// Set by InitializeDisplayIndexes and cleared only by ClearDisplayIndexMap. A Reset
        /// empties the map but leaves this true.
        /// </summary>
        internal bool DisplayIndexesCreated { get; private set; }
        /// <summary>
        /// Owning control, set once in the constructor.
        /// </summary>
        private GridViewDataControl GridViewDataControl { get; set; }

        #endregion
    }
}
