// Stand-in for the control core's image export (Telerik.Windows.Media.Imaging): an element rendered into an
// encoded image at a given resolution.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Media.Imaging
{
    public static class ExportExtensions
    {
        /// <summary>
        /// Renders the element at its rendered size and the given dots per inch, adds the picture to the
        /// encoder as its one frame and writes it to the stream.
        /// </summary>
        public static void ExportToImage(this FrameworkElement element, Stream stream, double dpiX, double dpiY, BitmapEncoder encoder)
        {
            var width = (int)Math.Ceiling(element.ActualWidth * dpiX / 96);
            var height = (int)Math.Ceiling(element.ActualHeight * dpiY / 96);
            var bitmap = new RenderTargetBitmap(Math.Max(width, 1), Math.Max(height, 1), dpiX, dpiY, PixelFormats.Pbgra32);
            bitmap.Render(element);
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
