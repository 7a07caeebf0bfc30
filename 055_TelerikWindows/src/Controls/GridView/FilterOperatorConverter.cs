/*
 * Turns filter operator values into display text by looking up a localized string whose key is
 * built from the operator's name. It converts one way only.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a convertor that localizes the values of the <see cref="FilterOperator"/> enum.
    /// </summary>
    public class FilterOperatorConverter : IValueConverter
    {
        /// <summary>
        /// Accepts either the enum itself or a uint holding its value; anything else, including
        /// null, is shown as IsEqualTo.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FilterOperator newValue;

            if (value is FilterOperator)
            {
                newValue = (FilterOperator)value;
            }
            else if (value is uint)
            {
                // The uint is cast through int before it becomes the enum.
                newValue = (FilterOperator)(int)(uint)value;
            }
            else
            {
                newValue = FilterOperator.IsEqualTo;
            }

            return GetLocalizedValue(newValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back from display text is not supported.
            throw new NotSupportedException();
        }

        private static string GetLocalizedValue(FilterOperator filterOperator)
        {
            // The key is the prefix plus the enum name, so IsEqualTo looks up
            // "GridViewFilterIsEqualTo".
            string propName = string.Format("GridViewFilter{0}", filterOperator);
            return LocalizationManager.GetString(propName);
        }
    }
}
