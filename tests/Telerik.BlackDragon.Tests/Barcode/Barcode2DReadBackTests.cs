using System.Collections.Generic;
using PDF417ClassLibrary;
using QRClassLibrary;
using QRClassLibrary.Modes;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.QrCode;

namespace Telerik.BlackDragon.Tests.Barcode
{
    /// <summary>The 2D symbols the barcode controls draw, drawn into pixels and read back through ZXing.Net.</summary>
    public class Barcode2DReadBackTests
    {
        [Fact]
        public void Pdf417MatrixReadsBackInTheAskedColumns()
        {
            var encoder = new PDF417Encoder();

            encoder.PopulateMatrix("PDF417 via RadBarcodePDF417 1234567890", 2, EncodingMode.Auto, 4, 2);

            Assert.Equal(((4 + 4) * 17) + 1, encoder.TotalColumns);
            int width, height;
            var pixels = Draw(encoder.DataMatrix, 2, 6, out width, out height);
            var result = new PDF417Reader().decode(Bitmap(pixels, width, height), new Dictionary<DecodeHintType, object> { { DecodeHintType.PURE_BARCODE, true } });
            Assert.Equal("PDF417 via RadBarcodePDF417 1234567890", result.Text);
        }

        [Fact]
        public void QrCodeReadsBack()
        {
            var code = new QRCode(CodeMode.Byte, 0, ErrorCorrectionLevel.M, ECIMode.None, FNC1Mode.None, string.Empty);
            code.EncodeData("https://example.org/?q=read back");
            int width, height;
            var pixels = Draw(code.BinaryMatrix, 4, 4, out width, out height);

            var result = new QRCodeReader().decode(Bitmap(pixels, width, height));

            Assert.Equal("https://example.org/?q=read back", result.Text);
        }

        private static BinaryBitmap Bitmap(byte[] pixels, int width, int height)
        {
            return new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.BGRA32)));
        }

        /// <summary>Black modules on white, each cellWidth x cellHeight pixels, with a white border of four cells.</summary>
        private static byte[] Draw(bool[,] modules, int cellWidth, int cellHeight, out int width, out int height)
        {
            int rows = modules.GetLength(0), columns = modules.GetLength(1);
            width = (columns + 8) * cellWidth;
            height = (rows + 8) * cellHeight;
            var pixels = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int row = (y / cellHeight) - 4, column = (x / cellWidth) - 4;
                    bool dark = row >= 0 && row < rows && column >= 0 && column < columns && modules[row, column];
                    byte value = dark ? (byte)0 : (byte)255;
                    int i = ((y * width) + x) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = value;
                    pixels[i + 3] = 255;
                }
            }

            return pixels;
        }
    }
}
