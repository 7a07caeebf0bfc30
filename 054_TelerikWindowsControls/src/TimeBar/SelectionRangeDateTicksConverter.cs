using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Converts SelectionRange&lt;DateTime&gt; to SelectionRange&lt;double&gt;.
    /// </summary>
    [ValueConversion(typeof(SelectionRange<DateTime>), typeof(SelectionRange<double>))]
    public class SelectionRangeDateTicksConverter : IValueConverter
    {
        /// <summary>
        /// Performs the actual conversion.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns>The conversion result.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a DateTime range gives UnsetValue, so the binding falls back to
            // its default.
            if (value is SelectionRange<DateTime>)
            {
                SelectionRange<DateTime> source = (SelectionRange<DateTime>)value;
                // Ticks become doubles, which lose precision for large tick values.
                double selectionStart = source.Start.Ticks;

                return new SelectionRange<double>(selectionStart, source.End.Ticks);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts the value back.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns>The conversion result.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The check looks only at targetType, so a value that is not a SelectionRange<double>
            // makes the cast throw.
            if (targetType == typeof(SelectionRange<DateTime>))
            {
                var source = (SelectionRange<double>)value;
                // ToDateTime clamps to the valid DateTime range, so out-of-range doubles still
                // convert.
                return new SelectionRange<DateTime>(source.Start.ToDateTime(), source.End.ToDateTime());
            }

            return DependencyProperty.UnsetValue;
        }
    }
}
