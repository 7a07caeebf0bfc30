/*
 * Builds a row-by-column table of numbers from a flat item collection, grouping items by two
 * property paths and reading a third as the cell value. Setting the source or any path, any
 * collection change, or a change of a grouping property throws away the whole table and rebuilds
 * it from scratch, then raises Reset. A change of only the value property updates that one cell
 * and raises ValueChanged. Minimum and Maximum are recalculated after either kind of update, from
 * the numeric cells only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// The table of a categorical heat map: one row per distinct value at RowGroupPath and one
    /// column per distinct value at ColumnGroupPath, in order of first appearance; each cell holds
    /// the last item of that pair and its number at ValuePath (NaN for an empty cell).
    /// </summary>
    internal class CategoricalSource : IHeatMapSource
    {
        private IEnumerable itemsSource;
        private string rowGroupPath;
        private string columnGroupPath;
        private string valuePath;
        private List<object> rowCategories = new List<object>();
        private List<object> columnCategories = new List<object>();
        /// <summary>
        /// Both arrays are indexed [row, column] in the order of rowCategories and
        /// columnCategories, and Rebuild always recreates them at RowsCount by ColumnsCount.
        /// </summary>
        private object[,] items = new object[0, 0];
        private double[,] values = new double[0, 0];

        /// <summary>
        /// Raised at the end of every Rebuild, when the table's shape, categories and values have
        /// all been replaced.
        /// </summary>
        public event EventHandler Reset;

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public IEnumerable ItemsSource
        {
            get { return this.itemsSource; }
            set
            {
                // The handler is moved from the old collection to the new one so that changes in a
                // replaced collection no longer trigger rebuilds.
                INotifyCollectionChanged oldCollection = this.itemsSource as INotifyCollectionChanged;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= this.OnItemsChanged;
                }

                this.itemsSource = value;
                INotifyCollectionChanged newCollection = value as INotifyCollectionChanged;
                if (newCollection != null)
                {
                    newCollection.CollectionChanged += this.OnItemsChanged;
                }

                this.Rebuild();
            }
        }

        public string RowGroupPath
        {
            get { return this.rowGroupPath; }
            set
            {
                this.rowGroupPath = value;
                this.Rebuild();
            }
        }

        public string ColumnGroupPath
        {
            get { return this.columnGroupPath; }
            set
            {
                this.columnGroupPath = value;
                this.Rebuild();
            }
        }

        public string ValuePath
        {
            get { return this.valuePath; }
            set
            {
                this.valuePath = value;
                this.Rebuild();
            }
        }

        public int RowsCount
        {
            get { return this.rowCategories.Count; }
        }

        public int ColumnsCount
        {
            get { return this.columnCategories.Count; }
        }

        /// <summary>Gets the smallest value of the table (NaN when it holds none).</summary>
        public double Minimum { get; private set; }

        /// <summary>Gets the largest value of the table (NaN when it holds none).</summary>
        public double Maximum { get; private set; }

        public object GetRowCategory(int index)
        {
            return this.rowCategories[index];
        }

        public object GetColumnCategory(int index)
        {
            return this.columnCategories[index];
        }

        public double GetValue(int rowIndex, int columnIndex)
        {
            return this.values[rowIndex, columnIndex];
        }

        public object GetDataItem(int rowIndex, int columnIndex)
        {
            return this.items[rowIndex, columnIndex];
        }

        /// <summary>
        /// Walks a dotted path one property at a time through TypeDescriptor, so "Sales.Total"
        /// reads item.Sales and then its Total. An empty path returns the item itself. A null step
        /// or a missing property name gives null.
        /// </summary>
        private static object ReadPath(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return item;
            }

            foreach (string name in path.Split('.'))
            {
                if (item == null)
                {
                    return null;
                }

                PropertyDescriptor property = TypeDescriptor.GetProperties(item)[name];
                item = property == null ? null : property.GetValue(item);
            }

            return item;
        }

        private double ReadValue(object item)
        {
            object value = ReadPath(item, this.ValuePath);
            // Null is not IConvertible and so becomes NaN. Strings are converted with the
            // invariant culture, so "1.5" gives 1.5 whatever the current culture is.
            return value is IConvertible ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : double.NaN;
        }

        private void Rebuild()
        {
            // The items held by the old table are unhooked before the arrays are replaced, so they
            // stop reporting into the new table.
            foreach (INotifyPropertyChanged observable in this.items.OfType<INotifyPropertyChanged>())
            {
                observable.PropertyChanged -= this.OnItemPropertyChanged;
            }

            List<object> source = this.itemsSource == null ? new List<object>() : this.itemsSource.Cast<object>().ToList();
            // Distinct keeps the order of first appearance and compares by Equals, so null is a
            // valid category. The IndexOf lookups further down use the same equality to find each
            // item's slot.
            this.rowCategories = source.Select(item => ReadPath(item, this.RowGroupPath)).Distinct().ToList();
            this.columnCategories = source.Select(item => ReadPath(item, this.ColumnGroupPath)).Distinct().ToList();
            this.items = new object[this.RowsCount, this.ColumnsCount];
            this.values = new double[this.RowsCount, this.ColumnsCount];
            // Cells start as NaN rather than the array default of 0, so a row and column pair with
            // no item is told apart from a real zero.
            for (int i = 0; i < this.RowsCount; i++)
            {
                for (int j = 0; j < this.ColumnsCount; j++)
                {
                    this.values[i, j] = double.NaN;
                }
            }

            // For items (A,X,1), (A,Y,2) and (B,X,3), rows are [A,B], columns are [X,Y] and values
            // are [[1,2],[3,NaN]]. When two items share a pair, the later one overwrites the cell.
            foreach (object item in source)
            {
                int row = this.rowCategories.IndexOf(ReadPath(item, this.RowGroupPath));
                int column = this.columnCategories.IndexOf(ReadPath(item, this.ColumnGroupPath));
                this.items[row, column] = item;
                this.values[row, column] = this.ReadValue(item);
                INotifyPropertyChanged observable = item as INotifyPropertyChanged;
                if (observable != null)
                {
                    observable.PropertyChanged += this.OnItemPropertyChanged;
                }
            }

            this.UpdateRange();
            var handler = this.Reset;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void UpdateRange()
        {
            // Cast flattens the 2D array row by row. ToList keeps the filter from running again
            // for each of Any, Min and Max.
            IEnumerable<double> numbers = this.values.Cast<double>().Where(value => !double.IsNaN(value)).ToList();
            this.Minimum = numbers.Any() ? numbers.Min() : double.NaN;
            this.Maximum = numbers.Any() ? numbers.Max() : double.NaN;
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Rebuild();
        }

        /// <summary>
        /// A change of a group member moves the item to another cell, so the table is rebuilt; a change
        /// of the value updates the cell and reports it.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string name = e.PropertyName ?? string.Empty;
            // An empty property name signals that every property may have changed, so the whole
            // table is rebuilt.
            if (name.Length == 0 || IsOnPath(this.RowGroupPath, name) || IsOnPath(this.ColumnGroupPath, name))
            {
                this.Rebuild();
                return;
            }

            if (!IsOnPath(this.ValuePath, name))
            {
                return;
            }

            int row = this.rowCategories.IndexOf(ReadPath(sender, this.RowGroupPath));
            int column = this.columnCategories.IndexOf(ReadPath(sender, this.ColumnGroupPath));
            // The cell must still hold this exact instance. An item whose cell was taken by a
            // later item with the same pair, or whose categories cannot be found, is ignored.
            if (row < 0 || column < 0 || this.items[row, column] != sender)
            {
                return;
            }

            this.values[row, column] = this.ReadValue(sender);
            // The range is recalculated over all cells because the changed cell may have been the
            // old minimum or maximum.
            this.UpdateRange();
            var handler = this.ValueChanged;
            if (handler != null)
            {
                handler(this, new ValueChangedEventArgs(row, column, this.values[row, column]));
            }
        }

        private static bool IsOnPath(string path, string propertyName)
        {
            // Only the first path segment is compared, because the item raising the event owns
            // only that property. For path "Sales.Total", a change of "Sales" matches, while a
            // change of Total on the nested object is never seen here.
            return !string.IsNullOrEmpty(path) && path.Split('.')[0] == propertyName;
        }
    }
}
