/*
 * Decodes, resizes and validates raster images with WPF imaging. Resize reads the first frame of
 * the input, scales it with ResizeFrame and re-encodes it as PNG, so the output is PNG whatever
 * the input format was. GetImageDimensions rewinds seekable streams after decoding so the caller
 * can read the same stream again. ValidateSize and ValidateDimensions check a byte count and
 * minimum square dimensions against the constants declared here.
 */
namespace Telerik.BlackDragon.Common.Windows
{
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.IO;

    public static class ImageHelper
    {
        public const int MinIconImageSize = 768;

        public const int MinSplashScreenImageSize = 2732;

        //Constants used in app edit
        public const string InvalidFileSizeMessageFormat = "The provided image does not meet the maximum size requirements. The image must not exceed {0}MB.";
        public const string InvalidImageDimensionsMessageFormat = "The provided image does not meet the minimum dimensions requirements. The image must be at least {0}x{0} pixels.";

        private static readonly int mbConvertFactor = 1024 * 1024;

        public static readonly string[] ImageExtensions = new string[] { "png", "jpeg", "jpg", "bmp" };

        public static IFileContents Resize(IFileContents image, Size newSize)
        {
            using (var imageStream = image.OpenRead())
            {
                // The decoder is created without caching, so pixels can still be read from the
                // source stream; nesting this using inside the stream's using keeps that stream
                // open until encoding finishes.
                using (var result = ResizeCore(imageStream, newSize))
                {
                    return FileContents.FromByteArray(result.ToArray());
                }
            }
        }

        public static BitmapFrame ResizeFrame(this BitmapSource source, Size resizeTo)
        {
            // Scale factors are computed per axis as target size over source pixels, so the aspect
            // ratio is not kept; e.g. 1536x1024 resized to 768x768 gives 0.5 and 0.75.
            var scaleX = resizeTo.Width / source.PixelWidth;
            var scaleY = resizeTo.Height / source.PixelHeight;

            var scaleTransform = new ScaleTransform(scaleX, scaleY, 0, 0);
            var resized = new TransformedBitmap(source, scaleTransform);

            return BitmapFrame.Create(resized);
        }

        public static Size GetImageDimensions(Stream image)
        {
            var frame = GetFirstBitmapFrame(image);

            //#39889 Reset starting position in order to read the stream again from the beginning.
            if (image.CanSeek)
            {
                image.Seek(0, SeekOrigin.Begin);
            }

            return new System.Windows.Size(frame.PixelWidth, frame.PixelHeight);
        }

        public static bool ValidateSize(long imageSizeBytes, int maxAllowedSizeMB)
        {
            // The cast to long keeps the product from overflowing int for large limits; a file of
            // exactly the limit, e.g. 2097152 bytes for 2 MB, passes.
            var result = imageSizeBytes <= (long)maxAllowedSizeMB * mbConvertFactor;
            return result;
        }

        public static bool ValidateDimensions(Size dimensions, ImageType imageType)
        {
            // Both sides must reach the minimum for the given type; any other ImageType value
            // yields false.
            var result = (imageType == ImageType.Icon && dimensions.Height >= MinIconImageSize && dimensions.Width >= MinIconImageSize)
                        || (imageType == ImageType.SplashScreen && dimensions.Height >= MinSplashScreenImageSize && dimensions.Width >= MinSplashScreenImageSize);

            return result;
        }

        private static MemoryStream ResizeCore(Stream image, Size resizeTo)
        {
            var frame = GetFirstBitmapFrame(image);
            var resizedFrame = ResizeFrame(frame, resizeTo);

            return ConvertToPng(resizedFrame);
        }

        private static BitmapFrame GetFirstBitmapFrame(Stream image)
        {
            var srcDecoder = BitmapDecoder.Create(image, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
            // Only the first frame is used, so extra frames of multi-frame formats are ignored.
            return srcDecoder.Frames[0];
        }

        private static MemoryStream ConvertToPng(BitmapFrame target)
        {
            var result = new MemoryStream();

            var encoder = new PngBitmapEncoder
            {
                Frames = { target }
            };
            // The stream is left positioned at its end; Resize reads it with ToArray, which
            // ignores position, and disposes it.
            encoder.Save(result);

            return result;
        }
    }
}
