namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Telerik.Windows.Data;

    /// <summary>
    /// Converter used to localize values from the <see cref="FilterCompositionLogicalOperator"/> enum
    /// </summary>
    public class FilterCompositionLogicalOperatorConverter : IValueConverter
    {
        /// <summary>
        /// Modifies the source data before passing it to the target for display in the UI.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.
        /// If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Boxed uint values are accepted and cast to the enum; any other type, including null,
            // is shown as And.
            var filterOperator = value is FilterCompositionLogicalOperator ? (FilterCompositionLogicalOperator)value : (value is uint ? (FilterCompositionLogicalOperator)(uint)value : FilterCompositionLogicalOperator.And);

            return GetLocalizedValue(filterOperator);
        }

        /// <summary>
        /// Modifies the target data before passing it to the source object.  This method is called only in TwoWay bindings.
        /// </summary>
        /// <param name="value">The target data being passed to the source.</param>
        /// <param name="targetType">The type of the binding source property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.
        /// If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display only; the localized text cannot be mapped back to the enum.
            throw new NotSupportedException();
        }

        private static string GetLocalizedValue(FilterCompositionLogicalOperator filterOperator)
        {
            // The key is the prefix plus the enum name, for example Or gives "GridViewFilterOr";
            // an undefined numeric value yields its digits in the key instead.
            var localizationKey = String.Format("GridViewFilter{0}", filterOperator);

            return LocalizationManager.GetString(localizationKey);
        }
    }
}
