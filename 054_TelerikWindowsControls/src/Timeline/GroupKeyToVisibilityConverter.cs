/*
 * Binding converter that shows an element only when the bound value is non-null and collapses it
 * otherwise; converting back is not supported by this one-way converter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Timeline
{
    public class GroupKeyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
