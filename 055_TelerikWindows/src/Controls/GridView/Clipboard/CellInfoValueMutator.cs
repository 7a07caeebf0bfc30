/*
 * Writes one row of pasted strings into grid columns, starting at the starting cell's column and
 * moving right by display index. Mutate opens an edit on the row's item, or adds a new item, then
 * builds a GridViewCellInfo for each value and applies it through SetPastedValue.
 * UpdateCellValueFromClipboard walks the same columns but pushes the values into selected cells
 * that the caller passes in. Both place all their writes between BeginEdit or AddNew and
 * CommitEdit on the data control's Items. A hidden column is either skipped by GetColumn or passed
 * over without using up a value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls.GridView.Clipboard
{
    internal class CellInfoValueMutator
    {
        private readonly IList<string> values;
        private readonly GridViewDataControl dataControl;
        private readonly GridViewCellInfo startingCell;
        private readonly object dataItem;

        /// <summary>
        /// startingCell.Column must be set, because its DataControl is read here. A null Item marks
        /// a row that does not exist yet, and BeginEdit then adds a new item for it.
        /// </summary>
        internal CellInfoValueMutator(IList<string> values, GridViewCellInfo startingCell)
        {
            this.values = values;
            this.dataControl = startingCell.Column.DataControl;
            this.dataItem = startingCell.Item;
            this.startingCell = startingCell;
        }

        internal IEnumerable<GridViewCellInfo> Mutate()
        {
            var cellsToUpdate = new List<GridViewCellInfo>();

            object editingItem;
            // With InsertNewRows, every call appends a new item, even when the starting cell
            // already has an item.
            if (this.dataControl.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.InsertNewRows))
            {
                editingItem = this.AddNew();
            }
            else
            {
                editingItem = this.BeginEdit();
            }

            // Example: starting at display index 2 with values "a" and "b" and all columns
            // visible, "a" goes to column 2 and "b" to column 3.
            var columnDisplayIndex = this.startingCell.Column.DisplayIndex;
            for (int i = 0; i < this.values.Count; i++)
            {
                // Values past the last column are dropped: the loop keeps running but writes
                // nothing.
                if (columnDisplayIndex < this.dataControl.Columns.Count)
                {
                    GridViewColumn column = this.GetColumn(columnDisplayIndex);
                    if (column == null)
                    {
                        // Null comes only from GetNextVisibleColumn, when no visible column is
                        // left to the right, so the rest of the row is discarded.
                        break;
                    }
                    else if (string.IsNullOrEmpty(this.values[i])
                        && !this.dataControl.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.OverwriteWithEmptyValues)
                        && !(column is GridViewSelectColumn)
                        && !(column is GridViewToggleRowDetailsColumn))
                    {
                        // An empty value leaves the cell unchanged unless OverwriteWithEmptyValues
                        // is set; select and row-details toggle columns still receive it.
                        columnDisplayIndex = column.DisplayIndex + 1;
                        if (!column.IsVisible)
                        {
                            // Undoing the increment keeps the same value for the next column, so a
                            // hidden column uses up no value. Example: with values "" and "x" and
                            // column 2 hidden, column 2 is passed, column 3 gets "" and is
                            // skipped, and column 4 gets "x".
                            i--;
                        }

                        continue;
                    }
                    else
                    {
                        columnDisplayIndex = column.DisplayIndex + 1;

                        if (!column.IsVisible)
                        {
                            i--;
                            continue;
                        }

                        // The cell is built on editingItem, which is the newly added item when one
                        // was created.
                        GridViewCellInfo cell = new GridViewCellInfo(editingItem, column, column.DataControl);
                        cell.SetPastedValue(this.values[i]);
                        cellsToUpdate.Add(cell);
                    }
                }
            }

            // One commit covers every cell in the row. The returned cells are those handed to
            // SetPastedValue, which may still have left some of them unchanged.
            this.CommitEdit();
            return cellsToUpdate;
        }

        /// <summary>
        /// Unlike Mutate, this always starts with BeginEdit and returns only cells created for a
        /// newly added item. For an existing item, values go into the matching cells of
        /// cellsToUpdate instead.
        /// </summary>
        internal IEnumerable<GridViewCellInfo> UpdateCellValueFromClipboard(IList<GridViewCellInfo> cellsToUpdate)
        {
            var updatedCells = new List<GridViewCellInfo>();

            object editingItem = this.BeginEdit();
            int columnDisplayIndex = this.startingCell.Column.DisplayIndex;
            for (int i = 0; i < this.values.Count; i++)
            {
                if (columnDisplayIndex < this.dataControl.Columns.Count)
                {
                    var column = this.GetColumn(columnDisplayIndex);
                    if (column == null)
                    {
                        break;
                    }
                    else if (string.IsNullOrEmpty(this.values[i])
                        && !this.dataControl.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.OverwriteWithEmptyValues)
                        && !(column is GridViewSelectColumn)
                        && !(column is GridViewToggleRowDetailsColumn))
                    {
                        columnDisplayIndex = column.DisplayIndex + 1;
                        if (!column.IsVisible)
                        {
                            i--;
                        }

                        continue;
                    }
                    else
                    {
                        columnDisplayIndex = column.DisplayIndex + 1;
                        if (!column.IsVisible)
                        {
                            i--;
                            continue;
                        }
                        else if (this.dataControl.Items.IsAddingNew)
                        {
                            var newCell = new GridViewCellInfo(editingItem, column, column.DataControl);
                            newCell.SetPastedValue(this.values[i]);
                            updatedCells.Add(newCell);
                        }
                        else
                        {
                            // Looks the cell up by column among the selected cells given for this
                            // row; a column with no selected cell there gets no value.
                            var cell = cellsToUpdate.Where(c => c.Column == column).FirstOrDefault();
                            if (cell != null)
                            {
                                cell.SetPastedValue(this.values[i]);
                            }
                        }
                    }
                }
            }

            this.CommitEdit();

            return updatedCells;
        }

        /// <summary>
        /// A null dataItem means there is no item at this row index, so a new item is added instead
        /// of an existing one being edited.
        /// </summary>
        private object BeginEdit()
        {
            object editingItem = null;
            if (this.dataItem == null)
            {
                editingItem = this.dataControl.Items.AddNew();
            }
            else
            {
                this.dataControl.Items.EditItem(this.dataItem);
                editingItem = this.dataItem;
            }

            return editingItem;
        }

        private void CommitEdit()
        {
            // CommitNew ends any pending addition, whether it began here for a null item or
            // through AddNew in InsertNewRows mode; otherwise the edit opened by EditItem is
            // committed.
            if (this.dataItem == null || this.dataControl.Items.IsAddingNew)
            {
                this.dataControl.Items.CommitNew();
                return;
            }

            this.dataControl.Items.CommitEdit();
        }

        private object AddNew()
        {
            object editingItem = null;
            editingItem = this.dataControl.Items.AddNew();

            return editingItem;
        }

        /// <summary>
        /// Without SkipHiddenColumns, the column at the index is returned even if it is hidden, and
        /// the callers' loops step past it.
        /// </summary>
        private GridViewColumn GetColumn(int columnIndex)
        {
            if (this.dataControl.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.SkipHiddenColumns))
            {
                return this.GetNextVisibleColumn(columnIndex);
            }

            return this.dataControl.ColumnFromDisplayIndex(columnIndex);
        }

        /// <summary>
        /// Recurses to higher display indexes until it finds a visible column. An
        /// ArgumentOutOfRangeException from the lookup means the end was passed, and null is
        /// returned.
        /// </summary>
        private GridViewColumn GetNextVisibleColumn(int columnIndex)
        {
            GridViewColumn column;
            try
            {
                column = this.dataControl.ColumnFromDisplayIndex(columnIndex);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return null;
            }

            if (!column.IsVisible)
            {
               return this.GetNextVisibleColumn(columnIndex + 1);
            }

            return column;
        }
    }
}
