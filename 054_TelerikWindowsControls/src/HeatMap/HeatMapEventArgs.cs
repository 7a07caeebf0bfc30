using System;
using System.Collections.Specialized;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Rows or columns of a heat map source were added, removed or replaced.
    /// </summary>
    internal class TableChangedEventArgs : EventArgs
    {
        public TableChangedEventArgs(NotifyCollectionChangedAction action, int startIndex, int affectedElementsCount)
        {
            this.Action = action;
            this.StartIndex = startIndex;
            this.AffectedElementsCount = affectedElementsCount;
        }

        public NotifyCollectionChangedAction Action { get; private set; }

        public int StartIndex { get; private set; }

        public int AffectedElementsCount { get; private set; }
    }

    /// <summary>
    /// The header of a row of a heat map source changed.
    /// </summary>
    internal class HeaderChangedEventArgs : EventArgs
    {
        public HeaderChangedEventArgs(int index)
        {
            this.Index = index;
        }

        public int Index { get; private set; }
    }

    /// <summary>
    /// The value of a cell of a heat map source changed.
    /// </summary>
    internal class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(int rowIndex, int columnIndex, double newValue)
        {
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
            this.NewValue = newValue;
        }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }

        public double NewValue { get; private set; }
    }

    /// <summary>
    /// The value of a cached cell changed; carries the value the cache held before.
    /// </summary>
    internal class CachedValueChangedEventArgs : ValueChangedEventArgs
    {
        public CachedValueChangedEventArgs(int rowIndex, int columnIndex, double newValue, double oldValue)
            : base(rowIndex, columnIndex, newValue)
        {
            this.OldValue = oldValue;
        }

        public double OldValue { get; private set; }
    }

    /// <summary>
    /// The color of a cell of a heat map source changed.
    /// </summary>
    internal class ColorChangedEventArgs : EventArgs
    {
        public ColorChangedEventArgs(int rowIndex, int columnIndex, int newColor)
        {
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
            this.NewColor = newColor;
        }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }

        public int NewColor { get; private set; }
    }

    /// <summary>
    /// A value of a data item of the projected view changed.
    /// </summary>
    internal class HeatMapItemValueChangedEventArgs : EventArgs
    {
        public HeatMapItemValueChangedEventArgs(int index, string valuePath)
        {
            this.Index = index;
            this.ValuePath = valuePath;
        }

        public int Index { get; private set; }

        public string ValuePath { get; private set; }
    }

    /// <summary>
    /// The header of a data item of the projected view changed.
    /// </summary>
    internal class HeatMapItemHeaderChangedEventArgs : EventArgs
    {
        public HeatMapItemHeaderChangedEventArgs(int index)
        {
            this.Index = index;
        }

        public int Index { get; private set; }
    }

    /// <summary>
    /// The values of a heat map, by row and column.
    /// </summary>
    internal interface IHeatMapSource
    {
        int RowsCount { get; }

        int ColumnsCount { get; }

        double GetValue(int rowIndex, int columnIndex);

        object GetDataItem(int rowIndex, int columnIndex);
    }

    /// <summary>
    /// A heat map source built from members of the items, each member with its colorizer.
    /// </summary>
    internal interface IHeatMapMemberSource : IHeatMapSource
    {
        event EventHandler<TableChangedEventArgs> RowsChanged;

        event EventHandler<TableChangedEventArgs> ColumnsChanged;

        event EventHandler<ColorChangedEventArgs> ColorChanged;

        event EventHandler<HeaderChangedEventArgs> HeaderChanged;

        System.Collections.IEnumerable ItemsSource { get; set; }

        string HeaderPath { get; set; }

        int GetColor(int rowIndex, int columnIndex);

        void AddValuePathAndColorizer(string valuePath, HeatMapColorizer colorizer);

        void InsertValuePathAndColorizer(int index, string valuePath, HeatMapColorizer colorizer);

        void RemoveValuePathAndColorizer(int index);

        void ReplaceValuePathAndColorizer(int index, string valuePath, HeatMapColorizer colorizer);
    }

    /// <summary>
    /// A table of values read from a list of items: one row per item, one column per value path.
    /// </summary>
    internal interface ITableSource : IHeatMapSource
    {
        event EventHandler<ValueChangedEventArgs> ValueChanged;

        event EventHandler<HeaderChangedEventArgs> HeaderChanged;

        event EventHandler<TableChangedEventArgs> RowsChanged;

        event EventHandler<TableChangedEventArgs> ColumnsChanged;

        string HeaderPath { get; set; }

        System.Collections.IEnumerable ItemsSource { get; set; }

        object GetRowHeader(int index);
    }
}
