using System;
using System.Dynamic;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// An IValueConverter instance that formats MapRange min/max/value using the format string specified as a ConverterParameter.
    /// </summary>
    public class MapLabelFormatConverter :  IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no string parameter the value is shown as is, through "{0}".
            string format = parameter as string;
            format = format ?? "{0}";
            string result = string.Empty;

            // A null value gives an empty string, never null.
            if (value != null)
            {
                try
                {
                    // An invalid format string throws FormatException here. It falls back to a
                    // plain culture-aware conversion, then to ToString.
                    result = string.Format(culture, format, value);
                }
                catch
                {
                    try
                    {
                        result = System.Convert.ToString(value, culture);
                    }
                    catch
                    {
                        result = value.ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Labels are display only, so the value passes back unchanged.
            return value;
        }
    }
}
