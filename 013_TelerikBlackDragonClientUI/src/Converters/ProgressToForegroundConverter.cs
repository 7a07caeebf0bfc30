/*
 * Picks a foreground brush from a progress value. The active brush is used only while progress is
 * strictly between 0 and 1, and the inactive brush is used otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    public class ProgressToForegroundConverter : IValueConverter
    {
        public Brush ActiveProgressBrush { get; set; }

        public Brush InactiveProgressBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var progressValue = value as double?;

            // A non-double value makes progressValue null, so both comparisons are false and the
            // inactive brush wins. For example, 0 or 1.0 gives inactive, while 0.5 gives active.
            if (value == null ||
                !(progressValue > 0) ||
                !(progressValue < 1))
            {
                return this.InactiveProgressBrush;
            }

            return this.ActiveProgressBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
