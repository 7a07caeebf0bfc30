/*
 * One-way converter that collapses the element for a negative index and shows it for zero or more.
 * The value must be a boxed int, and ConvertBack throws.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class SortingIndexToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)value < 0)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
