namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Converts the double horizontalOffset to a Geometry.
    /// Used for performance reasons.
    /// </summary>
    public class OffsetToClipConverter : IValueConverter
    {
        /// <summary>
        /// Converts double value to Geometry.
        /// </summary>
        /// <param name="value">The horizontal offset.</param>
        /// <param name="targetType">Is ignored.</param>
        /// <param name="parameter">Is ignored.</param>
        /// <param name="culture">Is ignored.</param>
        /// <returns>New RectangleGeometry created with rect (value, 0, 20000, 20000).</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With scaleX 1 the clip is a 20000 by 20000 square starting at the offset, e.g.
            // offset 35 gives Rect(35, 0, 20000, 20000).
            double scaleX = 1d;
            int size = 20000;

            // value must be a boxed double or the unbox cast throws.
            Rect rect = new Rect((double)value, 0, size / scaleX, size / scaleX);
            return new RectangleGeometry() { Rect = rect };
        }

        /// <summary>
        /// Returns the value unchanged.
        /// </summary>
        /// <param name="value">The value to return.</param>
        /// <param name="targetType">Is ignored.</param>
        /// <param name="parameter">Is ignored.</param>
        /// <param name="culture">Is ignored.</param>
        /// <returns>The passed value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The geometry is passed back unchanged.
            return value;
        }
    }
}
