using System;
using System.Globalization;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The default converter of cell bindings: values pass through as they are, and edited values
    /// are converted back to the type of the bound property (an empty text clears a nullable one).
    /// </summary>
    public class GridViewValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string && string.IsNullOrEmpty((string)value) && targetType != typeof(string) && (!targetType.IsValueType || targetType.IsNullableType()))
            {
                return null;
            }

            object result;
            return value.TryConvert(targetType, out result) ? result : Binding.DoNothing;
        }
    }
}
