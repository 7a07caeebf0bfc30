/*
 * Paste helpers on GridViewDataControl that turn parsed clipboard rows into cell writes.
 * GetAddableItems trims the rows and GetRightBoundaryForPasteOperation caps the column count. The
 * Insert methods then build one CellInfoValueMutator per value row through CreateMutator and
 * collect the cells it wrote. UpdateGridViewCellValue refreshes the displayed value of one pasted
 * cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.GridView.Selection;

namespace Telerik.Windows.Controls.GridView.Clipboard
{
    internal static class DataControlClipboardExtensions
    {
        #region Paste

        internal static void UpdateGridViewCellValue(this GridViewDataControl dataControl, GridViewCellInfo cell)
        {
            // the binding is updated already in this case.
            if (dataControl.DataItemsImplementPropertyChanged)
            {
                return;
            }

            // Otherwise the realized cell is asked to reread its value; rows with no generated
            // container are left alone.
            var editingClipboardRow = dataControl.ItemContainerGenerator.ContainerFromItem(cell.Item) as GridViewRow;
            if (editingClipboardRow != null)
            {
                GridViewCellBase cellBase = editingClipboardRow.TryGetCell(cell.Column.DisplayIndex);

                if (cellBase != null)
                {
                    cellBase.UpdateCellValue();
                }
            }
        }

        internal static List<List<string>> GetAddableItems(this GridViewDataControl dataControl, CellLocation selectionStart, List<List<string>> values)
        {
            // Header and footer rows are removed before the rows are counted.
            if (dataControl.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.SkipFirstLine))
            {
                values = values.Skip(1).ToList();
            }

            if (dataControl.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.SkipLastLine))
            {
                values = values.Take(values.Count - 1).ToList();
            }

            var rowsCopiedCount = values.Count;
            // Example: with 10 items and the selection's top row at 7, 3 rows are available. Five
            // copied rows are cut to 3 unless the grid can add items and the user may insert rows;
            // in that case the extra rows become new items.
            var availableRowCount = dataControl.Items.Count - selectionStart.ToRegion().Top;

            if (availableRowCount <= rowsCopiedCount)
            {
                if (!(dataControl.Items.CanAddNew && dataControl.CanUserInsertRows))
                {
                    values = values.Take(availableRowCount).ToList();
                }
            }

            return values;
        }

        /// <summary>
        /// The number of columns from the start column to the end, reduced to the width of the
        /// first value row when that is smaller. Example: 6 columns starting at 4 give 2; a
        /// one-value first row gives 1.
        /// </summary>
        internal static int GetRightBoundaryForPasteOperation(this GridViewDataControl dataControl, CellLocation location, List<List<string>> values)
        {
            int rightBoundary = dataControl.Columns.Count - location.ColumnIndex;
            if (values.Count > 0 && values[0].Count <= rightBoundary)
            {
                rightBoundary = values[0].Count;
            }
            return rightBoundary;
        }

        /// <summary>
        /// Row i of values goes to item RowIndex + i, and each row starts at the same column.
        /// </summary>
        internal static IEnumerable<GridViewCellInfo> InsertFromClipboardValuesCollection(this GridViewDataControl dataControl, List<List<string>> values, CellLocation location, int rightBoundary)
        {
            var cellsToUpdate = new List<GridViewCellInfo>();
            for (int i = 0; i < values.Count; i++)
            {
                var mutator = CreateMutator(dataControl, values, ref location, rightBoundary, i);

                foreach (var cell in mutator.Mutate())
                {
                    cellsToUpdate.Add(cell);
                }
            }

            return cellsToUpdate;
        }

        /// <summary>
        /// Hands selected cells to the mutators in chunks of rightBoundary, one chunk per value
        /// row, and cycles through the values again while cells remain. Cells created for added
        /// items join SelectedCells, and the whole selection is returned.
        /// </summary>
        internal static IEnumerable<GridViewCellInfo> InsertFromClipboardValuesCollectionToAllSelectedCells(this GridViewDataControl dataControl, List<List<string>> values, CellLocation location, int rightBoundary)
        {
            var allSelectedCells = new List<GridViewCellInfo>();
            var rowsCount = values.Count;

            dataControl.GetRightBoundaryForPasteOperation(location, values);
            foreach (var cell in dataControl.SelectedCells)
            {
                allSelectedCells.Add(cell);
            }

            // Example: boundary 3, two value rows and 7 selected cells. The first pass uses chunks
            // of 3 and 3; the second pass gives the last cell to row 0 and clears the list, so row
            // 1 runs with an empty chunk.
            while (allSelectedCells.Count > 0)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    var mutator = CreateMutator(dataControl, values, ref location, rightBoundary, i);

                    var updatedCells = mutator.UpdateCellValueFromClipboard(allSelectedCells.Take(rightBoundary).ToList());

                    foreach (var cell in updatedCells)
                    {
                        dataControl.SelectedCells.Add(cell);
                    }

                    if (allSelectedCells.Count >= rightBoundary)
                    {
                        allSelectedCells.RemoveRange(0, rightBoundary);
                    }
                    else
                    {
                        allSelectedCells.Clear();
                    }
                }
            }

            return dataControl.SelectedCells;
        }

        /// <summary>
        /// Location (0,0) starts every row at display index 0. In InsertNewRows mode Mutate adds a
        /// new item, so the item looked up for each row is not used.
        /// </summary>
        internal static IEnumerable<GridViewCellInfo> InsertNewRowsFromClipboardValuesCollection(this GridViewDataControl dataControl, List<List<string>> values, int rightBoundary)
        {
            CellLocation location = new CellLocation(0, 0);
            var cellsToUpdate = new List<GridViewCellInfo>();
            for (int i = 0; i < values.Count; i++)
            {
                var mutator = CreateMutator(dataControl, values, ref location, rightBoundary, i);

                foreach (var cell in mutator.Mutate())
                {
                    cellsToUpdate.Add(cell);
                }
            }

            return cellsToUpdate;
        }

        /// <summary>
        /// Cuts the row to rightBoundary values and picks item RowIndex + i. When that index is
        /// past the last item, the item is null, which makes the mutator add one. Example: RowIndex
        /// 8, i 2 and 10 items give no item.
        /// </summary>
        private static CellInfoValueMutator CreateMutator(GridViewDataControl dataControl, List<List<string>> values, ref CellLocation location, int rightBoundary, int i)
        {
            var actualValues = values[i].Take(rightBoundary).ToList();
            object currentItem = null;
            var rowIndex = location.RowIndex + i;
            if (rowIndex <= dataControl.Items.Count - 1)
            {
                currentItem = dataControl.Items[rowIndex];
            }

            var currentColumn = dataControl.ColumnFromDisplayIndex(location.ColumnIndex);
            var startingCell = new GridViewCellInfo(currentItem, currentColumn);

            var mutator = new CellInfoValueMutator(actualValues, startingCell);
            return mutator;
        }

        #endregion //  Paste.
    }
}
