/*
 * Multi-binding converter that turns a splash image path, a device definition and an orientation
 * into an image source. Non-WP8 devices get the file loaded directly. WP8 devices get a nine-patch
 * image stretched to the device's real size for that orientation, converted from a GDI bitmap to a
 * WPF bitmap source. Any missing input or failed nine-patch yields UnsetValue.
 */
namespace Telerik.BlackDragon.Client.Simulator.Converters
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Common.Windows;
    using Size = System.Windows.Size;

    internal class SplashScreenImageConverter : IMultiValueConverter
    {
        private const int ConvertorValuesCount = 3;

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three values are required, in the order path, device definition,
            // orientation.
            if (values.Length != ConvertorValuesCount)
            {
                return DependencyProperty.UnsetValue;
            }

            var imagePath = (string)values[0];
            var deviceDefinition = (ISimulatorDeviceDefinition)values[1];
            // These casts throw if a bound value has another type, and a null orientation cannot
            // be unboxed.
            var orientation = (Orientation)values[2];

            if(string.IsNullOrEmpty(imagePath) || deviceDefinition == null)
            {
                return DependencyProperty.UnsetValue;
            }

            if (deviceDefinition.DevicePlatform != DevicePlatform.WP8)
            {
                return LoadImage(imagePath);
            }

            var size = deviceDefinition.GetRealDeviceSizeForOrientation(orientation);
            var ninePatchResult = NinePatchImageHelper.GetNinePatchImage(imagePath, (int)size.Width, (int)size.Height);

            if (ninePatchResult.IsSucceeded)
            {
                // GetHbitmap creates an unmanaged GDI handle that the garbage collector does not
                // free, which is why DeleteObject is called explicitly in the finally block.
                var hBitmap = ninePatchResult.Image.GetHbitmap();
                try
                {
                    return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, System.IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight((int)size.Width, (int)size.Height));
                }
                finally
                {
                    DeleteObject(hBitmap);
                    ninePatchResult.Image.Dispose();
                }
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Conversion is one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }

        private static BitmapImage LoadImage(string imagePath)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(imagePath.ToString());
            // OnLoad reads the whole file during EndInit, and IgnoreImageCache skips any cached
            // copy, so a changed splash file on disk is picked up.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            image.EndInit();

            return image;
        }
    }
}
