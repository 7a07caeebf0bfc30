using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader {
    /// <summary>
    /// Provides functionality for the decoding of barcodes in a bitmap image.
    /// </summary>
    internal class DecoderBase {
        private BitmapSource imageSource;

        private string encodedData;

        private long originalColor;

        /// <summary>
        /// Gets or sets the encoded data.
        /// </summary>
        internal string EncodedData {
            get {
                return this.encodedData;
            }

            set {
                this.encodedData = value;
            }
        }

        /// <summary>
        /// Gets or sets the bitmap image to decode.
        /// </summary>
        internal BitmapSource ImageSource {
            get {
                return this.imageSource;
            }

            set {
                this.imageSource = value;
            }
        }

        /// <summary>
        /// Gets the decoded barcode data.
        /// </summary>
        internal string DecodedString {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the closest match to one of the supported barcodes.
        /// </summary>
        internal double ClosestMatch {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the color of the current pixel.
        /// </summary>
        internal long OriginalColorCurrentPixel {
            get {
                return this.originalColor;
            }

            set {
                this.originalColor = value;
            }
        }

        /// <summary>
        /// Indetifyes whether the pixel is light or dark.
        /// </summary>
        /// <param name="rgbInt">The color as a long int</param>
        /// <returns>True if the pixel color is light</returns>
        internal static bool IsPixelLight(long rgbInt) {
            // Splits the value as packed ARGB: alpha in bits 24 to 31, then red, green and blue.
            Color pixelColor = new Color();
            pixelColor.R = (byte)((rgbInt >> 16) & 0xFF);
            pixelColor.G = (byte)((rgbInt >> 8) & 0xFF);
            pixelColor.B = (byte)(rgbInt & 0xFF);
            pixelColor.A = (byte)((rgbInt >> 24) & 0xFF);

            // Pixels with alpha below 247 count as light, whatever their color, so transparent
            // background reads as a space.
            if (pixelColor.A < 247) {
                return true;
            }

            // The sum of red, green and blue ranges from 0 to 765; anything under 400 counts as a
            // dark bar. For example, mid grey 128,128,128 sums to 384 and counts as dark.
            if (pixelColor.R + pixelColor.G + pixelColor.B < 400) {
                return false;
            }

            return true;
        }
    }
}
