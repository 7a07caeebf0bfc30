/*
 * Converts a bound value to title case using the binding's culture, and only supports the one-way
 * direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Converters
{
    public class TitleCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;

            if (!string.IsNullOrEmpty(stringValue))
            {
                // The culture's TextInfo capitalizes the first letter of each word, so "plugin
                // settings" becomes "Plugin Settings", but words already written in all capitals
                // are left as they are.
                return culture.TextInfo.ToTitleCase(stringValue);
            }
            else
            {
                // Null, an empty string and any value that is not a string all show as an empty
                // string rather than null.
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
