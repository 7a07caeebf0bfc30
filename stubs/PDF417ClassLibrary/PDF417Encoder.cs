// Stand-in for the PDF417 encoder library (namespace PDF417ClassLibrary) that 054's RadBarcodePDF417 calls: the
// text is encoded by the ZXing.Net package's PDF417 writer, and its symbol is handed back as a matrix of modules,
// one matrix row per symbol row.
using System;
using System.Collections.Generic;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.PDF417.Internal;

namespace PDF417ClassLibrary
{
    /// <summary>How the text is compacted into codewords.</summary>
    public enum EncodingMode
    {
        Auto,
        Text,
        Byte,
        Numeric
    }

    /// <summary>Encodes a text into a PDF417 symbol.</summary>
    public class PDF417Encoder
    {
        private const int MaxColumns = 30;
        private const int MaxRows = 90;

        /// <summary>Gets the modules of the symbol, [row, module]; true is a bar.</summary>
        public bool[,] DataMatrix { get; private set; }

        /// <summary>Gets the number of modules in a row (start and stop patterns, row indicators and data columns).</summary>
        public int TotalColumns { get; private set; }

        /// <summary>Gets the number of rows of the symbol.</summary>
        public int TotalRows { get; private set; }

        /// <summary>
        /// Encodes the text at the error correction level (0-8) in the given number of data columns and at least the
        /// given number of rows (fewer than 3: as many as the text needs). When the text does not fit that many
        /// columns, the writer chooses the columns.
        /// </summary>
        public void PopulateMatrix(string text, int errorCorrectionLevel, EncodingMode mode, int columns, int rows)
        {
            BitMatrix symbol;
            try
            {
                symbol = Encode(text, errorCorrectionLevel, mode, new Dimensions(columns, columns, Math.Max(3, rows), MaxRows));
            }
            catch (WriterException)
            {
                symbol = Encode(text, errorCorrectionLevel, mode, new Dimensions(1, MaxColumns, 3, MaxRows));
            }

            // The writer turns a symbol taller than wide by a quarter turn; every row of an upright symbol starts
            // with the start pattern 11111111 0, a turned one has bars all along its first line.
            bool turned = symbol[8, 0];
            this.TotalRows = turned ? symbol.Width : symbol.Height;
            this.TotalColumns = turned ? symbol.Height : symbol.Width;
            this.DataMatrix = new bool[this.TotalRows, this.TotalColumns];
            for (int row = 0; row < this.TotalRows; row++)
            {
                for (int column = 0; column < this.TotalColumns; column++)
                {
                    this.DataMatrix[row, column] = turned ? symbol[row, this.TotalColumns - 1 - column] : symbol[column, row];
                }
            }
        }

        private static BitMatrix Encode(string text, int errorCorrectionLevel, EncodingMode mode, Dimensions dimensions)
        {
            var hints = new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.MARGIN, 0 },
                { EncodeHintType.ERROR_CORRECTION, (PDF417ErrorCorrectionLevel)Math.Min(8, Math.Max(0, errorCorrectionLevel)) },
                { EncodeHintType.PDF417_COMPACTION, ToCompaction(mode) },
                { EncodeHintType.PDF417_DIMENSIONS, dimensions },
                { EncodeHintType.PDF417_ASPECT_RATIO, PDF417AspectRatio.A1 },
            };
            return new PDF417Writer().encode(text ?? string.Empty, BarcodeFormat.PDF_417, 0, 0, hints);
        }

        private static Compaction ToCompaction(EncodingMode mode)
        {
            switch (mode)
            {
                case EncodingMode.Text:
                    return Compaction.TEXT;
                case EncodingMode.Byte:
                    return Compaction.BYTE;
                case EncodingMode.Numeric:
                    return Compaction.NUMERIC;
                default:
                    return Compaction.AUTO;
            }
        }
    }
}
