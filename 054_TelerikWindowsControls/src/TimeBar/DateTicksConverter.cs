using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Converts a <see cref="DateTime"/> object to long.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(long))]
    public class DateTicksConverter : IValueConverter
    {
        ///<summary>
        ///Converts a value. 
        ///</summary>
        ///<returns>
        ///A converted value. If the method returns null, the valid null value is used.
        ///</returns>
        ///
        ///<param name="value">The value produced by the binding source.</param>
        ///<param name="targetType">The type of the binding target property.</param>
        ///<param name="parameter">The converter parameter to use.</param>
        ///<param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a DateTime, including null, gives null rather than an exception.
            if (value is DateTime)
            {
                return ((DateTime)value).Ticks;
            }

            return null;
        }
        ///<summary>
        ///Converts a value. 
        ///</summary>
        ///<returns>
        ///A converted value. If the method returns null, the valid null value is used.
        ///</returns>
        ///
        ///<param name="value">The value that is produced by the binding target.</param>
        ///<param name="targetType">The type to convert to.</param>
        ///<param name="parameter">The converter parameter to use.</param>
        ///<param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(DateTime))
            {
                // The value must be convertible to Int64 ticks within the DateTime range;
                // otherwise Convert or the DateTime constructor throws.
                return new DateTime(System.Convert.ToInt64(value));
            }

            return null;
        }
    }
}
