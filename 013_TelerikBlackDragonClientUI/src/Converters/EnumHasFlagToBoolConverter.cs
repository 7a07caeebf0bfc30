/*
 * Binds separate flag toggles to one flags enum value. Convert reports whether the value has the
 * parameter flag and records the value as an int on this instance. ConvertBack sets or clears the
 * parameter's bits in that recorded int and rebuilds an enum of the target type, so it builds on
 * the value from the latest Convert call.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    /// <summary>
    /// Converts a flags <see cref="Enum"/> value to a boolean indicating if the <see cref="Enum"/> has the specified <see cref="Enum"/> flag.
    /// </summary>
    public class EnumHasFlagToBoolConverter : IValueConverter
    {
        int storedValue;
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum enumValue = value as Enum;
            Enum flag = parameter as Enum;

            if (enumValue != null && flag != null)
            {
                storedValue= (int)value;
                return enumValue.HasFlag(flag);
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && parameter is Enum)
            {
                int enumValue = (int)parameter;
                if ((bool)value)
                {
                    storedValue |= enumValue;
                }
                else
                {
                    // Clears only the parameter's bits. For example, a stored value of 5 and a
                    // flag of 4 give 5 & ~4 = 1.
                    storedValue &= ~enumValue;
                }

                return Enum.ToObject(targetType, storedValue);
            }

            return Binding.DoNothing;
        }

        #endregion
    }
}
