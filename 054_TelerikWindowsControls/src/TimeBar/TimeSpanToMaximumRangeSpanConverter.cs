using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.Windows.Controls.TimeBar
{
	/// <summary>
	/// Converts TimeSpan to double where positive infinity denotes no max range and value denotes ticks.
	/// </summary>
	[ValueConversion(typeof(TimeSpan), typeof(double))]
    public class TimeSpanToMaximumRangeSpanConverter : IValueConverter
    {
		/// <summary>
		/// Tries to convert the source value according to <see cref="TimeBarBase.MaxZoomRange"/> property.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="targetType">Target param is not used.</param>
		/// <param name="parameter">Parameter is not used.</param>
		/// <param name="culture">The culture is not used.</param>
		/// <returns>The converted value as double.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			if (value is TimeSpan)
			{
				TimeSpan timeSpan = (TimeSpan)value;
				// A zero span means no maximum zoom, so it maps to positive infinity rather than
				// to 0 ticks.
				if (timeSpan == TimeSpan.Zero)
				{
					return Double.PositiveInfinity;
				}

				// Any other span becomes its tick count, e.g. one second gives 10,000,000.
				return (double)timeSpan.Ticks;
			}

			// Non-TimeSpan input yields null instead of throwing.
			return null;
        }

		/// <summary>
		/// Converts the value back.
		/// </summary>
		/// <param name="value">The value to convert back.</param>
		/// <param name="targetType">The target type.</param>
		/// <param name="parameter">The parameter param is not used.</param>
		/// <param name="culture">The culture is not used.</param>
		/// <returns>The converted value back to <see cref="TimeSpan"/> object.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// Converts back only when a TimeSpan is wanted and the value is a double; anything
			// else returns null.
			if (targetType == typeof(TimeSpan) && value is double)
			{
				double dValue = (double)value;
				if (Double.IsPositiveInfinity(dValue))
				{
					// Timespan.Zero denotes no max range in the area of TimeBar
					return TimeSpan.Zero;
				}

				// Convert.ToInt64 rounds the double to the nearest tick.
				return new TimeSpan(System.Convert.ToInt64(dValue));
			}

			return null;
        }
    }
}
