using System;
using System.Globalization;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// Converts between FilterOperator and the selected item of a filter operator selector.
    /// </summary>
    public class FilterOperatorToSelectedItemConverter : IValueConverter
    {
        /// <summary>
        /// Passes the operator through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// An operator selector with nothing selected maps back to IsEqualTo, so the bound operator
        /// never becomes null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return FilterOperator.IsEqualTo;
            }

            return value;
        }
    }
}
