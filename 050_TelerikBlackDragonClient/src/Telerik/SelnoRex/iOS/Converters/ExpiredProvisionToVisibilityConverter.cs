/*
 * Maps a Provision to Visible once its expiration date is at or before the current local time.
 * Anything else gives Collapsed, including null or non-Provision values. Conversion back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Telerik.BlackDragon.Client.Mobile.iOS;

namespace Telerik.SelnoRex.iOS.Converters
{
    public class ExpiredProvisionToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var provision = value as Provision;
            // Equality already counts as expired, e.g. ExpirationDate equal to DateTime.Now gives
            // Visible.
            if (provision != null && provision.ExpirationDate <= DateTime.Now)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
