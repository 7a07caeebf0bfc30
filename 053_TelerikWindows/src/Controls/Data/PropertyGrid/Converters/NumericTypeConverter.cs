/*
 * Converts a bound value in both directions to the Type passed as the converter parameter. A null
 * value, or one that cannot be converted, is handed back unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid.Converters
{
    public class NumericTypeConverter : IValueConverter
    {
        // the parameter is the target type

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result;

            if (value != null)
            {
                try
                {
                    // targetType and culture are ignored, and a null format provider is passed.
                    // For example, with parameter typeof(int) the string "12" becomes the int 12.
                    result = System.Convert.ChangeType(value, parameter as Type, null);
                }
                catch
                {
                    // Any failure returns the input unchanged, so "abc" stays "abc". This includes
                    // a parameter that is not a Type, since the cast then yields null.
                    result = value;
                }
            }
            else
            {
                return value;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            object result;

            if (value != null)
            {
                try
                {
                    // Same conversion as Convert, keyed only on the parameter.
                    result = System.Convert.ChangeType(value, parameter as Type, null);
                }
                catch
                {
                    result = value;
                }
            }
            else
            {
                return value;
            }

            return result;
        }
    }
}
