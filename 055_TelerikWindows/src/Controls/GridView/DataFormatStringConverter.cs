/*
 * Formats a cell value with the bound column's DataFormatString in the given culture. It falls
 * back to "{0}" when there is no column or no format.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    internal class DataFormatStringConverter : IValueConverter
    {
        private readonly GridViewBoundColumnBase dataColumn;

        public DataFormatStringConverter(GridViewBoundColumnBase dataColumn)
        {
            this.dataColumn = dataColumn;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string format = "{0}";

            if (this.dataColumn != null && this.dataColumn.DataFormatString != null)
            {
                format = this.dataColumn.DataFormatString;
            }

            // For example, format "{0:N2}" and value 3.14159 under an en-US culture give "3.14".
            return string.Format(culture, format, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the value back unchanged; no parsing against the format takes place.
            return value;
        }
    }
}
