/*
 * Turns a DateTime into a localized "time ago" caption, measured against the local clock at the
 * moment of conversion. Other values yield UnsetValue, and converting back also yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Telerik.BlackDragon.Client.UI.Properties;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    public class DateTimeToTimeAgoConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                // The difference is computed once per conversion and is not refreshed, so the
                // caption stays as it is until the binding re-evaluates.
                var time = DateTime.Now - (DateTime)value;

                // Days
                if (time.Days > 1)
                {
                    // Only the largest non-zero unit is shown. For example, 2 days 5 hours gives
                    // this caption with 2, and 1 day 23 hours gives the one-day caption, because
                    // the hour checks are never reached once Days is at least 1.
                    return string.Format(Resources.DaysAgoCaption, time.Days);
                }
                else if (time.Days == 1)
                {
                    return Resources.OneDayAgoCaption;
                }

                // Hours
                if (time.Hours > 1)
                {
                    return string.Format(Resources.HoursAgoCaption, time.Hours);
                }
                else if (time.Hours == 1)
                {
                    return Resources.OneHourAgoCaption;
                }

                // Minutes
                if (time.Minutes > 1)
                {
                    return string.Format(Resources.MinutesAgoCaption, time.Minutes);
                }
                else if (time.Minutes == 1)
                {
                    return Resources.OneMinuteAgoCaption;
                }

                // Seconds
                if (time.Seconds > 1)
                {
                    return string.Format(Resources.SecondsAgoCaption, time.Seconds);
                }
                else if (time.Seconds == 1)
                {
                    return Resources.OneSecondAgoCaption;
                }
                else
                {
                    // Reached when less than one second has passed. It is also reached for a
                    // future time, whose negative components fail every check above.
                    return Resources.RightNowCaption;
                }
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
