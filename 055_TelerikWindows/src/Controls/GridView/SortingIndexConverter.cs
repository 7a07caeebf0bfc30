/*
 * One-way converter from a zero-based index to a one-based label: a negative value gives an empty
 * string, and 2 gives "3". The value must be a boxed int, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class SortingIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)value < 0)
            {
                return string.Empty;
            }

            return ((int)value + 1).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
