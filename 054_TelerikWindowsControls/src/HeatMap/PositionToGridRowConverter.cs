using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Converter class which gets a position enumeration value and returns
    /// the Grid row index in which the cell should be positioned.
    /// </summary>
    public class PositionToGridRowConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified position to a grid row index.
        /// </summary>
        /// <param name="value">The position to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The incex of the grid row where the cell should be positioned</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unboxing cast, so a null or a value of another type throws instead of falling
            // back to a default row.
            HeatMapColumnLabelsPanelPosition position = (HeatMapColumnLabelsPanelPosition)value;
            // Bottom maps to row 2 and every other position to row 0, so the layout grid must
            // define at least three rows with the cells in the middle one.
            int rowIndex = position == HeatMapColumnLabelsPanelPosition.Bottom ? 2 : 0;
            return rowIndex;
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
