namespace Telerik.Windows.Controls.Data.DataFilter
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using Telerik.Windows.Data;

    /// <summary>
    /// Converter for logical operator to checked converter.
    /// </summary>
    public class LogicalOperatorToCheckedConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source. For converting the FilterCompositionLogicalOperator. AND (0) is checked. OR (1) is unchecked (not checked).</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A Boolean value indicating whether the current composition operator is FilterCompositionLogicalOperator.And.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast unboxes without a check, so a null or a non-enum value throws instead of
            // returning false.
            return (FilterCompositionLogicalOperator)value == FilterCompositionLogicalOperator.And;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.
        /// If the method returns null, the valid null value is used.
        /// A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value, and that the binding will use the
        /// <see cref="P:System.Windows.Data.BindingBase.FallbackValue" />
        ///  if it is available, or else will use the default value.
        /// A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any true maps to And and false to Or; a null value throws on the unboxing cast.
            return (bool)value ? FilterCompositionLogicalOperator.And : FilterCompositionLogicalOperator.Or;
        }
    }
}
