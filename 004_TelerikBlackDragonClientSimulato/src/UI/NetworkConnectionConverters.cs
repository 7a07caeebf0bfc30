namespace Telerik.BlackDragon.Client.Simulator.UI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using Telerik.BlackDragon.Client.Simulator.Services;

    /// <summary>
    /// The image of a network connection type: the network icon while the device has a connection, none without.
    /// </summary>
    public class StateToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsConnected(value) ? new BitmapImage(new Uri("pack://application:,,,/Assets/network-connections.ico")) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static bool IsConnected(object value)
        {
            return value is NetworkConnectionType && (NetworkConnectionType)value != NetworkConnectionType.None;
        }
    }

    /// <summary>
    /// Shows the network image only while the device has a connection.
    /// </summary>
    public class StateToImageVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StateToImageConverter.IsConnected(value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
