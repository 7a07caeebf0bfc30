using System.Collections.Generic;
using System.Linq;
using QRClassLibrary;
using QRClassLibrary.Modes;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataVisualization
{
    public class QRCodeTests
    {
        /// <summary>
        /// "HELLO WORLD" at level Q is the textbook version 1 symbol: reading the modules back
        /// (format bits, unmasking, zigzag order) gives its known data and error correction codewords.
        /// </summary>
        [Fact]
        public void HelloWorldAtLevelQReadsBackAsTheKnownCodewords()
        {
            var code = new QRCode(CodeMode.Alphanumeric, 0, ErrorCorrectionLevel.Q, ECIMode.None, FNC1Mode.None, string.Empty);

            code.EncodeData("HELLO WORLD");

            Assert.Equal(1, code.Version);
            Assert.Equal(21 + 8, code.BinaryMatrix.GetLength(0));
            int size = code.VersionDimension;
            bool[,] m = new bool[size, size];
            for (int r = 0; r < size; r++)
            {
                for (int c = 0; c < size; c++)
                {
                    m[r, c] = code.BinaryMatrix[r + 4, c + 4];
                }
            }

            // Format bits 14..9 run along row 8 from column 0; bits 8, 7 and 6 turn the corner.
            int format = 0;
            foreach (var cell in new[] { (8, 0), (8, 1), (8, 2), (8, 3), (8, 4), (8, 5), (8, 7), (8, 8), (7, 8), (5, 8), (4, 8), (3, 8), (2, 8), (1, 8), (0, 8) })
            {
                format = (format << 1) | (m[cell.Item1, cell.Item2] ? 1 : 0);
            }

            format ^= 0x5412;
            Assert.Equal(3, format >> 13);
            int mask = (format >> 10) & 7;

            var codewords = ReadCodewords(m, size, mask);

            Assert.Equal(new byte[] { 32, 91, 11, 120, 209, 114, 220, 77, 67, 64, 236, 17, 236, 168, 72, 22, 82, 217, 54, 156, 0, 46, 15, 180, 122, 16 }, codewords);
        }

        [Fact]
        public void TextLongerThanTheRequestedVersionHoldsMovesToALargerVersion()
        {
            var code = new QRCode(CodeMode.Numeric, 1, ErrorCorrectionLevel.L, ECIMode.None, FNC1Mode.None, string.Empty);

            code.EncodeData(new string('7', 42));

            Assert.Equal(2, code.Version);
            Assert.Equal(25, code.VersionDimension);
        }

        private static byte[] ReadCodewords(bool[,] m, int size, int mask)
        {
            var bits = new List<bool>();
            for (int right = size - 1; right >= 1; right -= 2)
            {
                if (right == 6)
                {
                    right = 5;
                }

                for (int step = 0; step < size; step++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        int c = right - j;
                        int r = ((right + 1) & 2) == 0 ? size - 1 - step : step;
                        bool function = (r < 9 && c < 9) || (r < 9 && c >= size - 8) || (r >= size - 8 && c < 9) || r == 6 || c == 6;
                        if (!function)
                        {
                            bool hidden = mask == 0 ? (r + c) % 2 == 0 : mask == 1 ? r % 2 == 0 : mask == 2 ? c % 3 == 0 : mask == 3 ? (r + c) % 3 == 0
                                : mask == 4 ? ((r / 2) + (c / 3)) % 2 == 0 : mask == 5 ? ((r * c) % 2) + ((r * c) % 3) == 0
                                : mask == 6 ? (((r * c) % 2) + ((r * c) % 3)) % 2 == 0 : (((r + c) % 2) + ((r * c) % 3)) % 2 == 0;
                            bits.Add(m[r, c] ^ hidden);
                        }
                    }
                }
            }

            return Enumerable.Range(0, bits.Count / 8).Select(i => (byte)Enumerable.Range(0, 8).Aggregate(0, (v, b) => (v << 1) | (bits[(i * 8) + b] ? 1 : 0))).ToArray();
        }
    }
}
