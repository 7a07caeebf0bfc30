/*
 * Maps a control panel item's button tooltip to a visibility: null collapses the target and any
 * other value shows it. Only the forward direction is supported, and converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class ControlPanelItemButtonTooltipToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
