/*
 * Binding converter that yields true for any GroupExpandMode other than None, and false for None,
 * for null or for a value of another type; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Timeline
{
    public class GroupExpandModeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is GroupExpandMode && (GroupExpandMode)value != GroupExpandMode.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
