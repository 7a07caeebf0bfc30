/*
 * Turns a point into a margin that puts an element's top-left corner 16 units to the left of and
 * above that point; the point (100, 50) gives a left of 84 and a top of 34. Conversion is one-way.
 */
namespace Telerik.BlackDragon.Client.Simulator.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    internal class TouchCursorMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var point = (Point)value;
            return new Thickness(point.X - 16, point.Y - 16, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
