using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// A converter that can be used in user editors.
    /// </summary>
    public class FilterMemberToEnabledConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts from the <see cref="SimpleFilterViewModel.Member"/>
        /// property to a boolean value indicating whether the property has a non-empty value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <c>null</c>, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a non-empty string gives true; null and values that are not strings give false.
            string member = value as string;
            if (member != null)
            {
                return !string.IsNullOrEmpty(member);
            }

            return false;
        }

        /// <summary>
        /// Converts back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; any two-way binding that calls this throws NotImplementedException.
            throw new NotImplementedException();
        }

        #endregion
    }
}
