namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// A source that shows one image for the whole map at a zoom level.
    /// </summary>
    public abstract class ImageMapSource : MapSourceBase
    {
        /// <summary>Raised when the image must be fetched again.</summary>
        public event EventHandler ImageSourceChanged;

        /// <summary>Gets a blank (transparent) image of the given size, shown where the image failed.</summary>
        public ImageSource GetEmptyImage(UIElement element, Size size)
        {
            int width = double.IsNaN(size.Width) || size.Width < 1 ? 1 : (int)size.Width;
            int height = double.IsNaN(size.Height) || size.Height < 1 ? 1 : (int)size.Height;
            return new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
        }

        /// <summary>Gets the image for a zoom level.</summary>
        protected internal abstract ImageSource GetImageSource(int zoomLevel);

        protected void RaiseImageSourceChanged()
        {
            EventHandler handler = this.ImageSourceChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
