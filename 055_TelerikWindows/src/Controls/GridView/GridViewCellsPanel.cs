/*
 * Measures and arranges the cells of one grid row side by side, placing each cell from the column
 * offset storage of the owning grid view control and the current horizontal scroll position.
 * MeasureOverride computes which display indices fall in the viewport (MeasureDataIndices),
 * updates the cells, processes the recycle queue and saves the indices, and ArrangeOverride then
 * positions cells from those saved indices. In virtualizing mode only frozen columns and columns
 * near the viewport get cells: cells leaving the range are marked into a recycle queue and then
 * either removed from Children or collapsed and kept as spares for reuse. In non-virtualizing mode
 * EnsureCells keeps one cell per visible column. Frozen cells are shifted by the scroll offset,
 * and the first non-frozen column is clipped where it passes under the frozen area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Windows.Media;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a <see cref="T:System.Windows.Controls.Panel"/> that can arrange/measure a collection grid cells.
    /// </summary>
    public class GridViewCellsPanel : Panel
    {
        /// <summary>
        /// Spare-cell limit: collapsed spares are dropped once Children exceeds the realized cell
        /// count by more than this fraction (see RecycleCells).
        /// </summary>
        private const double MaxCellsInqueueRatio = 0.2;
        /// <summary>
        /// Minimum number of collapsed spare cells kept before RecycleCells starts removing
        /// recycled cells from Children.
        /// </summary>
        private const double MinCellAllowedInqueue = 2;
        private GridViewDataControl parentDataGrid;
        private ItemsControl parentPresenter;
        private IScrollInfo scrollInfo;
        private GridViewRowItem radRowItem;
        private object item;
        /// <summary>
        /// Realized cells keyed by their column; this is the lookup every index-based cell query
        /// goes through, and MarkCellForRecycle removes entries from it.
        /// </summary>
        private Dictionary<GridViewColumn, GridViewCellBase> cellsInViewPort;
        /// <summary>
        /// Cells marked for recycling but not yet processed; they are still children of the panel,
        /// so GetVirtualizedCell can reuse them before RecycleCells detaches them.
        /// </summary>
        private Queue<GridViewCellBase> recycledCells;
        /// <summary>
        /// Collapsed cells kept in Children for reuse; GetVirtualizedCell takes from here only
        /// after RecycledCells is empty and makes the cell visible again.
        /// </summary>
        private Queue<GridViewCellBase> fullyRecycledCells;
        /// <summary>
        /// Local tab navigation makes Tab follow TabIndex within this panel, and PrepareCell sets
        /// each cell's TabIndex to its column's display index, so Tab moves through cells in
        /// display order.
        /// </summary>
        static GridViewCellsPanel()
        {
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(GridViewCellsPanel), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        /// <summary>
        /// Fixed height for data rows taken from the grid; header, footer and group footer rows (or
        /// a panel with no grid yet) report PositiveInfinity, which MeasureOverride turns into 0 so
        /// their height comes from the cells alone.
        /// </summary>
        internal double RowHeight
        {
            get
            {
                if (this.RadRowItem is GridViewHeaderRow || this.RadRowItem is GridViewFooterRow || this.RadRowItem is GridViewGroupFooterRow || this.ParentDataGrid == null)
                {
                    return Double.PositiveInfinity;
                }

                return this.ParentDataGrid.RowHeight;
            }
        }

        /// <summary>
        /// The column whose cell set the row's minimum height, with that height; UpdateMinRowHeight
        /// maintains it and MeasureOverride uses its height as a lower bound for the desired
        /// height.
        /// </summary>
        internal Pair<GridViewColumn, double> MinRowHeight { get; set; }

        /// <summary>
        /// Gets the <see cref="RadGridView"/> associated with this panel.
        /// </summary>
        protected GridViewDataControl ParentDataGrid
        {
            get
            {
                // Resolved lazily from the presenter's row and then cached, so it stays null until
                // the panel sits in a DataCellsPresenter whose row is already set.
                if (this.parentDataGrid == null)
                {
                    DataCellsPresenter presenter = this.ParentPresenter as DataCellsPresenter;
                    if (presenter != null)
                    {
                        GridViewRowItem row = presenter.RadRowItem;
                        if (row != null)
                        {
                            this.parentDataGrid = row.GridViewDataControl;
                        }
                    }
                }

                return this.parentDataGrid;
            }
        }

        /// <summary>
        /// The current cell kept alive while its column is outside the realized range, so focus and
        /// editing state survive horizontal scrolling; MarkCellsForRecycle sets it and
        /// UpdateVirtualizedCells releases it.
        /// </summary>
        private GridViewCell NonRecycledCurrentCell { get; set; }

        internal ItemsControl ParentPresenter
        {
            get
            {
                this.InitializeParentPresenter();
                return this.parentPresenter;
            }
        }

        private void InitializeParentPresenter()
        {
            if (this.parentPresenter == null)
            {
                // The owner is resolved once and cached; OverrideChildrenCollectionAccess relies
                // on this cache because it turns IsItemsHost off, after which
                // ItemsControl.GetItemsOwner would no longer find the owner.
                this.parentPresenter = ItemsControl.GetItemsOwner(this);
            }
        }

        internal DataCellsPresenter DataCellsParentPresenter
        {
            get
            {
                return this.ParentPresenter as DataCellsPresenter;
            }
        }

        /// <summary>
        /// Null when there is no grid or its items host is not a GridViewVirtualizingPanel;
        /// BringIndexIntoView then may have no scrolling container to use.
        /// </summary>
        private GridViewVirtualizingPanel ParentRowsPresenter
        {
            get
            {
                GridViewDataControl dataGrid = this.ParentDataGrid;
                if (dataGrid == null)
                {
                    return null;
                }

                return dataGrid.ItemsHost as GridViewVirtualizingPanel;
            }
        }

        /// <summary>
        /// Caches the scroll info of the grid's items scroll viewer on first availability; until
        /// then the viewport properties below fall back to defaults.
        /// </summary>
        private void InitializeScrollInfo()
        {
            if (this.scrollInfo == null && this.ParentDataGrid != null && this.ParentDataGrid.ItemsScrollViewer != null)
            {
                this.scrollInfo = this.ParentDataGrid.ItemsScrollViewer.Info;
            }
        }

        internal double AbsoluteLeftViewPortPosition
        {
            get
            {
                this.InitializeScrollInfo();

                if (this.scrollInfo != null)
                {
                    return this.scrollInfo.HorizontalOffset;
                }

                //not initialized yet or item not shown
                return 0;
            }
        }

        /// <summary>
        /// Right viewport edge in column offset space: viewport width plus horizontal offset.
        /// Before a viewport width exists, the grid's initial viewport width is used so the first
        /// measure still realizes a sensible set of columns, and 0 without a grid.
        /// </summary>
        internal double AbsoluteRightViewPortPosition
        {
            get
            {
                this.InitializeScrollInfo();

                if (this.scrollInfo != null && this.scrollInfo.ViewportWidth > 0)
                {
                    return this.scrollInfo.ViewportWidth + this.scrollInfo.HorizontalOffset;
                }

                if (this.ParentDataGrid != null)
                {
                    return this.ParentDataGrid.InitialViewportWidth;
                }

                return 0;
            }
        }

        internal GridViewRowItem RadRowItem
        {
            get
            {
                // Getter with a side effect: when the presenter now holds a different row, the
                // cells prepared for the previous row are recycled before the new row is adopted.
                // A presenter that is not a DataCellsPresenter makes the cast throw.
                GridViewRowItem row = ((DataCellsPresenter)this.ParentPresenter).RadRowItem;
                if (row != this.radRowItem)
                {
                    if (this.radRowItem != null)
                    {
                        this.Recycle();
                    }

                    this.radRowItem = row;
                }

                return this.radRowItem;
            }
        }

        internal object Item
        {
            get
            {
                // Read from the presenter only while no item is set; once cached it changes only
                // through the setter.
                if (this.item == null)
                {
                    this.item = ((DataCellsPresenter)this.ParentPresenter).Item;
                }

                return this.item;
            }
            set
            {
                // Setting the item recycles cells and triggers a new layout pass through
                // OnItemChanged.
                this.item = value;
                this.OnItemChanged(this.item);
            }
        }

        internal double DesiredHeight { get; private set; }

        /// <summary>
        /// When true, GetVirtualizedCell re-prepares cells it already holds; Recycle and the
        /// release of the kept current cell set it, and UpdateVirtualizedCells clears it at the end
        /// of each virtualized measure.
        /// </summary>
        internal bool ShouldUpdateCellsContent { get; private set; }

        internal bool IsVirtualizing { get; set; }

        /// <summary>
        /// Indices computed during the current measure; replaced by a fresh instance on each
        /// InitializeMeasureData call.
        /// </summary>
        internal GridViewCellsPanel.MeasureDataIndices CurrentMeasureIndices { get; set; }

        /// <summary>
        /// Indices saved at the end of the last measure; ArrangeOverride positions cells from
        /// these, and the next measure compares against them to find cells that left the viewport.
        /// </summary>
        internal GridViewCellsPanel.MeasureDataIndices PreviousMeasureIndices { get; set; }

        /// <summary>
        /// Read on every measure, so switching the owner's virtualization flag takes effect on the
        /// next layout pass.
        /// </summary>
        private void DetermineVirtualizationState()
        {
            ItemsControl itemsOwner = this.ParentPresenter;
            if (itemsOwner != null)
            {
                this.IsVirtualizing = GridViewVirtualizingPanel.GetIsVirtualizing(itemsOwner);
            }
        }

        /// <summary>
        /// Content arrangement.
        /// </summary>
        /// <param name="finalSize">The panel's final size.</param>
        /// <returns>Returns the final size of the XAML element (see <see cref="T:System.Windows.Size"/>.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Without a grid there are no columns to lay out, so the base Panel behaviour is used.
            if (this.ParentDataGrid == null)
            {
                return base.ArrangeOverride(finalSize);
            }

            if (this.IsVirtualizing)
            {
                this.ArrangeVirtualizedCells(finalSize);
            }
            else
            {
                this.ArrangeNonVirtualizedCells(finalSize);
            }

            if (this.ParentDataGrid != null)
            {
                // After every arrange the grid is asked to recompute the panel's horizontal
                // offset, since cell positions may have changed.
                this.ParentDataGrid.QueueInvalidateCellsPanelHorizontalOffset();
            }

            return finalSize;
        }

        /// <summary>
        /// Content measurement.
        /// </summary>
        /// <param name="availableSize">The size that this object can give to child objects. Infinity can be specified as a value to indicate that the object will size to whatever content is available.</param>
        /// <returns>Returns the size that this object determines it needs during layout, based on its calculations of child object allotted sizes.</returns>
        protected override Size MeasureOverride(System.Windows.Size availableSize)
        {
            ((DataCellsPresenter)this.ParentPresenter).ItemsHost = this;
            // The ItemsHost assignment above runs on every measure so the presenter always points
            // at this panel before any cell work.
            this.DetermineVirtualizationState();
            if (this.ParentDataGrid == null)
            {
                return base.MeasureOverride(availableSize);
            }

            this.DesiredHeight = this.RowHeight;

            // Infinity marks a row without fixed height; starting from 0 lets UpdateDesiredHeight
            // grow the height from the measured cells.
            if (this.DesiredHeight == Double.PositiveInfinity)
            {
                this.DesiredHeight = 0;
            }

            // Must run before the cell updates, which read CurrentMeasureIndices and
            // PreviousMeasureIndices.
            this.InitializeMeasureData();

            if (this.IsVirtualizing)
            {
                this.UpdateVirtualizedCells();
            }
            else
            {
                this.UpdateNonVirtualizedCells();
            }

            // Processes every cell marked during this measure, detaching it and then collapsing or
            // removing it.
            this.RecycleCells();
            // ArrangeOverride reads PreviousMeasureIndices, so saving here makes arrange use
            // exactly the range just measured.
            this.PreviousMeasureIndices = this.CurrentMeasureIndices;
            double totalHeight = 0;
            if (this.ParentDataGrid.InternalColumns.Count > 0)
            {
                // The returned width (held in totalHeight) is the absolute offset of the last
                // display index, i.e. the summed column widths, so the panel is as wide as all
                // columns even when only some are realized.
                totalHeight = Math.Abs(this.ParentDataGrid.InternalColumns.IndexStorage.OffsetFromIndex(this.ParentDataGrid.InternalColumns.Count - 1));
            }

            // Height is the larger of the accumulated cell height and the tracked minimum row
            // height; for example DesiredHeight 24 and MinRowHeight (column, 30) give a height of
            // 30.
            Size size = new Size(totalHeight, Math.Max(this.DesiredHeight, this.MinRowHeight == null ? 0 : this.MinRowHeight.Second));
            return size;
        }

        internal GridViewCellBase CellFromIndex(int index)
        {
            return this.CellFromColumnIndex(index);
        }

        internal void InitializeMeasureData()
        {
            if (this.ParentDataGrid != null && this.ParentDataGrid.InternalColumns != null && this.ParentDataGrid.InternalColumns.IndexStorage != null)
            {
                // A new instance each call, so MeasureDataIndices values never carry over;
                // LastFrozenColumnDisplayIndex starts at -1 and the other indices at 0.
                this.CurrentMeasureIndices = new MeasureDataIndices();

                // On the very first call PreviousMeasureIndices is created empty and the
                // left/right range stays 0..0; the Update methods call this method again, and that
                // second call, no longer the first, fills the real range.
                bool isFirstMeasure = false;
                if (this.PreviousMeasureIndices == null)
                {
                    this.PreviousMeasureIndices = new MeasureDataIndices();
                    isFirstMeasure = true;
                }

                double leftFrozenAreaWidth = 0;

                // -1 when no column is frozen, which makes the frozen-column loops elsewhere run
                // zero times.
                int lastPossibleFrozenColIndex = this.ParentDataGrid.FrozenColumnCount - 1;

                if (this.ParentDataGrid.FrozenColumnCount > 0)
                {
                    // OffsetFromIndex gives the far edge of a column in this code (arrange
                    // subtracts the width to get the near edge), so the far edge of the last
                    // frozen column is the total frozen width; frozen columns of 80 and 120 give
                    // 200.
                    leftFrozenAreaWidth = this.ParentDataGrid.InternalColumns.IndexStorage.OffsetFromIndex(lastPossibleFrozenColIndex);
                }

                // The grid uses this width as the horizontal origin for non-frozen columns.
                this.ParentDataGrid.NonFrozenColumnsViewportHorizontalOffset = leftFrozenAreaWidth;

                // Skips the area hidden under the frozen columns: the first non-frozen column that
                // can be seen is looked up at scroll offset plus frozen width.
                int frozenColumnAwareLeftMostIndex = this.ParentDataGrid.InternalColumns.IndexStorage.IndexFromOffset(this.AbsoluteLeftViewPortPosition + leftFrozenAreaWidth);

                // If that position still lands on a frozen column, the next display index is taken
                // so the index names a non-frozen column.
                if (this.ParentDataGrid.InternalColumns.Count > 0 && frozenColumnAwareLeftMostIndex < this.ParentDataGrid.InternalColumns.Count && this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(frozenColumnAwareLeftMostIndex).IsFrozen)
                {
                    ++ frozenColumnAwareLeftMostIndex;
                }

                int leftMostIndex = this.ParentDataGrid.InternalColumns.IndexStorage.IndexFromOffset(this.AbsoluteLeftViewPortPosition);
                int rightMostIndex = this.ParentDataGrid.InternalColumns.IndexStorage.IndexFromOffset(this.AbsoluteRightViewPortPosition);

                // The realized range is widened by one column on each side of the viewport;
                // indices outside 0..Count-1 are skipped by every loop that uses them.
                int effectiveLeftMostIndex = leftMostIndex - 1;
                int effectiveRightMostIndex = rightMostIndex + 1;

                this.CurrentMeasureIndices.LeftFrozenAreaWidth = leftFrozenAreaWidth;
                this.CurrentMeasureIndices.FrozenColumnAwareLeftMostIndex = frozenColumnAwareLeftMostIndex;
                this.CurrentMeasureIndices.LastFrozenColumnDisplayIndex = lastPossibleFrozenColIndex;

                if (!isFirstMeasure)
                {
                    this.CurrentMeasureIndices.LeftMostIndex = effectiveLeftMostIndex;
                    this.CurrentMeasureIndices.RightMostIndex = effectiveRightMostIndex;
                }
            }
        }

        /// <summary>
        /// Existing cells are recycled first so cells bound to the old item do not survive; in
        /// non-virtualizing mode the cells kept in the row are re-prepared for the new item.
        /// </summary>
        private void OnItemChanged(object newValue)
        {
            this.Recycle();
            if (!this.IsVirtualizing)
            {
                if (newValue != null && this.RadRowItem != null)
                {
                    foreach (GridViewCellBase cell in this.RadRowItem.Cells)
                    {
                        this.RadRowItem.PrepareCell(cell, cell.Column);
                    }
                }
            }

            this.InvalidateMeasure();
            this.InvalidateArrange();
        }

        /// <summary>
        /// Binds a cell to this row and column and keeps the selection in step with the row, then
        /// lets the row finish preparing it.
        /// </summary>
        internal void PrepareCell(GridViewCellBase cell, GridViewColumn column)
        {
            if (this.RadRowItem != null)
            {
                cell.ParentRow = this.RadRowItem;
                cell.Column = column;
                // Tab order follows display order because the panel uses local tab navigation.
                cell.TabIndex = column.DisplayIndex;
                cell.UpdateGridLines();

                // In Mixed selection a selected row also contributes its cells to SelectedCells;
                // the Contains check prevents duplicate entries when a cell is prepared again.
                if (this.RadRowItem.IsSelected && this.ParentDataGrid.SelectionUnit == GridViewSelectionUnit.Mixed)
                {
                    GridViewCellInfo cellInfo = new GridViewCellInfo(cell as GridViewCell);
                    if (!this.ParentDataGrid.SelectedCells.Contains(cellInfo))
                    {
                        this.ParentDataGrid.SelectedCells.Add(cellInfo);
                    }
                }

                this.RadRowItem.PrepareCell(cell, column);
            }
        }

        /// <summary>
        /// Measures one cell against its column's width rules and feeds the result back to
        /// auto-sized columns and to the row's minimum height. Auto, size-to-header (header cells)
        /// and size-to-cells (other cells) columns measure the cell unconstrained in width to learn
        /// its natural size; other columns measure it within the column's constraint width, less
        /// the cell's left offset.
        /// </summary>
        internal void MeasureCell(GridViewColumn column, GridViewCellBase cell, System.Windows.Size size)
        {
            bool isHeaderCell = cell is GridViewHeaderCell;

            var constraint = size;

            var leftOffset = this.GetCellLeftOffset(cell, size.Width);

            var measuredCellWidth = 0.0;
            var shouldUpdateColumnDesiredWidth = false;

            if (cell != null && cell.Column != null)
            {
                var columnWidth = column.Width;

                // Only in these sizing modes does the cell's natural width decide the column
                // width; otherwise measuredCellWidth stays 0 and the constrained measure below is
                // used.
                if (columnWidth.IsAuto || (columnWidth.IsSizeToHeader && isHeaderCell) || (columnWidth.IsSizeToCells && !isHeaderCell))
                {
                    // Measuring with an empty size first makes the next Measure call recompute the
                    // desired size instead of reusing the previous one, so a cell whose content
                    // got narrower can report a smaller width.
                    if (!DoubleUtil.AreClose(cell.DesiredSize.Width, 0.0))
                    {
                        cell.Measure(new System.Windows.Size());
                    }

                    cell.Measure(constraint);
                    // Example: natural width 90 and left offset 10 give 100, the width this cell
                    // asks its auto column for.
                    measuredCellWidth = cell.DesiredSize.Width + leftOffset;
                    shouldUpdateColumnDesiredWidth = true;
                }

                // Constraint for the non-auto measure, never negative: constraint width 50 with
                // left offset 60 gives 0.
                constraint.Width = Math.Max(0, column.GetConstraintWidth(isHeaderCell) - leftOffset);
            }

            // Runs when no natural-width measure happened, and also when that measure produced
            // zero width.
            if (DoubleUtil.AreClose(measuredCellWidth, 0.0))
            {
                cell.Measure(constraint);
            }

            var currentDesideredSize = cell.DesiredSize;

            if (cell != null && cell.Column != null)
            {
                // Rows that are cleared do not report widths, so their cells cannot change auto
                // column sizes.
                if (!this.RadRowItem.IsCleared)
                {
                    column.UpdateDesiredWidthOnAutoColumns(isHeaderCell, DoubleUtil.AreClose(measuredCellWidth, 0.0) ? currentDesideredSize.Width : measuredCellWidth);
                }

                GridViewLength columnWidth = column.Width;

                // When the natural width exceeds the column's current display width, the cell is
                // measured again at that width; measured 100 against a display width of 80
                // re-measures at 80.
                if (shouldUpdateColumnDesiredWidth && !DoubleUtil.IsNaN(columnWidth.DisplayValue) && DoubleUtil.GreaterThan(measuredCellWidth, columnWidth.DisplayValue))
                {
                    constraint.Width = columnWidth.DisplayValue;
                    cell.Measure(constraint);
                }

                // Done last, so the height recorded is the height at the final width.
                this.UpdateMinRowHeight(cell, cell.Column);
            }
        }

        /// <summary>
        /// Keeps the column whose cell sets the row's minimum height. The tracked column's own
        /// height is always replaced, so that row can shrink when this cell gets shorter; another
        /// column takes over when it is taller or the tracked column is hidden. Example: tracked
        /// (col 2, 30), col 5 measured at 40 gives (col 5, 40); col 5 re-measured at 25 then gives
        /// (col 5, 25) even if col 2 is still 30.
        /// </summary>
        private void UpdateMinRowHeight(GridViewCellBase cell, GridViewColumn gridViewColumn)
        {
            if (this.MinRowHeight == null)
            {
                this.MinRowHeight = new Pair<GridViewColumn, double>(gridViewColumn, cell.DesiredSize.Height);
            }
            else if (this.MinRowHeight.First != null && this.MinRowHeight.First.DisplayIndex == gridViewColumn.DisplayIndex)
            {
                // Same display index as the tracked column: its new height replaces the old one,
                // even when smaller.
                this.MinRowHeight.Second = cell.DesiredSize.Height;
            }
            else if (this.MinRowHeight.Second < cell.DesiredSize.Height || (this.MinRowHeight.First != null && !this.MinRowHeight.First.IsVisible))
            {
                // A taller cell, or a tracked column that is no longer visible, hands the minimum
                // height to this column.
                this.MinRowHeight = new Pair<GridViewColumn, double>(gridViewColumn, cell.DesiredSize.Height);
            }
        }

        /// <summary>
        /// Hook called just before a cell is arranged, with its bounds and left offset; the base
        /// panel does nothing.
        /// </summary>
        internal virtual void OnChildArranged(UIElement child, Rect arangeBounds, double leftOffset)
        {
        }

        /// <summary>
        /// Hook for an inset at a cell's left edge; arrange shifts the cell right by it and narrows
        /// it by the same amount. The base offset is 0, so cells fill their column.
        /// </summary>
        internal virtual double GetCellLeftOffset(UIElement child, double childWidth)
        {
            return 0;
        }

        /// <summary>
        /// Cells of removed columns are only marked here; they are detached on the next
        /// RecycleCells call during measure. A Reset recycles at once, and other actions are
        /// ignored.
        /// </summary>
        internal void OnColumnChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    foreach (GridViewColumn column in e.OldItems.OfType<GridViewColumn>())
                    {
                        if (this.CellsInViewPort.ContainsKey(column))
                        {
                            this.MarkCellForRecycle(this.CellsInViewPort[column]);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.Recycle();
                    break;
            }
        }

        /// <summary>
        /// Clips non-frozen cells that scroll under the frozen area. Cells fully left of the first
        /// visible non-frozen column get an empty clip and disappear; the first visible non-frozen
        /// column is cut at the frozen edge; every other cell has no clip.
        /// </summary>
        internal void UpdateCellClipping(GridViewCellBase cell, GridViewColumn column, System.Windows.Size finalSize, int index)
        {
            if (index < this.CurrentMeasureIndices.FrozenColumnAwareLeftMostIndex && !column.IsFrozen)
            {
                cell.Clip = new RectangleGeometry { Rect = Rect.Empty };
            }
            else if (index == this.CurrentMeasureIndices.FrozenColumnAwareLeftMostIndex && !column.IsFrozen)
            {
                // The clip is computed only once the cell or column has a size, otherwise any
                // previous clip is removed.
                if ((cell.ActualHeight > 0 && cell.ActualWidth > 0) || (column.ActualWidth > 0 && (cell.DesiredSize.Height > 0 && cell.Column != null)))
                {
                    // Viewport left edge moved past the frozen area; the second line gives the
                    // column's near edge (far edge minus width).
                    double absoluteLeftViewPort = this.AbsoluteLeftViewPortPosition + this.CurrentMeasureIndices.LeftFrozenAreaWidth;
                    double absoluteRightPositionCell = this.ParentDataGrid.InternalColumns.IndexStorage.OffsetFromIndex(index) - column.ActualWidth;
                    // Width hidden behind the frozen area. Example: offset 150 and frozen width
                    // 200 give 350; if OffsetFromIndex is 400 and ActualWidth 100 the near edge is
                    // 300, so the clip starts at 50 and the cell's first 50 pixels are hidden.
                    double clip = absoluteLeftViewPort - absoluteRightPositionCell;

                    if (clip != 0)
                    {
                        double clipWidth = column.ActualWidth;
                        double clipHeight = finalSize.Height;
                        cell.Clip = new RectangleGeometry { Rect = new Rect(clip, 0, clipWidth, clipHeight) };
                    }
                    else
                    {
                        cell.Clip = null;
                    }
                }
                else
                {
                    cell.Clip = null;
                }
            }
            else
            {
                cell.Clip = null;
            }
        }

        /// <summary>
        /// Grows the desired height to fit the cell, then applies the row's fixed Height and
        /// MaxHeight when they are finite numbers. Example: desired 24, cell 30, Height NaN,
        /// MaxHeight 28 ends at 28; a Height of 40 would give 40, and MaxHeight is applied after
        /// it.
        /// </summary>
        internal void UpdateDesiredHeight(GridViewCellBase cell)
        {
            if (this.DesiredHeight == Double.PositiveInfinity)
            {
                this.DesiredHeight = cell.DesiredSize.Height;
            }
            else
            {
                this.DesiredHeight = Math.Max(this.DesiredHeight, cell.DesiredSize.Height);
            }

            // A fixed finite row height overrides whatever the cells asked for.
            if (!Double.IsNaN(this.RadRowItem.Height) && !Double.IsInfinity(this.RadRowItem.Height))
            {
                this.DesiredHeight = this.RadRowItem.Height;
            }

            if (!Double.IsNaN(this.RadRowItem.MaxHeight) && !Double.IsInfinity(this.RadRowItem.MaxHeight) && this.DesiredHeight > this.RadRowItem.MaxHeight)
            {
                this.DesiredHeight = this.RadRowItem.MaxHeight;
            }
        }

        /// <summary>
        /// Drops the cells that no longer belong to a column and processes the recycle queue at
        /// once. DesiredHeight is reset and ShouldUpdateCellsContent set so the cells that remain
        /// are re-prepared on the next virtualized measure.
        /// </summary>
        private void Recycle()
        {
            this.DesiredHeight = 0;
            this.ShouldUpdateCellsContent = true;

            IList<GridViewCellBase> cells = null;
            // With no columns every cell goes; otherwise only cells whose column has a negative
            // display index.
            if (this.ParentDataGrid.Columns.Count == 0)
            {
                cells = this.CellsInViewPort.Values.ToList();
            }
            else
            {
                // ToList copies the cells first because MarkCellForRecycle removes entries from
                // CellsInViewPort, which would break enumerating the dictionary directly.
                cells = this.CellsInViewPort
                    .Where(c => c.Key.DisplayIndex < 0)
                    .Select(c => c.Value).ToList();
            }

            foreach (GridViewCellBase cell in cells)
            {
                this.MarkCellForRecycle(cell);
            }

            this.RecycleCells();
        }

        /// <summary>
        /// Cells are added to and removed from Children directly, which WPF does not allow while
        /// the panel is an items host; the owner is resolved first so ParentPresenter keeps working
        /// after IsItemsHost turns off.
        /// </summary>
        private void OverrideChildrenCollectionAccess()
        {
            this.InitializeParentPresenter();
            this.IsItemsHost = false;
        }

        internal void InternalBringIndexIntoView(int index)
        {
            BringIndexIntoView(index);
        }

        /// <summary>
        /// Brings the column with given index into view.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        protected virtual void BringIndexIntoView(int index)
        {
            // Scrolls horizontally until the column at the given index in Columns (not its display
            // index) is in view. The index is validated against Columns.Count and out-of-range
            // values throw.
            var dataGrid = this.ParentDataGrid;

            if (index < 0 || index >= dataGrid.Columns.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            IScrollInfo HorizontalScrollingContainer = null;

            // When the content presenter scrolls by pixels (CanContentScroll false) it takes the
            // offset; otherwise the rows' virtualizing panel does.
            ScrollContentPresenter presenter = dataGrid.InternalScrollContentPresenter;
            if (presenter != null && !presenter.CanContentScroll)
            {
                HorizontalScrollingContainer = presenter;
            }
            else
            {
                GridViewVirtualizingPanel panel = this.ParentRowsPresenter;
                if (panel != null)
                {
                    HorizontalScrollingContainer = panel;
                }
            }

            if (HorizontalScrollingContainer == null)
            {
                return;
            }

            double newHorizontalOffset = 0;
            double initialScrollOffset = dataGrid.HorizontalScrollOffset;

            // Each pass sets the target offset and updates layout so the viewport and the cells
            // reflect it before checking again; the loop stops when the column is in view or the
            // target stops changing, which keeps it from spinning when the column cannot be
            // brought further in.
            while (!this.IsCellInView(index, out newHorizontalOffset) && !DoubleUtil.AreClose(initialScrollOffset, newHorizontalOffset))
            {
                HorizontalScrollingContainer.SetHorizontalOffset(newHorizontalOffset);
                this.UpdateLayout();
                initialScrollOffset = newHorizontalOffset;
            }
        }

        /// <summary>
        /// Reports whether a column is horizontally in view and otherwise gives the offset that
        /// would show it. Frozen columns always count as in view. A non-frozen column must lie
        /// between the frozen area's edge and the viewport's right edge, less the row's non-column
        /// width.
        /// </summary>
        private bool IsCellInView(int index, out double newHorizontalOffset)
        {
            newHorizontalOffset = this.AbsoluteLeftViewPortPosition;

            int columnDisplayIndex = this.ParentDataGrid.Columns[index].DisplayIndex;
            var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(columnDisplayIndex);

            // leftPositionCell holds OffsetFromIndex, the column's far edge, and rightPositionCell
            // subtracts the width to get its near edge.
            double leftPositionCell = columnDisplayIndex == 0 ? 0 : this.ParentDataGrid.InternalColumns.IndexStorage.OffsetFromIndex(columnDisplayIndex);
            double rightPositionCell = leftPositionCell - column.ActualWidth;

            // Width taken by row elements that are not columns, subtracted from the right viewport
            // edge.
            double rowNonColumnsWidth = this.RadRowItem.NonColumnElementsWidth;

            double absoluteLeftViewPortPosition = this.AbsoluteLeftViewPortPosition + this.CurrentMeasureIndices.LeftFrozenAreaWidth;
            double absoluteRightViewPortPosition = this.AbsoluteRightViewPortPosition - rowNonColumnsWidth;

            if (this.CurrentMeasureIndices.LastFrozenColumnDisplayIndex >= columnDisplayIndex)
            {
                return true;
            }
            else if (absoluteLeftViewPortPosition <= rightPositionCell && leftPositionCell <= absoluteRightViewPortPosition)
            {
                // Both edges fall inside the visible non-frozen area.
                return true;
            }
            else if (columnDisplayIndex == 0)
            {
                // The first column is shown by scrolling fully left.
                newHorizontalOffset = 0;
            }
            else
            {
                // Aligns the column's near edge just after the frozen area.
                newHorizontalOffset = rightPositionCell - this.CurrentMeasureIndices.LeftFrozenAreaWidth;
            }

            // When the column lies to the right, its far edge is aligned with the viewport's right
            // edge instead. Example: offset 0, viewport right 500 and far edge 650 give a new
            // offset of 150.
            if (newHorizontalOffset > this.AbsoluteLeftViewPortPosition)
            {
                newHorizontalOffset = this.AbsoluteLeftViewPortPosition + leftPositionCell - absoluteRightViewPortPosition;
            }

            return false;
        }

        /// <summary>
        /// Horizontal scroll offset plus this panel's x position inside the scroll host. When there
        /// is no scroll host the result is 0; when the panel is not inside the host, or the
        /// transform throws, only the scroll offset is used.
        /// </summary>
        internal double ComputeCellsPanelHorizontalOffset()
        {
            double offset = 0;
            var dataGrid = this.ParentDataGrid;
            double horizontalScrollOffset = dataGrid.HorizontalScrollOffset;
            GridViewScrollViewer scrollViewer = dataGrid.InternalScrollHost;

            if (scrollViewer != null)
            {
                if (scrollViewer.IsAncestorOf(this))
                {
                    try
                    {
                        offset = horizontalScrollOffset + this.TransformToAncestor(scrollViewer).Transform(new Point(0, 0)).X;
                    }
                    catch
                    {
                        offset = horizontalScrollOffset;
                    }
                }
                else
                {
                    offset = horizontalScrollOffset;
                }
            }

            return offset;
        }

        /// <summary>
        /// Positions each visible column's cell in non-virtualizing mode, walking InternalColumns
        /// in collection order and skipping cells that are missing or not Visible.
        /// </summary>
        private void ArrangeNonVirtualizedCells(System.Windows.Size finalSize)
        {
            foreach (GridViewColumn tmpCell in this.ParentDataGrid.InternalColumns)
            {
                if (tmpCell.IsVisible)
                {
                    var cell = this.CellFromIndex(tmpCell.DisplayIndex);
                    var size = tmpCell.ActualWidth;
                    if (cell != null && cell.Visibility == Visibility.Visible)
                    {
                        // Near edge of the column: far edge from the offset storage minus the
                        // column width.
                        double left = this.ParentDataGrid.InternalColumns.IndexStorage.OffsetFromIndex(tmpCell.DisplayIndex) - size;

                        // Adding the scroll offset keeps frozen cells at the same place relative
                        // to the viewport while the other cells move with scrolling.
                        if (tmpCell.IsFrozen)
                        {
                            left += this.AbsoluteLeftViewPortPosition;
                        }

                        this.UpdateCellClipping(cell, tmpCell, finalSize, tmpCell.DisplayIndex);

                        // The left offset shifts the cell right and narrows it, never to a
                        // negative width.
                        double leftOffset = this.GetCellLeftOffset(cell, size);

                        left += leftOffset;

                        double width = Math.Max(size - leftOffset, 0);
                        Rect arangeBounds = new Rect(left, 0, width, finalSize.Height);

                        this.OnChildArranged(cell, arangeBounds, leftOffset);

                        cell.Arrange(new Rect(left, 0, width, finalSize.Height));
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole non-virtualized cell set when the row's cell count differs from the
        /// number of visible columns or a rebuild was requested, creating one cell per visible
        /// column in display order.
        /// </summary>
        private void EnsureCells()
        {
            int visibleChildren = this.ParentDataGrid.InternalColumns
                .OfType<GridViewColumn>()
                .Where(c => c.IsVisible)
                .Count();

            int childrenCount = this.RadRowItem.Cells.Count;

            if (childrenCount != visibleChildren || this.ShouldUpdateCellsCollection)
            {
                this.OverrideChildrenCollectionAccess();

                // Each cell is cleared through its row before the collections are emptied, so the
                // row can release per-column state.
                foreach (GridViewCellBase cell in this.CellsInViewPort.Values)
                {
                    this.RadRowItem.ClearCell(cell, cell.Column);
                }

                this.Children.Clear();
                this.RadRowItem.Cells.Clear();
                this.CellsInViewPort.Clear();
                // Cells are recreated in display order, so Children and the row's Cells end up in
                // display order too.
                for (int i = 0; i < this.ParentDataGrid.InternalColumns.Count; i++)
                {
                    var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(i);
                    if (column != null && column.IsVisible)
                    {
                        this.AddNewCell(this.RadRowItem, column);
                    }
                }

                this.ShouldUpdateCellsCollection = false;
            }
        }

        /// <summary>
        /// Creates, prepares and registers a cell for a column, inserting it at the column's
        /// display index in both Children and the row's Cells when that position exists, otherwise
        /// appending it.
        /// </summary>
        private void AddNewCell(GridViewRowItem row, GridViewColumn column)
        {
            var cell = row.CreateItem();
            this.PrepareCell(cell, column);

            OverrideChildrenCollectionAccess();

            // Dictionary.Add throws on a column that already has a cell; EnsureCells empties the
            // dictionary before calling this.
            this.CellsInViewPort.Add(column, cell);

            if (column.DisplayIndex < this.Children.Count)
            {
                this.Children.Insert(column.DisplayIndex, cell);
            }
            else
            {
                this.Children.Add(cell);
            }

            if (column.DisplayIndex < row.Cells.Count)
            {
                row.Cells.Insert(column.DisplayIndex, cell);
            }
            else
            {
                row.Cells.Add(cell);
            }
        }

        /// <summary>
        /// A cell is re-prepared only when it was bound to a different column, and it is always
        /// made visible because recycling may have collapsed it.
        /// </summary>
        private void EnsureCellDisplay(GridViewCellBase cell, GridViewColumn column)
        {
            if (cell.Column != column)
            {
                cell.Column = column;
                this.RadRowItem.PrepareCell(cell, column);
            }

            cell.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Non-virtualized measure: frozen cells are measured first, then the indices are
        /// recomputed and the visible range is measured, extending to the right as widths settle.
        /// </summary>
        private void UpdateNonVirtualizedCells()
        {
            if (this.ParentDataGrid.InternalColumns.Count == 0)
            {
                return;
            }

            this.EnsureCells();

            // Frozen columns are display indices 0..LastFrozenColumnDisplayIndex; with none frozen
            // the bound is 0 and nothing runs.
            for (int columnCounter = 0; columnCounter < this.CurrentMeasureIndices.LastFrozenColumnDisplayIndex + 1; columnCounter++)
            {
                if (columnCounter >= 0 && columnCounter < this.ParentDataGrid.InternalColumns.Count)
                {
                    var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(columnCounter);
                    var cell = this.CellFromIndex(columnCounter);
                    if (cell != null)
                    {
                        this.EnsureCellDisplay(cell, column);

                        this.MeasureCell(column, cell, new Size(column.MaxWidth, double.PositiveInfinity));
                        this.UpdateDesiredHeight(cell);
                    }
                }
            }

            // Measuring frozen cells can change auto widths and so the frozen area and offsets, so
            // the viewport range is computed again before measuring it.
            this.InitializeMeasureData();

            // RightMostIndex is read on every iteration, so raising it inside the loop extends the
            // range.
            for (int columnCounter = this.CurrentMeasureIndices.LeftMostIndex; columnCounter < this.CurrentMeasureIndices.RightMostIndex; columnCounter++)
            {
                if (columnCounter >= 0 && columnCounter < this.ParentDataGrid.InternalColumns.Count)
                {
                    var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(columnCounter);
                    var cell = this.CellFromIndex(columnCounter);
                    if (cell != null)
                    {
                        this.EnsureCellDisplay(cell, column);

                        this.MeasureCell(column, cell, new Size(column.MaxWidth, double.PositiveInfinity));

                        this.UpdateDesiredHeight(cell);
                    }

                    // After each measured column the right edge is looked up again; if auto
                    // columns came out narrower, more columns fit and the range grows, but it
                    // never shrinks here.
                    this.CurrentMeasureIndices.RightMostIndex = Math.Max(this.ParentDataGrid.InternalColumns.IndexStorage.IndexFromOffset(this.AbsoluteRightViewPortPosition) + 1, this.CurrentMeasureIndices.RightMostIndex);
                }
            }
        }

        internal Dictionary<GridViewColumn, GridViewCellBase> CellsInViewPort
        {
            get
            {
                if (this.cellsInViewPort == null)
                {
                    this.cellsInViewPort = new Dictionary<GridViewColumn, GridViewCellBase>();
                }

                return this.cellsInViewPort;
            }
        }

        /// <summary>
        /// Created on first use, like the other lazily built collections.
        /// </summary>
        private Queue<GridViewCellBase> RecycledCells
        {
            get
            {
                if (this.recycledCells == null)
                {
                    this.recycledCells = new Queue<GridViewCellBase>();
                }

                return this.recycledCells;
            }
        }

        private Queue<GridViewCellBase> FullyRecycledCells
        {
            get
            {
                if (this.fullyRecycledCells == null)
                {
                    this.fullyRecycledCells = new Queue<GridViewCellBase>();
                }

                return this.fullyRecycledCells;
            }
        }

        /// <summary>
        /// Set when columns move or are hidden; EnsureCells and UpdateParentRowCellsCollection
        /// rebuild the row's cell list when it is true.
        /// </summary>
        private bool ShouldUpdateCellsCollection { get; set; }

        /// <summary>
        /// When virtualizing, a column moving between two valid display indices recycles the cells
        /// at both positions and requests a rebuild of the row's cell list, so the next measure
        /// realizes the correct columns there.
        /// </summary>
        internal void OnColumnIndexChanged(DependencyPropertyChangedEventArgs e)
        {
            if (IsVirtualizing && (int)e.OldValue >= 0 && (int)e.NewValue >= 0)
            {
                this.ShouldUpdateCellsCollection = true;
                this.MarkCellsForRecycle((int)e.OldValue, (int)e.OldValue, c => true);
                this.MarkCellsForRecycle((int)e.NewValue, (int)e.NewValue, c => true);
            }
        }

        /// <summary>
        /// Only hiding a column requests a rebuild; showing one is picked up by the normal measure.
        /// </summary>
        internal void OnColumnIsVisibleChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                this.ShouldUpdateCellsCollection = true;
            }
        }

        /// <summary>
        /// Arranges the cells realized by the last measure: frozen cells first, then non-frozen
        /// visible columns in the saved range, then the kept current cell.
        /// </summary>
        private void ArrangeVirtualizedCells(System.Windows.Size finalSize)
        {
            this.ArangeFrozenCells(finalSize);
            // The saved range is inclusive at both ends; columns without a realized cell give null
            // and are skipped by ArrangeVirtualizedCell.
            for (int columnIndex = this.PreviousMeasureIndices.LeftMostIndex; columnIndex <= this.PreviousMeasureIndices.RightMostIndex; columnIndex++)
            {
                if (columnIndex >= 0 && columnIndex < this.ParentDataGrid.InternalColumns.Count)
                {
                    var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(columnIndex);
                    if (column.IsVisible && column.IsFrozen == false)
                    {
                        var cell = this.GetVirtualizedCell(column, false);
                        this.ArrangeVirtualizedCell(cell, finalSize);
                    }
                }
            }

            // The kept current cell lies outside the range and would otherwise not be placed; a
            // frozen one was already placed by ArangeFrozenCells.
            if (this.NonRecycledCurrentCell != null)
            {
                if (this.NonRecycledCurrentCell.Column == null || (this.NonRecycledCurrentCell.Column != null && !this.NonRecycledCurrentCell.Column.IsFrozen))
                {
                    this.ArrangeVirtualizedCell(this.NonRecycledCurrentCell, finalSize);
                }
            }
        }

        /// <summary>
        /// Places one realized cell at its column's position. The slot width comes from the
        /// column's display width, then ActualWidth, then MinWidth; null cells or cells without a
        /// column are ignored.
        /// </summary>
        private void ArrangeVirtualizedCell(GridViewCellBase cell, System.Windows.Size finalSize)
        {
            if (cell != null && cell.Column != null)
            {
                var column = cell.Column;

                double size = column.Width.DisplayValue;

                if (DoubleUtil.IsNaN(size))
                {
                    size = column.ActualWidth;
                }

                if (DoubleUtil.IsNaN(size))
                {
                    size = column.MinWidth;
                }

                // The width passed to the left-offset hook falls back only to ActualWidth, not to
                // MinWidth.
                double actualcellSize = column.Width.DisplayValue;

                if (DoubleUtil.IsNaN(actualcellSize))
                {
                    actualcellSize = column.ActualWidth;
                }

                double leftOffset = this.GetCellLeftOffset(cell, actualcellSize);
                double left = this.ParentDataGrid.InternalColumns.IndexStorage.OffsetFromIndex(column.DisplayIndex) - size + leftOffset;
                double width = Math.Max(size - leftOffset, 0);

                Rect arangeBounds = new Rect(left, 0, width, finalSize.Height);

                this.UpdateCellClipping(cell, column, finalSize, column.DisplayIndex);
                this.OnChildArranged(cell, arangeBounds, leftOffset);
                cell.Arrange(arangeBounds);
            }
        }

        /// <summary>
        /// Places frozen cells at display indices 0..LastFrozenColumnDisplayIndex of the last
        /// measure, shifted by the scroll offset so they stay fixed in view; -1 means no frozen
        /// columns and no iterations.
        /// </summary>
        private void ArangeFrozenCells(System.Windows.Size finalSize)
        {
            for (int frozenColumnCounter = 0; frozenColumnCounter <= this.PreviousMeasureIndices.LastFrozenColumnDisplayIndex; frozenColumnCounter++)
            {
                if (frozenColumnCounter >= 0 && frozenColumnCounter < this.ParentDataGrid.InternalColumns.Count)
                {
                    var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(frozenColumnCounter);
                    if (column.IsVisible)
                    {
                        double size = column.Width.DisplayValue;
                        if (DoubleUtil.IsNaN(size))
                        {
                            size = column.ActualWidth;
                        }

                        var cell = this.GetVirtualizedCell(column, false);

                        if (cell != null)
                        {
                            double actualcellSize = (cell.Column.Width.DisplayValue);
                            if (DoubleUtil.IsNaN(actualcellSize))
                            {
                                actualcellSize = cell.Column.ActualWidth;
                            }

                            double leftOffset = this.GetCellLeftOffset(cell, actualcellSize);

                            // Same position as a non-frozen cell plus the horizontal scroll
                            // offset, which counteracts scrolling.
                            double left = this.ParentDataGrid.InternalColumns.IndexStorage.OffsetFromIndex(column.DisplayIndex) - size + this.AbsoluteLeftViewPortPosition + leftOffset;
                            double width = Math.Max(size - leftOffset, 0);

                            Rect arangeBounds = new Rect(left, 0, width, finalSize.Height);

                            this.UpdateCellClipping(cell, column, finalSize, frozenColumnCounter);

                            this.OnChildArranged(cell, arangeBounds, leftOffset);

                            cell.Arrange(arangeBounds);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Virtualized measure. The order matters: frozen cells first, then fresh indices, then
        /// recycling of cells that left the viewport, then realizing the visible range, and finally
        /// the kept current cell and the row's cell list.
        /// </summary>
        private void UpdateVirtualizedCells()
        {
            // forceRefresh starts at display index 0, so every frozen cell is realized and
            // measured on each measure.
            this.UpdateLeftFrozenCells(this.CurrentMeasureIndices.LastFrozenColumnDisplayIndex, true);

            // Frozen cell measurement can change the frozen width, which shifts where the
            // non-frozen range starts.
            this.InitializeMeasureData();

            // Cells that scrolled off the left (under the frozen area) or past the new right edge
            // since the last measure are marked for recycling.
            this.MarkForRecycleLeftCellsNotInViewPort(this.CurrentMeasureIndices.FrozenColumnAwareLeftMostIndex);
            this.MarkForRecycleRightCellsNotInViewPort(this.CurrentMeasureIndices.RightMostIndex);

            GridViewCell currentCell = null;

            // The kept current cell is only released once it is no longer current.
            if (this.NonRecycledCurrentCell != null && !this.NonRecycledCurrentCell.IsCurrent)
            {
                currentCell = this.NonRecycledCurrentCell;
            }

            if (currentCell != null && currentCell.Column != null)
            {
                // Released only when its column is outside the new range and not frozen; forcing a
                // content update makes the cells realized next get re-prepared.
                if (currentCell.Column.DisplayIndex > this.CurrentMeasureIndices.RightMostIndex || currentCell.Column.DisplayIndex < this.CurrentMeasureIndices.FrozenColumnAwareLeftMostIndex)
                {
                    if (!currentCell.Column.IsFrozen)
                    {
                        this.MarkCellForRecycle(this.NonRecycledCurrentCell);
                        this.NonRecycledCurrentCell = null;
                        this.ShouldUpdateCellsContent = true;
                    }
                }
            }

            // Any realized cell of a hidden column from index 0 to the right edge is marked for
            // recycling.
            this.MarkForRecycleCellsOfHiddenColumns(0, this.CurrentMeasureIndices.RightMostIndex);

            // After each measured cell the right edge is looked up again and stored, so narrower
            // auto columns pull more columns into the range.
            Func<int, int> calculateNextRealizedIndex = (int index) =>
                {
                    int nextIndex = this.ParentDataGrid.InternalColumns.IndexStorage.IndexFromOffset(this.AbsoluteRightViewPortPosition) + 1;
                    this.CurrentMeasureIndices.RightMostIndex = nextIndex;
                    return this.CurrentMeasureIndices.RightMostIndex;
                };

            this.RealizeAndMeasureCells(this.CurrentMeasureIndices.FrozenColumnAwareLeftMostIndex, this.CurrentMeasureIndices.RightMostIndex, calculateNextRealizedIndex);

            // The kept current cell is re-prepared and measured even though it is outside the
            // range, so its content and size stay current.
            if (this.NonRecycledCurrentCell != null && this.NonRecycledCurrentCell.Column != null)
            {
                var column = this.NonRecycledCurrentCell.Column;

                this.PrepareCell(this.NonRecycledCurrentCell, column);
                this.MeasureCell(column, this.NonRecycledCurrentCell, new Size(column.MaxWidth, double.PositiveInfinity));
            }

            this.UpdateParentRowCellsCollection();

            // Cleared after all cells are realized, so the forced re-prepare applies to one
            // measure only.
            this.ShouldUpdateCellsContent = false;
        }

        /// <summary>
        /// Rebuilds the row's Cells in display order from the realized cells and reassigns
        /// TabIndex, only when a rebuild was requested.
        /// </summary>
        private void UpdateParentRowCellsCollection()
        {
            if (this.RadRowItem != null && this.ShouldUpdateCellsCollection)
            {
                this.RadRowItem.Cells.Clear();

                foreach (GridViewCellBase cell in this.CellsInViewPort.OrderBy(c => c.Key.DisplayIndex).Select(c => c.Value))
                {
                    this.RadRowItem.Cells.Add(cell);

                    if (cell.Column != null)
                    {
                        cell.TabIndex = cell.Column.DisplayIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Realizes and measures frozen columns up to currentFrozenColumnLastIndex; when fewer
        /// columns are frozen than before, cells of columns that stopped being frozen are recycled
        /// first. Example: last frozen index going from 2 to 0 recycles display indices 1 and 2,
        /// then realizes index 0.
        /// </summary>
        private void UpdateLeftFrozenCells(int currentFrozenColumnLastIndex, bool forceRefresh)
        {
            if (PreviousMeasureIndices.LastFrozenColumnDisplayIndex > currentFrozenColumnLastIndex && PreviousMeasureIndices.LastFrozenColumnDisplayIndex >= 0)
            {
                MarkFrozenCellsForRecycle(currentFrozenColumnLastIndex + 1, PreviousMeasureIndices.LastFrozenColumnDisplayIndex);
            }

            // Without forceRefresh only columns from the previously last frozen index onward are
            // processed.
            int startIndex = forceRefresh ? 0 : PreviousMeasureIndices.LastFrozenColumnDisplayIndex;

            if (startIndex <= currentFrozenColumnLastIndex)
            {
                int predictedLastIndex = currentFrozenColumnLastIndex + 1;

                // An identity function keeps the end fixed at one past the last frozen index, so
                // RealizeAndMeasureCells neither grows nor shrinks this range.
                Func<int, int> calculateNextIndex = (int index) =>
                    {
                        return index;
                    };

                this.RealizeAndMeasureCells(startIndex, predictedLastIndex, calculateNextIndex);
            }
        }

        /// <summary>
        /// Realizes and measures visible columns from startIndex up to an end that
        /// calculateNextIndex may move after each measure. If the end grows past
        /// predictedLastIndex, the method calls itself with the new end as the prediction, stopping
        /// once the computed end matches; if it shrinks, non-frozen cells in the dropped part are
        /// marked for recycling. Example: predicted 5 and computed 7 runs again over 5..6; computed
        /// 4 marks indices 4..5.
        /// </summary>
        private void RealizeAndMeasureCells(int startIndex, int predictedLastIndex, Func<int, int> calculateNextIndex)
        {
            // Initial end; the loop condition reads nextIndex each pass, so later updates move the
            // loop's bound.
            int nextIndex = calculateNextIndex(predictedLastIndex);

            for (int columnIndex = startIndex; columnIndex < nextIndex; columnIndex++)
            {
                if (columnIndex >= 0 && columnIndex < this.ParentDataGrid.InternalColumns.Count)
                {
                    var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(columnIndex);
                    if (column.IsVisible)
                    {
                        var cell = this.GetVirtualizedCell(column, true);
                        if (cell != null)
                        {
                            this.MeasureCell(column, cell, new Size(column.MaxWidth, double.PositiveInfinity));
                            // Recomputed after each measure because a measured auto column can
                            // change offsets and so the right edge.
                            nextIndex = calculateNextIndex(predictedLastIndex);
                            UpdateDesiredHeight(cell);
                        }
                    }
                }
            }

            if (nextIndex > predictedLastIndex)
            {
                this.RealizeAndMeasureCells(predictedLastIndex, nextIndex, calculateNextIndex);
            }
            else if (nextIndex < predictedLastIndex)
            {
                // MarkCellsForRecycle's end is inclusive, so predictedLastIndex itself is covered.
                this.MarkCellsForRecycle(nextIndex, predictedLastIndex, c => c.IsFrozen == false);
            }
        }

        /// <summary>
        /// Returns the column's realized cell, or with createIfNull gets one from the pending
        /// recycle queue, then from the collapsed spares, and only then creates a new child.
        /// Without createIfNull an unrealized column gives null.
        /// </summary>
        private GridViewCellBase GetVirtualizedCell(GridViewColumn column, bool createIfNull)
        {
            GridViewCellBase cell = null;

            if (this.CellsInViewPort.ContainsKey(column))
            {
                cell = this.CellsInViewPort[column];
                // Group footer cells are re-prepared on every lookup; others only when a content
                // update is forced.
                if (this.ShouldUpdateCellsContent || this.RadRowItem is GridViewGroupFooterRow)
                {
                    this.PrepareCell(cell, column);
                }
            }
            else if (createIfNull)
            {
                // Cells still pending recycle are reused first; they are still children and only
                // need binding to the new column.
                if (this.RecycledCells.Count > 0)
                {
                    cell = this.RecycledCells.Dequeue();
                }
                else if (this.FullyRecycledCells.Count > 0)
                {
                    // Spares were collapsed by RecycleCells, so they are made visible again.
                    cell = this.FullyRecycledCells.Dequeue();
                    cell.SetValue(VisibilityProperty, Visibility.Visible);
                }

                if (cell != null)
                {
                    this.RadRowItem.Cells.Add(cell);
                    this.PrepareCell(cell, column);
                }
                else
                {
                    // Creating a new child requires items-host mode to be off before touching
                    // Children.
                    cell = this.RadRowItem.CreateItem();
                    this.OverrideChildrenCollectionAccess();
                    this.Children.Add(cell);
                    this.RadRowItem.Cells.Add(cell);
                    this.PrepareCell(cell, column);
                }

                // The cell is registered under its new column so later lookups and recycling find
                // it.
                this.CellsInViewPort.Add(column, cell);
            }

            return cell;
        }

        /// <summary>
        /// Maps a display index to its column and returns that column's realized cell; out-of-range
        /// indices and unrealized columns give null.
        /// </summary>
        private GridViewCellBase CellFromColumnIndex(int index)
        {
            GridViewCellBase cell = null;

            if (index >= 0 && index < this.ParentDataGrid.InternalColumns.Count)
            {
                GridViewColumn column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(index);

                if (this.CellsInViewPort.ContainsKey(column))
                {
                    cell = this.CellsInViewPort[column];
                }
            }

            return cell;
        }

        private void MarkFrozenCellsForRecycle(int startIndex, int endIndex)
        {
            this.MarkCellsForRecycle(startIndex, endIndex, c => true);
        }

        /// <summary>
        /// Marks realized cells of hidden columns in the inclusive range for recycling.
        /// </summary>
        private void MarkForRecycleCellsOfHiddenColumns(int effectiveLeftMostIndex, int effectiveRightMostIndex)
        {
            this.MarkCellsForRecycle(effectiveLeftMostIndex, effectiveRightMostIndex, c => !c.IsVisible);
        }

        /// <summary>
        /// Runs only when the right edge moved left, covering the previous right index through the
        /// new one.
        /// </summary>
        private void MarkForRecycleRightCellsNotInViewPort(int rightMostColumnIndex)
        {
            if (rightMostColumnIndex < this.PreviousMeasureIndices.RightMostIndex)
            {
                this.MarkCellsForRecycle(rightMostColumnIndex, this.PreviousMeasureIndices.RightMostIndex, (c) => true);
            }
        }

        /// <summary>
        /// Runs only when the first visible non-frozen column moved right; frozen columns are
        /// excluded.
        /// </summary>
        private void MarkForRecycleLeftCellsNotInViewPort(int frozenColumnAwareLeftMostIndex)
        {
            if (frozenColumnAwareLeftMostIndex > this.PreviousMeasureIndices.FrozenColumnAwareLeftMostIndex)
            {
                this.MarkCellsForRecycle(this.PreviousMeasureIndices.FrozenColumnAwareLeftMostIndex, frozenColumnAwareLeftMostIndex, (c) => c.IsFrozen == false);
            }
        }

        /// <summary>
        /// Marks cells over an inclusive display-index range for recycling, skipping indices
        /// outside 0..Count-1 and columns the predicate rejects. A current cell is remembered as
        /// NonRecycledCurrentCell; current or editing data cells are kept unless their column is
        /// hidden or frozen, while non-data cells such as headers and footers are always marked.
        /// </summary>
        private void MarkCellsForRecycle(int startIndex, int endIndex, Predicate<GridViewColumn> canRecycleCell)
        {
            for (int columnIndex = startIndex; columnIndex <= endIndex; columnIndex++)
            {
                if (columnIndex >= 0 && columnIndex < this.ParentDataGrid.InternalColumns.Count)
                {
                    var column = this.ParentDataGrid.InternalColumns.ColumnFromDisplayIndex(columnIndex);
                    if (canRecycleCell(column))
                    {
                        var cell = this.GetVirtualizedCell(column, false);

                        GridViewCell cellToClear = cell as GridViewCell;

                        // Remembered even when the cell is marked below because its column is
                        // hidden or frozen.
                        if (cellToClear != null && cellToClear.IsCurrent)
                        {
                            this.NonRecycledCurrentCell = cellToClear;
                        }

                        // Data cells that are editing or current survive scrolling; cells of
                        // hidden or frozen columns are marked regardless.
                        if (cellToClear == null || (cellToClear != null && (!cellToClear.IsInEditMode && !cellToClear.IsCurrent || (!column.IsVisible || column.IsFrozen))))
                        {
                            this.MarkCellForRecycle(cell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues a cell for recycling: header and footer cells release their column-specific
        /// content, the cell leaves the row's Cells and the viewport map, and RecycleCells later
        /// detaches it. A null cell is ignored.
        /// </summary>
        private void MarkCellForRecycle(GridViewCellBase cell)
        {
            if (cell == null)
            {
                return;
            }

            GridViewHeaderCell headerCell = cell as GridViewHeaderCell;
            if (headerCell != null)
            {
                headerCell.ClearValue(ContentControl.ContentProperty);
                headerCell.Clear(cell.Column);
            }

            GridViewFooterCellBase footerCell = cell as GridViewFooterCellBase;
            if (footerCell != null)
            {
                footerCell.Clear(cell.Column);
            }

            // Read before the non-virtualizing branch sets Column to null, because the viewport
            // map is keyed by this column.
            GridViewColumn cellColumn = cell.Column;

            // Without virtualization the cell is detached from row and column at once; with
            // virtualization that waits for RecycleCells, so GetVirtualizedCell can still reuse
            // the cell in this measure.
            if (!this.IsVirtualizing)
            {
                cell.ParentRow = null;
                cell.Column = null;
            }

            this.RadRowItem.Cells.Remove(cell);

            // The Contains check keeps a cell from being queued twice when it is marked by several
            // ranges in one measure.
            if (!this.RecycledCells.Contains(cell))
            {
                this.RecycledCells.Enqueue(cell);
            }

            if (cellColumn != null)
            {
                this.CellsInViewPort.Remove(cellColumn);
            }
        }

        /// <summary>
        /// Detaches every queued cell and decides its fate. Without virtualization it is removed
        /// from Children. With virtualization it is collapsed and kept as a spare unless more than
        /// two spares exist and Children exceeds the realized count by over 20%. Example: 12
        /// children for 10 realized cells gives 0.2 and keeps it; 13 gives 0.3 and removes it.
        /// </summary>
        private void RecycleCells()
        {
            foreach (GridViewCellBase cell in this.RecycledCells)
            {
                cell.ParentRow = null;
                cell.Column = null;

                // The ratio is evaluated only after the spare-count test; with no realized cells
                // and some children the double division gives infinity, so the cell is removed.
                if (!this.IsVirtualizing || (this.FullyRecycledCells.Count > MinCellAllowedInqueue && ((double)this.Children.Count / this.CellsInViewPort.Count) - 1 > MaxCellsInqueueRatio))
                {
                    this.Children.Remove(cell);
                }
                else
                {
                    cell.Visibility = Visibility.Collapsed;
                    this.FullyRecycledCells.Enqueue(cell);
                }

                this.RadRowItem.Cells.Remove(cell);
            }

            // The queue is emptied after enumeration, since it cannot change while being
            // enumerated.
            this.RecycledCells.Clear();
        }

        /// <summary>
        /// Column index range for one measure pass, shared by measure, arrange, clipping and
        /// recycling. LeftMostIndex and RightMostIndex bound the realized non-frozen range one
        /// column wider than the viewport, FrozenColumnAwareLeftMostIndex is the first non-frozen
        /// column visible past the frozen area, and LeftFrozenAreaWidth is the frozen columns'
        /// total width.
        /// </summary>
        internal class MeasureDataIndices
        {
            public MeasureDataIndices()
            {
                // -1 means no frozen columns, so loops over 0..LastFrozenColumnDisplayIndex run
                // zero times.
                this.LastFrozenColumnDisplayIndex = -1;
            }

            public int LeftMostIndex { get; set; }

            public int RightMostIndex { get; set; }

            public int LastFrozenColumnDisplayIndex { get; set; }

            public int FrozenColumnAwareLeftMostIndex { get; set; }

            public double LeftFrozenAreaWidth { get; set; }
        }
    }
}
