using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    /// <summary>
    /// Turns a link (a built package's LiveSync link, a companion app's address) into the address of
    /// its QR code image; no link gives no image.
    /// </summary>
    public class QRCodeImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var link = value as string;
            return string.IsNullOrEmpty(link) ? null : BuildWizardConstants.QRCodeGeneratorUri + Uri.EscapeDataString(link);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
