using System.Windows.Media;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents information about a single heat map cell. It is used for displaying a tooltip for the <see cref="RadHeatMap"/> control.
    /// </summary>
    public class HeatMapCellDataPoint
    {
        /// <summary>
        /// The constructor is internal, so only this assembly creates data points and user code
        /// reads them for tooltip display; every property has a private setter, so a point never
        /// changes after it is built.
        /// </summary>
        internal HeatMapCellDataPoint(int rowIndex, int columnIndex, double value, Color color, object dataItem)
        {
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
            this.Value = value;
            this.Color = color;
            this.DataItem = dataItem;
        }

        /// <summary>
        /// Gets the row index of the heat map cell.
        /// </summary>
        public int RowIndex { get; private set; }

        /// <summary>
        /// Gets the column index of the heat map cell.
        /// </summary>
        public int ColumnIndex { get; private set; }

        /// <summary>
        /// Gets the <see cref="DataItem"/> of this point.
        /// </summary>
        public object DataItem { get; private set; }

        /// <summary>
        /// Gets the value fo this point.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Gets the color of this point.
        /// </summary>
        public Color Color { get; private set; }
    } 
}
