/*
 * Adds a per-cell cache of converted values to ListSource. Each cell starts as null, and GetValue
 * fills it from the base table on first read. The constructor hooks the base row, column and value
 * events, so the cache grid is reshaped in step with the table and new cells are set back to null.
 * When a base value changes, the cell is refreshed and a separate ValueChanged is raised that
 * carries both the new value and the value held before.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Telerik.Windows.Controls.HeatMap
{
    internal class CachedListSource : ListSource
    {
        /// <summary>
        /// Indexed [row][column]. Null means the cell has not been read yet; a NaN that was read is
        /// kept as a real value and is not fetched again.
        /// </summary>
        private List<List<double?>> cachedValues;

        public CachedListSource()
        {
            this.cachedValues = new List<List<double?>>();

            // Subscribes to the inherited event, which the ValueChanged declared below hides.
            base.ValueChanged += this.OnCellValueChanged;
            this.RowsChanged += this.OnRowsChanged;
            this.ColumnsChanged += this.OnColumnsChanged;
        }

        /// <summary>
        /// Raised after the cache cell is refreshed. The old value is NaN when the cell had never
        /// been read.
        /// </summary>
        public new event EventHandler<CachedValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Expects the cache to already hold this row and column; the reshaping handlers below keep
        /// it sized to RowsCount by ColumnsCount.
        /// </summary>
        public double GetValue(int rowIndex, int columnIndex)
        {
            double? value = this.cachedValues[rowIndex][columnIndex];
            if (value.HasValue == false)
            {
                this.cachedValues[rowIndex][columnIndex] = base.GetValue(rowIndex, columnIndex);
            }

            return this.cachedValues[rowIndex][columnIndex].Value;
        }

        private void ResetCachedValues()
        {
            this.cachedValues.Clear();
            // Sizes the grid from the current counts, so it must run after the base table has
            // changed.
            for (int i = 0; i < this.RowsCount; i++)
            {
                List<double?> newRow = this.CreateEmptyRow();
                this.cachedValues.Add(newRow);
            }
        }

        private List<double?> CreateEmptyRow()
        {
            var newRow = new List<double?>();
            for (int j = 0; j < this.ColumnsCount; j++)
            {
                newRow.Add(null);
            }

            return newRow;
        }

        private void OnColumnsChanged(object sender, TableChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < this.RowsCount; i++)
                    {
                        // Inserting at the same index repeatedly leaves AffectedElementsCount
                        // nulls there. For example, start 1 and count 2 turn [a,b] into
                        // [a,null,null,b].
                        for (int positionToInsertAt = 0; positionToInsertAt < e.AffectedElementsCount; positionToInsertAt++)
                        {
                            this.cachedValues[i].Insert(e.StartIndex, null);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < this.RowsCount; i++)
                    {
                        for (int removedCounter = 0; removedCounter < e.AffectedElementsCount; removedCounter++)
                        {
                            // Removing at the same index repeatedly drops the whole contiguous
                            // range, because later cells slide down after each removal.
                            this.cachedValues[i].RemoveAt(e.StartIndex);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < this.RowsCount; i++)
                    {
                        this.cachedValues[i][e.StartIndex] = null;
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.ResetCachedValues();
                    break;
            }
        }

        private void OnRowsChanged(object sender, TableChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int addedCounter = 0; addedCounter < e.AffectedElementsCount; addedCounter++)
                    {
                        List<double?> newRow = this.CreateEmptyRow();
                        this.cachedValues.Insert(e.StartIndex, newRow);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int removedCounter = 0; removedCounter < e.AffectedElementsCount; removedCounter++)
                    {
                        this.cachedValues.RemoveAt(e.StartIndex);
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    this.cachedValues[e.StartIndex] = this.CreateEmptyRow();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.ResetCachedValues();
                    break;
            }
        }

        private void OnCellValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Read before the refresh so the event can report what the cache held; a null is
            // reported as NaN.
            double? oldValue = this.cachedValues[e.RowIndex][e.ColumnIndex];
            this.cachedValues[e.RowIndex][e.ColumnIndex] = base.GetValue(e.RowIndex, e.ColumnIndex);
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, new CachedValueChangedEventArgs(e.RowIndex, e.ColumnIndex, e.NewValue, oldValue.HasValue ? oldValue.Value : Double.NaN));
            }
        }
    }
}
