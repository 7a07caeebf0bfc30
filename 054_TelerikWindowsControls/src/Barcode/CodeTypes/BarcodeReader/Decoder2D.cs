using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
    /// <summary>
    /// Reads a QR code from the image; the locating and decoding is done by the ZXing.Net package. A symbol read
    /// with its error correction is a full match (ClosestMatch 1); nothing read leaves the text empty and the match 0.
    /// </summary>
    internal class Decoder2D : DecoderBase
    {
        internal Decoder2D(BitmapSource imageSource)
        {
            this.ImageSource = imageSource;
            this.DecodedString = string.Empty;
            if (imageSource == null)
            {
                return;
            }

            var image = new FormatConvertedBitmap(imageSource, PixelFormats.Bgra32, null, 0);
            int stride = image.PixelWidth * 4;
            var pixels = new byte[stride * image.PixelHeight];
            image.CopyPixels(pixels, stride, 0);
            var luminance = new RGBLuminanceSource(pixels, image.PixelWidth, image.PixelHeight, RGBLuminanceSource.BitmapFormat.BGRA32);
            try
            {
                var result = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(luminance)), new Dictionary<DecodeHintType, object> { { DecodeHintType.TRY_HARDER, true } });
                if (result != null && !string.IsNullOrEmpty(result.Text))
                {
                    this.DecodedString = result.Text;
                    this.ClosestMatch = 1;
                }
            }
            catch (ReaderException)
            {
            }
        }
    }
}
