/*
 * Presents a horizontal cached colorized list source transposed, so its rows become columns here
 * and its columns become rows. Every read swaps the row and column indices before delegating, and
 * every change event from the wrapped source is re-raised with this object as sender, with row and
 * column notifications exchanged. Items source, header path and value path/colorizer edits pass
 * straight through, so this class keeps no data of its own.
 */
namespace Telerik.Windows.Controls.HeatMap
{
    using System;

    internal class VerticalCachedColorizedListSource : IHeatMapMemberSource, IHeatMapSource, IDisposable
    {
        /// <summary>
        /// Owned by this instance: created in the constructor, where all four of its change events
        /// are hooked, and disposed in Dispose.
        /// </summary>
        private HorizontalCachedColorizedListSource horizontalSource;

        public event EventHandler<TableChangedEventArgs> RowsChanged;

        public event EventHandler<TableChangedEventArgs> ColumnsChanged;

        public event EventHandler<ColorChangedEventArgs> ColorChanged;

        public event EventHandler<HeaderChangedEventArgs> HeaderChanged;

        public VerticalCachedColorizedListSource()
        {
            horizontalSource = new HorizontalCachedColorizedListSource();
            horizontalSource.RowsChanged += this.HorizontalSource_RowsChanged;
            horizontalSource.ColumnsChanged += this.HorizontalSource_ColumnsChanged;
            horizontalSource.ColorChanged += this.HorizontalSource_ColorChanged;
            horizontalSource.HeaderChanged += this.HorizontalSource_HeaderChanged;
        }

        /// <summary>
        /// Transposed count: a horizontal source with 3 rows and 5 columns yields RowsCount 5 and
        /// ColumnsCount 3.
        /// </summary>
        public int RowsCount
        {
            get
            {
                return horizontalSource.ColumnsCount;
            }
        }

        public int ColumnsCount
        {
            get
            {
                return horizontalSource.RowsCount;
            }
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get
            {
                return horizontalSource.ItemsSource;
            }
            set
            {
                horizontalSource.ItemsSource = value;
            }
        }

        public string HeaderPath
        {
            get
            {
                return horizontalSource.HeaderPath;
            }
            set
            {
                horizontalSource.HeaderPath = value;
            }
        }

        public double GetValue(int rowIndex, int columnIndex)
        {
            // Indices are swapped: cell (row 2, column 0) here reads horizontal cell (row 0,
            // column 2).
            return horizontalSource.GetValue(columnIndex, rowIndex);
        }

        public object GetDataItem(int rowIndex, int columnIndex)
        {
            return horizontalSource.GetDataItem(columnIndex, rowIndex);
        }

        public int GetColor(int rowIndex, int columnIndex)
        {
            return horizontalSource.GetColor(columnIndex, rowIndex);
        }

        /// <summary>
        /// Columns here are the wrapped source's rows, so the column header is its row header.
        /// </summary>
        public object GetColumnHeader(int index)
        {
            return horizontalSource.GetRowHeader(index);
        }

        public void Dispose()
        {
            horizontalSource.Dispose();
        }

        public void InsertValuePathAndColorizer(int index, string valuePath, HeatMapColorizer colorizer)
        {
            horizontalSource.InsertValuePathAndColorizer(index, valuePath, colorizer);
        }

        public void RemoveValuePathAndColorizer(int index)
        {
            horizontalSource.RemoveValuePathAndColorizer(index);
        }

        public void ReplaceValuePathAndColorizer(int index, string valuePath, HeatMapColorizer colorizer)
        {
            horizontalSource.ReplaceValuePathAndColorizer(index, valuePath, colorizer);
        }

        public void AddValuePathAndColorizer(string valuePath, HeatMapColorizer colorizer)
        {
            horizontalSource.AddValuePathAndColorizer(valuePath, colorizer);
        }

        /// <summary>
        /// A row change in the wrapped source is a column change here; action, start index and
        /// count are copied into new args so the sender and event kind match this source.
        /// </summary>
        private void HorizontalSource_RowsChanged(object sender, TableChangedEventArgs e)
        {
            if (ColumnsChanged != null)
            {
                ColumnsChanged(this, new TableChangedEventArgs(e.Action, e.StartIndex, e.AffectedElementsCount));
            }
        }

        private void HorizontalSource_ColumnsChanged(object sender, TableChangedEventArgs e)
        {
            if (RowsChanged != null)
            {
                RowsChanged(this, new TableChangedEventArgs(e.Action, e.StartIndex, e.AffectedElementsCount));
            }
        }

        private void HorizontalSource_ColorChanged(object sender, ColorChangedEventArgs e)
        {
            if (ColorChanged != null)
            {
                // Re-raised with this object as sender; the wrapped event's ColumnIndex is passed
                // first and its RowIndex second.
                ColorChanged(this, new ColorChangedEventArgs(e.ColumnIndex, e.RowIndex, e.NewColor));
            }
        }

        private void HorizontalSource_HeaderChanged(object sender, HeaderChangedEventArgs e)
        {
            if (HeaderChanged != null)
            {
                // The header index is copied unchanged into new args so the sender is this source.
                HeaderChanged(this, new HeaderChangedEventArgs(e.Index));
            }
        }
    }
}
