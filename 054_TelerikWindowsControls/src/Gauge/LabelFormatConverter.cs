/*
 * Turns a tick label's scale value into display text for a binding. The label itself comes in as
 * the converter parameter and supplies the format string and multiplier. The scaled number is
 * formatted with the binding culture, and falls back to its plain culture text if the format
 * string throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Gauge
{
    public class LabelFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var target = parameter as TickLabel;

            if (target == null)
            {
                return string.Empty;
            }

            var stringFormat = target.Format;
            var result = string.Empty;

            // A null value skips formatting, so the result stays an empty string.
            if (value != null)
            {
                double convertedValue = ((double)value) * target.Multiplier;

                try
                {
                    result = string.Format(culture, stringFormat, convertedValue);
                }
                catch // if the value is not an absolute value we can not format it in that way
                {
                    result = convertedValue.ToString(culture);
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
