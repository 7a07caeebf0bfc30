using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Converter class which gets a position enumeration value and returns the Grid column index in which the cell should be positioned.
    /// </summary>
    public class PositionToGridColumnConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified position to a grid column index.
        /// </summary>
        /// <param name="value">The position to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The incex of the grid column where the cell should be positioned</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unboxing cast, so a null or a value of another type throws instead of falling
            // back to a default column.
            HeatMapRowLabelsPanelPosition position = (HeatMapRowLabelsPanelPosition)value;
            // Right maps to column 2 and every other position to column 0, so the layout grid must
            // define at least three columns with the cells in the middle one.
            int columnIndex = position == HeatMapRowLabelsPanelPosition.Right ? 2 : 0;
            return columnIndex;
        }

        /// <summary>
        /// Not supported operation.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; a TwoWay binding through this converter throws
            // when the target pushes a value back.
            throw new NotImplementedException();
        }
    }
}
