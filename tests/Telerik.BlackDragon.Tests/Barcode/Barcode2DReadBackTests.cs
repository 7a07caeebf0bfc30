/*
 * Checks QR symbols from QRClassLibrary by drawing each one's module matrix into a BGRA pixel
 * buffer and decoding it with ZXing.Net's QRCodeReader. ReadBack returns the decoded error
 * correction level and text joined by a space, so one assertion covers both.
 */
using QRClassLibrary;
using QRClassLibrary.Modes;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Telerik.BlackDragon.Tests.Barcode
{
    /// <summary>The QR symbols 054 encodes, drawn into pixels and read back through ZXing.Net.</summary>
    public class Barcode2DReadBackTests
    {
        [Fact]
        public void QrCodesReadBackInTheirModeAndLevel()
        {
            // Byte mode at level M for a URL with punctuation and a space; alphanumeric mode at
            // level Q for uppercase text with a space.
            Assert.Equal("M https://example.org/?q=read back", ReadBack(CodeMode.Byte, ErrorCorrectionLevel.M, "https://example.org/?q=read back"));
            Assert.Equal("Q HELLO WORLD", ReadBack(CodeMode.Alphanumeric, ErrorCorrectionLevel.Q, "HELLO WORLD"));
        }

        /// <summary>The level and text that ZXing reads from the symbol 054 encodes.</summary>
        private static string ReadBack(CodeMode mode, ErrorCorrectionLevel level, string text)
        {
            // Built with no ECI and no FNC1 mode before the text is encoded.
            var code = new QRCode(mode, 0, level, ECIMode.None, FNC1Mode.None, string.Empty);
            code.EncodeData(text);
            int width, height;
            // Four pixels per module.
            var pixels = Draw(code.BinaryMatrix, 4, out width, out height);

            var result = new QRCodeReader().decode(Bitmap(pixels, width, height));

            // The level's string form is its letter, as the expected values show.
            return result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL] + " " + result.Text;
        }

        private static BinaryBitmap Bitmap(byte[] pixels, int width, int height)
        {
            // RGBLuminanceSource reads four bytes per pixel in BGRA order, and HybridBinarizer
            // turns luminance back into black and white.
            return new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.BGRA32)));
        }

        /// <summary>Black modules on white, each cell x cell pixels, with a white border of four cells.</summary>
        private static byte[] Draw(bool[,] modules, int cell, out int width, out int height)
        {
            int rows = modules.GetLength(0), columns = modules.GetLength(1);
            // Four quiet cells on each side add eight per dimension: a 21 by 21 matrix at cell 4
            // gives (21 + 8) * 4 = 116 pixels a side.
            width = (columns + 8) * cell;
            height = (rows + 8) * cell;
            var pixels = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Maps a pixel to its module, shifted by the border: at cell 4, x = 10 gives
                    // 10 / 4 - 4 = -2, outside the matrix, so that pixel stays white.
                    int row = (y / cell) - 4, column = (x / cell) - 4;
                    bool dark = row >= 0 && row < rows && column >= 0 && column < columns && modules[row, column];
                    byte value = dark ? (byte)0 : (byte)255;
                    // Four bytes per pixel in row order; blue, green and red share one value and
                    // alpha is fully opaque.
                    int i = ((y * width) + x) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = value;
                    pixels[i + 3] = 255;
                }
            }

            return pixels;
        }
    }
}
