/*
 * Passes a non-empty string through unchanged and replaces null, empty or non-string values with
 * the converter parameter, such as a placeholder text. Converting back yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    public class EmptyStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            var valueAsString = value as string;
            return !string.IsNullOrEmpty(valueAsString) ? value : parameter;
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
