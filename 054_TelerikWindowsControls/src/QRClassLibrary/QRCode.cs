/*
 * Turns a string into the module grid of a QR symbol. EncodeData drives the path. GetSegmentBits
 * builds header and data bits for a trial version, and the version grows until the bits fit the
 * capacity GetDataCodewords derives from the tables. PadData then fills the codewords and
 * AddErrorCorrection appends interleaved Reed-Solomon bytes. The modules and isFunction arrays are
 * shared by the drawing steps, which must run in order: fixed patterns, codeword placement around
 * them, then masking. The finished grid is copied into BinaryMatrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QRClassLibrary.Modes;

namespace QRClassLibrary
{
    /// <summary>
    /// Encodes a text into a QR symbol: the mode, ECI and FNC1 headers, the data of the chosen mode,
    /// Reed-Solomon error correction, the function patterns and the best of the eight masks.
    /// BinaryMatrix holds the symbol with a quiet zone of four light modules on every side.
    /// </summary>
    public class QRCode
    {
        /// <summary>
        /// A version 1 symbol of 21 modules becomes 29 by 29 in BinaryMatrix.
        /// </summary>
        private const int QuietZone = 4;

        // Error correction codewords per block and number of blocks, by level (L, M, Q, H) and version.
        private static readonly int[][] EccPerBlock =
        {
            new[] { 0, 7, 10, 15, 20, 26, 18, 20, 24, 30, 18, 20, 24, 26, 30, 22, 24, 28, 30, 28, 28, 28, 28, 30, 30, 26, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            new[] { 0, 10, 16, 26, 18, 24, 16, 18, 22, 22, 26, 30, 22, 22, 24, 24, 28, 28, 26, 26, 26, 26, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28 },
            new[] { 0, 13, 22, 18, 26, 18, 24, 18, 22, 20, 24, 28, 26, 24, 20, 30, 24, 28, 28, 26, 30, 28, 30, 30, 30, 30, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            new[] { 0, 17, 28, 22, 16, 22, 28, 26, 26, 24, 28, 24, 28, 22, 24, 24, 30, 28, 28, 26, 28, 30, 24, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
        };

        /// <summary>
        /// Indexed like EccPerBlock, [levelIndex][version]. Slot 0 of each row is never read
        /// because versions start at 1, so the version indexes the row directly.
        /// </summary>
        private static readonly int[][] BlockCount =
        {
            new[] { 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 4, 4, 4, 4, 4, 6, 6, 6, 6, 7, 8, 8, 9, 9, 10, 12, 12, 12, 13, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 24, 25 },
            new[] { 0, 1, 1, 1, 2, 2, 4, 4, 4, 5, 5, 5, 8, 9, 9, 10, 10, 11, 13, 14, 16, 17, 17, 18, 20, 21, 23, 25, 26, 28, 29, 31, 33, 35, 37, 38, 40, 43, 45, 47, 49 },
            new[] { 0, 1, 1, 2, 2, 4, 4, 6, 6, 8, 8, 8, 10, 12, 16, 12, 17, 16, 18, 21, 20, 23, 23, 25, 27, 29, 34, 34, 35, 38, 40, 43, 45, 48, 51, 53, 56, 59, 62, 65, 68 },
            new[] { 0, 1, 1, 2, 4, 4, 4, 5, 6, 8, 8, 11, 11, 16, 16, 18, 16, 19, 21, 25, 25, 25, 34, 30, 32, 35, 37, 40, 42, 45, 48, 51, 54, 57, 60, 63, 66, 70, 74, 77, 81 },
        };

        private readonly CodeMode mode;
        /// <summary>
        /// Only the starting point of the version search; values below 1 act as 1 and above 40 as
        /// 40.
        /// </summary>
        private readonly int requestedVersion;
        /// <summary>
        /// 0 for L up to 3 for H; selects the row of both tables.
        /// </summary>
        private readonly int levelIndex;
        private readonly int levelFormatBits;
        private readonly ECIMode eci;
        private readonly FNC1Mode fnc1;
        /// <summary>
        /// Read only for FNC1 second position.
        /// </summary>
        private readonly string applicationIndicator;
        /// <summary>
        /// The symbol under construction, [row, column], true for dark; replaced on each EncodeData
        /// call.
        /// </summary>
        private bool[,] modules;
        /// <summary>
        /// Marks the finder, timing, alignment, format and version cells, so codeword placement and
        /// masking skip them.
        /// </summary>
        private bool[,] isFunction;

        public QRCode(CodeMode mode, int version, ErrorCorrectionLevel errorCorrectionLevel, ECIMode eci, FNC1Mode fnc1, string applicationIndicator)
        {
            this.mode = mode;
            this.requestedVersion = version;
            this.eci = eci;
            this.fnc1 = fnc1;
            // Null becomes empty so GetSegmentBits can read Length; an empty indicator is written
            // as 0.
            this.applicationIndicator = applicationIndicator ?? string.Empty;

            // Unknown is read as L, the level the control falls back to.
            ErrorCorrectionLevel level = errorCorrectionLevel == ErrorCorrectionLevel.Unknown ? ErrorCorrectionLevel.L : errorCorrectionLevel;
            // Relies on L to H following Unknown in the enum, so L maps to 0 and H to 3.
            this.levelIndex = (int)level - (int)ErrorCorrectionLevel.L;
            // The two-bit level code used in the format bits: L 1, M 0, Q 3, H 2.
            this.levelFormatBits = new[] { 1, 0, 3, 2 }[this.levelIndex];
        }

        /// <summary>Gets the version of the last encoded symbol (1 to 40).</summary>
        public int Version { get; private set; }

        /// <summary>Gets the side of the symbol in modules, without the quiet zone.</summary>
        public int VersionDimension
        {
            // Each version adds four modules per side: version 1 is 21, version 40 is 177.
            get { return 17 + (4 * this.Version); }
        }

        /// <summary>Gets the modules of the symbol and its quiet zone, [row, column], true for dark.</summary>
        public bool[,] BinaryMatrix { get; private set; }

        /// <summary>
        /// Encodes the text. Characters the mode cannot hold are dropped. The version is the requested
        /// one, or the smallest larger one that holds the data (the smallest at all when none is requested).
        /// </summary>
        public void EncodeData(string text)
        {
            // A requested version of 0 or less starts the search at 1, giving the smallest version
            // that fits. A requested version is never lowered.
            int version = Math.Max(1, Math.Min(40, this.requestedVersion));
            List<bool> bits = this.GetSegmentBits(text ?? string.Empty, version);
            // The segment is rebuilt at each step because the character-count field widens at
            // versions 10 and 27. A text near the limit can therefore change length as the version
            // grows.
            while (bits.Count > GetDataCodewords(version, this.levelIndex) * 8)
            {
                if (version == 40)
                {
                    // Reached when even version 40 cannot hold the bits at this level; nothing is
                    // drawn and BinaryMatrix keeps its earlier value.
                    throw new ArgumentException("The text is too long for a QR symbol at this error correction level.");
                }

                bits = this.GetSegmentBits(text ?? string.Empty, ++version);
            }

            // Must be set before AddErrorCorrection and the drawing steps, which all read Version.
            this.Version = version;
            byte[] data = PadData(bits, GetDataCodewords(version, this.levelIndex));
            byte[] codewords = this.AddErrorCorrection(data);

            int size = this.VersionDimension;
            this.modules = new bool[size, size];
            this.isFunction = new bool[size, size];
            // Function patterns come first so isFunction shows which cells the codewords skip; the
            // mask applied last leaves those cells as drawn.
            this.DrawFunctionPatterns();
            this.DrawCodewords(codewords);
            this.ApplyBestMask();

            // Cells outside the copied area stay false, forming the light margin.
            this.BinaryMatrix = new bool[size + (2 * QuietZone), size + (2 * QuietZone)];
            for (int row = 0; row < size; row++)
            {
                for (int column = 0; column < size; column++)
                {
                    this.BinaryMatrix[row + QuietZone, column + QuietZone] = this.modules[row, column];
                }
            }
        }

        /// <summary>
        /// Whole 8-bit codewords minus all error correction codewords. For version 1 at L, 208 raw
        /// modules give 26 codewords, less 7 for its single block, leaving 19.
        /// </summary>
        internal static int GetDataCodewords(int version, int levelIndex)
        {
            return (GetRawDataModules(version) / 8) - (EccPerBlock[levelIndex][version] * BlockCount[levelIndex][version]);
        }

        /// <summary>The modules left for codewords once the function patterns and format/version areas are taken.</summary>
        private static int GetRawDataModules(int version)
        {
            // Version 1 gives (16 + 128) * 1 + 64 = 208, which is 26 codewords.
            int result = (((16 * version) + 128) * version) + 64;
            if (version >= 2)
            {
                int alignments = (version / 7) + 2;
                // Takes out the alignment grid of (version / 7) + 2 positions per side, as in
                // GetAlignmentPositions. For version 2, 384 less ((50 - 10) * 2) - 55 = 25 gives
                // 359: 44 codewords with 7 bits to spare.
                result -= (((25 * alignments) - 10) * alignments) - 55;
                if (version >= 7)
                {
                    // Versions 7 and up also lose the two 18-cell version blocks drawn in
                    // DrawFunctionPatterns.
                    result -= 36;
                }
            }

            return result;
        }

        private static int[] GetAlignmentPositions(int version)
        {
            if (version == 1)
            {
                // Version 1 has no alignment patterns.
                return new int[0];
            }

            int count = (version / 7) + 2;
            // Positions run from 6 and, counted back from (version * 4) + 10, seven modules in
            // from the far edge, with an even step. Version 7 gives count 3, step ((28 + 6 + 1) /
            // 4) * 2 = 16, and positions 6, 22, 38. Version 32 uses a fixed step of 26.
            int step = version == 32 ? 26 : (((version * 4) + (count * 2) + 1) / ((count * 2) - 2)) * 2;
            int[] result = new int[count];
            result[0] = 6;
            for (int i = count - 1, position = (version * 4) + 10; i >= 1; i--, position -= step)
            {
                result[i] = position;
            }

            return result;
        }

        private static void AppendBits(List<bool> bits, int value, int length)
        {
            // Appends the low length bits of value, most significant first; a length of 0 or less
            // appends nothing.
            for (int i = length - 1; i >= 0; i--)
            {
                bits.Add(((value >> i) & 1) != 0);
            }
        }

        private static byte[] PadData(List<bool> bits, int capacity)
        {
            List<bool> all = new List<bool>(bits);
            // Adds a terminator of up to four zero bits, shortened when less capacity remains,
            // then zero bits up to the next byte boundary.
            AppendBits(all, 0, Math.Min(4, (capacity * 8) - all.Count));
            AppendBits(all, 0, (8 - (all.Count % 8)) % 8);
            byte[] result = new byte[capacity];
            int index = 0;
            for (; index < all.Count / 8; index++)
            {
                for (int bit = 0; bit < 8; bit++)
                {
                    result[index] = (byte)((result[index] << 1) | (all[(index * 8) + bit] ? 1 : 0));
                }
            }

            // Remaining codewords alternate 0xEC and 0x11. With capacity 19 and 100 data bits, the
            // terminator gives 104 bits, or 13 bytes, then EC 11 EC 11 EC 11.
            for (int pad = 0; index < capacity; index++, pad ^= 1)
            {
                result[index] = (byte)(pad == 0 ? 0xEC : 0x11);
            }

            return result;
        }

        private static int Multiply(int x, int y)
        {
            int product = 0;
            for (int i = 7; i >= 0; i--)
            {
                // Shifts in one bit of y per step and reduces by 0x11D whenever bit 8 is set.
                // Multiply(0x80, 2) gives 0x100 ^ 0x11D = 0x1D, and inputs below 256 keep the
                // result below 256.
                product = (product << 1) ^ ((product >> 7) * 0x11D);
                product ^= ((y >> i) & 1) * x;
            }

            return product;
        }

        /// <summary>The Reed-Solomon remainder of the data over the generator of the given degree (GF(256), 0x11D).</summary>
        private static byte[] ComputeRemainder(byte[] data, int degree)
        {
            // Builds the generator's coefficients, highest degree first with the leading 1 left
            // out, by multiplying in (x + root) for each power of 2 that root steps through.
            int[] generator = new int[degree];
            generator[degree - 1] = 1;
            int root = 1;
            for (int i = 0; i < degree; i++)
            {
                for (int j = 0; j < degree; j++)
                {
                    generator[j] = Multiply(generator[j], root);
                    if (j + 1 < degree)
                    {
                        generator[j] ^= generator[j + 1];
                    }
                }

                root = Multiply(root, 2);
            }

            int[] remainder = new int[degree];
            foreach (byte value in data)
            {
                // Polynomial long division: the data byte combined with the leading remainder term
                // gives the factor, then the remainder shifts one place and the scaled generator
                // is added.
                int factor = value ^ remainder[0];
                Array.Copy(remainder, 1, remainder, 0, degree - 1);
                remainder[degree - 1] = 0;
                for (int i = 0; i < degree; i++)
                {
                    remainder[i] ^= Multiply(generator[i], factor);
                }
            }

            // Every element is below 256, so the byte cast keeps its value.
            return remainder.Select(value => (byte)value).ToArray();
        }

        private List<bool> GetSegmentBits(string text, int version)
        {
            List<bool> bits = new List<bool>();
            if (this.eci != ECIMode.None)
            {
                // This header, a 4-bit indicator and an 8-bit designator, comes before any FNC1
                // indicator and the data segment.
                int designator = GetEciDesignator(this.eci);
                AppendBits(bits, 0x7, 4);
                AppendBits(bits, designator, 8);
            }

            if (this.fnc1 == FNC1Mode.FirstPosition)
            {
                AppendBits(bits, 0x5, 4);
            }
            else if (this.fnc1 == FNC1Mode.SecondPosition)
            {
                // A letter is written as its ASCII value plus 100, two digits as their number.
                string indicator = this.applicationIndicator;
                // A one-letter indicator such as 'a' gives 97 + 100 = 197. Any other non-empty
                // indicator is parsed as a decimal number, and only its low 8 bits are written.
                int value = indicator.Length == 1 && char.IsLetter(indicator[0]) ? indicator[0] + 100 : (indicator.Length == 0 ? 0 : int.Parse(indicator));
                AppendBits(bits, 0x9, 4);
                AppendBits(bits, value, 8);
            }

            // Count-width group: versions 1-9, 10-26, 27-40; numeric data at version 10 gets a
            // 12-bit count.
            int countBitsIndex = version <= 9 ? 0 : (version <= 26 ? 1 : 2);
            IEnumerable<string> chunks;
            int count;
            switch (this.mode)
            {
                case CodeMode.Numeric:
                    Numeric numeric = new Numeric();
                    string digits = numeric.ValidateData(text);
                    count = digits.Length;
                    // An empty digit string writes a zero count and no data chunks.
                    chunks = count == 0 ? new string[0] : Ordered(numeric.EncodeData(digits));
                    AppendBits(bits, 0x1, 4);
                    AppendBits(bits, count, new[] { 10, 12, 14 }[countBitsIndex]);
                    break;
                case CodeMode.Alphanumeric:
                    AlphaNumeric alphaNumeric = new AlphaNumeric();
                    string characters = alphaNumeric.ValidateData(text);
                    count = characters.Length;
                    chunks = Ordered(alphaNumeric.EncodeData(characters));
                    AppendBits(bits, 0x2, 4);
                    AppendBits(bits, count, new[] { 9, 11, 13 }[countBitsIndex]);
                    break;
                default:
                    byte[] bytes;
                    if (this.eci == ECIMode.None)
                    {
                        ByteMode byteMode = new ByteMode();
                        // Chunks are ordered by key, and each is read as a base-2 string into one
                        // byte.
                        bytes = Ordered(byteMode.EncodeData(byteMode.ValidateData(text))).Select(chunk => Convert.ToByte(chunk, 2)).ToArray();
                    }
                    else
                    {
                        // Count is the number of bytes in the ECI code page, not the number of
                        // characters.
                        bytes = Encoding.GetEncoding(GetCodePage(this.eci)).GetBytes(text);
                    }

                    count = bytes.Length;
                    chunks = bytes.Select(value => Convert.ToString(value, 2).PadLeft(8, '0'));
                    AppendBits(bits, 0x4, 4);
                    AppendBits(bits, count, new[] { 8, 16, 16 }[countBitsIndex]);
                    break;
            }

            foreach (string chunk in chunks)
            {
                // Each '1' in a chunk becomes a dark data bit, in chunk order.
                bits.AddRange(chunk.Select(c => c == '1'));
            }

            return bits;
        }

        private static IEnumerable<string> Ordered(Dictionary<int, string> chunks)
        {
            // Sorting by key fixes the chunk order independently of dictionary enumeration.
            return chunks.OrderBy(pair => pair.Key).Select(pair => pair.Value);
        }

        private static int GetEciDesignator(ECIMode eci)
        {
            switch (eci)
            {
                case ECIMode.CP437: return 2;
                case ECIMode.ISO8859_11: return 13;
                case ECIMode.ISO8859_13: return 15;
                case ECIMode.ISO8859_15: return 17;
                case ECIMode.Windows1250: return 21;
                case ECIMode.Windows1251: return 22;
                case ECIMode.Windows1252: return 23;
                case ECIMode.Windows1256: return 24;
                case ECIMode.ISO646US: return 27;
                default: return 2 + (eci - ECIMode.CP437); // ISO 8859-1 to -9 are 3 to 11
            }
        }

        private static int GetCodePage(ECIMode eci)
        {
            switch (eci)
            {
                case ECIMode.CP437: return 437;
                case ECIMode.ISO8859_11: return 874;
                case ECIMode.ISO8859_13: return 28603;
                case ECIMode.ISO8859_15: return 28605;
                case ECIMode.Windows1250: return 1250;
                case ECIMode.Windows1251: return 1251;
                case ECIMode.Windows1252: return 1252;
                case ECIMode.Windows1256: return 1256;
                case ECIMode.ISO646US: return 20127;
                // Relies on ISO8859_1 to ISO8859_9 following CP437 in the enum, giving 28591 to
                // 28599.
                default: return 28590 + (eci - ECIMode.CP437);
            }
        }

        /// <summary>Splits the data into blocks, adds each block's error correction, and interleaves them.</summary>
        private byte[] AddErrorCorrection(byte[] data)
        {
            int blocks = BlockCount[this.levelIndex][this.Version];
            int eccLength = EccPerBlock[this.levelIndex][this.Version];
            // Block lengths differ by at most one, with the longer blocks last. Version 5 at Q has
            // 62 data codewords in 4 blocks: 62 % 4 = 2 long blocks, so lengths are 15, 15, 16,
            // 16.
            int shortBlocks = blocks - (data.Length % blocks);
            int shortLength = data.Length / blocks;
            List<byte[]> dataBlocks = new List<byte[]>();
            List<byte[]> eccBlocks = new List<byte[]>();
            for (int i = 0, offset = 0; i < blocks; i++)
            {
                byte[] block = data.Skip(offset).Take(shortLength + (i < shortBlocks ? 0 : 1)).ToArray();
                offset += block.Length;
                dataBlocks.Add(block);
                // Every block, short or long, gets eccLength error correction bytes.
                eccBlocks.Add(ComputeRemainder(block, eccLength));
            }

            List<byte> result = new List<byte>();
            // Interleaves byte i of each block in turn; at i = shortLength the Where keeps only
            // the long blocks. Error correction bytes follow, interleaved the same way.
            for (int i = 0; i <= shortLength; i++)
            {
                result.AddRange(dataBlocks.Where(block => i < block.Length).Select(block => block[i]));
            }

            for (int i = 0; i < eccLength; i++)
            {
                result.AddRange(eccBlocks.Select(block => block[i]));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Takes column before row, the reverse of the arrays' [row, column] order.
        /// </summary>
        private void SetFunction(int column, int row, bool dark)
        {
            this.modules[row, column] = dark;
            this.isFunction[row, column] = true;
        }

        private void DrawFunctionPatterns()
        {
            int size = this.VersionDimension;
            for (int i = 0; i < size; i++)
            {
                // Timing patterns on row 6 and column 6, dark at even indexes; the finders drawn
                // next overwrite their ends.
                this.SetFunction(6, i, i % 2 == 0);
                this.SetFunction(i, 6, i % 2 == 0);
            }

            this.DrawFinder(3, 3);
            this.DrawFinder(size - 4, 3);
            // Centers three modules in from the edges: top-left, top-right (column size - 4) and
            // bottom-left (row size - 4).
            this.DrawFinder(3, size - 4);

            int[] positions = GetAlignmentPositions(this.Version);
            for (int i = 0; i < positions.Length; i++)
            {
                for (int j = 0; j < positions.Length; j++)
                {
                    // Skips the three grid corners that would fall on the finders.
                    bool corner = (i == 0 && j == 0) || (i == 0 && j == positions.Length - 1) || (i == positions.Length - 1 && j == 0);
                    if (!corner)
                    {
                        for (int dy = -2; dy <= 2; dy++)
                        {
                            for (int dx = -2; dx <= 2; dx++)
                            {
                                // A 5 by 5 square with a dark center and dark outer ring, and a
                                // light ring at distance 1.
                                this.SetFunction(positions[i] + dx, positions[j] + dy, Math.Max(Math.Abs(dx), Math.Abs(dy)) != 1);
                            }
                        }
                    }
                }
            }

            // Reserves the format areas (drawn for real once the mask is chosen) and writes the version.
            this.DrawFormatBits(0);
            if (this.Version >= 7)
            {
                int remainder = this.Version;
                for (int i = 0; i < 12; i++)
                {
                    // A 12-bit remainder by division with 0x1F25, giving 18 bits with the version
                    // in the top 6.
                    remainder = (remainder << 1) ^ ((remainder >> 11) * 0x1F25);
                }

                int bits = (this.Version << 12) | remainder;
                for (int i = 0; i < 18; i++)
                {
                    bool dark = ((bits >> i) & 1) != 0;
                    // Bit i goes to column size - 11 + i % 3, row i / 3, and to the mirrored cell:
                    // two 3 by 6 blocks.
                    int a = size - 11 + (i % 3);
                    int b = i / 3;
                    this.SetFunction(a, b, dark);
                    this.SetFunction(b, a, dark);
                }
            }
        }

        private void DrawFinder(int centerColumn, int centerRow)
        {
            int size = this.VersionDimension;
            for (int dy = -4; dy <= 4; dy++)
            {
                for (int dx = -4; dx <= 4; dx++)
                {
                    int column = centerColumn + dx;
                    int row = centerRow + dy;
                    if (column >= 0 && column < size && row >= 0 && row < size)
                    {
                        int distance = Math.Max(Math.Abs(dx), Math.Abs(dy));
                        // Distances 0, 1 and 3 are dark, and 2 and 4 are light; cells past the
                        // grid edge are skipped.
                        this.SetFunction(column, row, distance != 2 && distance != 4);
                    }
                }
            }
        }

        private void DrawFormatBits(int mask)
        {
            // Five data bits, the level code and the three-bit mask, get a 10-bit remainder by
            // 0x537; XOR with 0x5412 gives the 15 format bits.
            int data = (this.levelFormatBits << 3) | mask;
            int remainder = data;
            for (int i = 0; i < 10; i++)
            {
                remainder = (remainder << 1) ^ ((remainder >> 9) * 0x537);
            }

            int bits = ((data << 10) | remainder) ^ 0x5412;
            int size = this.VersionDimension;
            for (int i = 0; i <= 5; i++)
            {
                // The first copy goes column 8 rows 0-5, 7, 8, then row 8 columns 7 and 5 down to
                // 0, passing row and column 6.
                this.SetFunction(8, i, Bit(bits, i));
            }

            this.SetFunction(8, 7, Bit(bits, 6));
            this.SetFunction(8, 8, Bit(bits, 7));
            this.SetFunction(7, 8, Bit(bits, 8));
            for (int i = 9; i < 15; i++)
            {
                this.SetFunction(14 - i, 8, Bit(bits, i));
            }

            for (int i = 0; i < 8; i++)
            {
                // The second copy places bits 0-7 along row 8 from the right edge, and bits 8-14
                // down column 8 to the bottom.
                this.SetFunction(size - 1 - i, 8, Bit(bits, i));
            }

            for (int i = 8; i < 15; i++)
            {
                this.SetFunction(8, size - 15 + i, Bit(bits, i));
            }

            // Column 8, row size - 8 is always dark.
            this.SetFunction(8, size - 8, true);
        }

        private static bool Bit(int value, int index)
        {
            return ((value >> index) & 1) != 0;
        }

        /// <summary>Places the codeword bits in the two-module columns, zigzagging up and down from the right.</summary>
        private void DrawCodewords(byte[] codewords)
        {
            int size = this.VersionDimension;
            int index = 0;
            for (int right = size - 1; right >= 1; right -= 2)
            {
                // Column 6 holds the vertical timing pattern, so that pair shifts to 5 and 4, and
                // later pairs become 3-2 and 1-0.
                if (right == 6)
                {
                    right = 5;
                }

                for (int step = 0; step < size; step++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        int column = right - j;
                        // Direction alternates per pair: at size 21, pair 20 runs upward and 18
                        // downward, then after the shift 5 runs downward and 3 upward.
                        bool upward = ((right + 1) & 2) == 0;
                        int row = upward ? size - 1 - step : step;
                        // Cells left after the last bit stay light.
                        if (!this.isFunction[row, column] && index < codewords.Length * 8)
                        {
                            // Takes bits from each codeword, most significant first.
                            this.modules[row, column] = Bit(codewords[index >> 3], 7 - (index & 7));
                            index++;
                        }
                    }
                }
            }
        }

        private static bool MaskHides(int mask, int row, int column)
        {
            switch (mask)
            {
                case 0: return (row + column) % 2 == 0;
                case 1: return row % 2 == 0;
                case 2: return column % 3 == 0;
                case 3: return (row + column) % 3 == 0;
                case 4: return ((row / 2) + (column / 3)) % 2 == 0;
                case 5: return ((row * column) % 2) + ((row * column) % 3) == 0;
                case 6: return (((row * column) % 2) + ((row * column) % 3)) % 2 == 0;
                default: return (((row + column) % 2) + ((row * column) % 3)) % 2 == 0;
            }
        }

        private void ApplyMask(int mask)
        {
            int size = this.VersionDimension;
            for (int row = 0; row < size; row++)
            {
                for (int column = 0; column < size; column++)
                {
                    if (!this.isFunction[row, column] && MaskHides(mask, row, column))
                    {
                        // Flipping is its own inverse, so a second application of the same mask
                        // restores the grid.
                        this.modules[row, column] = !this.modules[row, column];
                    }
                }
            }
        }

        private void ApplyBestMask()
        {
            int best = 0;
            int bestPenalty = int.MaxValue;
            for (int mask = 0; mask < 8; mask++)
            {
                // Each mask is tried with its own format bits so the penalty sees the final
                // symbol, then undone; ties keep the lower mask.
                this.ApplyMask(mask);
                this.DrawFormatBits(mask);
                int penalty = this.GetPenalty();
                if (penalty < bestPenalty)
                {
                    best = mask;
                    bestPenalty = penalty;
                }

                this.ApplyMask(mask);
            }

            this.ApplyMask(best);
            // Rewrites the format cells, which still hold mask 7's bits from the last trial.
            this.DrawFormatBits(best);
        }

        /// <summary>The mask penalty: long runs, 2x2 blocks, finder-like patterns and an uneven share of dark modules.</summary>
        private int GetPenalty()
        {
            int size = this.VersionDimension;
            int penalty = 0;
            int dark = 0;
            // Pass 0 scans rows, pass 1 columns.
            for (int pass = 0; pass < 2; pass++)
            {
                for (int i = 0; i < size; i++)
                {
                    int run = 0;
                    StringBuilder line = new StringBuilder();
                    for (int j = 0; j < size; j++)
                    {
                        bool module = pass == 0 ? this.modules[i, j] : this.modules[j, i];
                        line.Append(module ? '1' : '0');
                        run = j > 0 && module == (pass == 0 ? this.modules[i, j - 1] : this.modules[j - 1, i]) ? run + 1 : 1;
                        // A run of 5 scores 3 and each further module 1 more, so a run of 7 scores
                        // 5.
                        if (run == 5)
                        {
                            penalty += 3;
                        }
                        else if (run > 5)
                        {
                            penalty++;
                        }
                    }

                    string text = line.ToString();
                    // Each occurrence of either 11-module pattern adds 40.
                    penalty += 40 * (CountOccurrences(text, "10111010000") + CountOccurrences(text, "00001011101"));
                }
            }

            for (int row = 0; row < size; row++)
            {
                for (int column = 0; column < size; column++)
                {
                    bool module = this.modules[row, column];
                    dark += module ? 1 : 0;
                    // Overlapping 2 by 2 blocks of one color each add 3.
                    if (row + 1 < size && column + 1 < size && module == this.modules[row, column + 1] && module == this.modules[row + 1, column] && module == this.modules[row + 1, column + 1])
                    {
                        penalty += 3;
                    }
                }
            }

            int total = size * size;
            // Adds 10 per whole 5 percent the dark share lies from half. At size 21, 198 dark of
            // 441 gives |3960 - 4410| / 441 = 1, so 10.
            penalty += (Math.Abs((dark * 20) - (total * 10)) / total) * 10;
            return penalty;
        }

        private static int CountOccurrences(string text, string pattern)
        {
            int count = 0;
            // Resumes one past each match, so overlapping matches all count.
            for (int index = text.IndexOf(pattern, StringComparison.Ordinal); index >= 0; index = text.IndexOf(pattern, index + 1, StringComparison.Ordinal))
            {
                count++;
            }

            return count;
        }
    }
}
