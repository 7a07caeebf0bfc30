using System;
using System.Collections.Generic;
using System.Text;

namespace QRCodePortable.ISO
{
    /// <summary>
    /// The character tables of the ECI code pages, as pairs of lists in matching order: "…Enc.txt" lists the byte of
    /// each character the code page holds, "…Uni.txt" its UTF-16 code unit, each in upper-case hex of the given
    /// width. The tables are read from the framework's own code page encodings.
    /// </summary>
    internal static class BarcodeResources
    {
        private static readonly Dictionary<string, int> CodePages = new Dictionary<string, int>
        {
            { "DOSLatinUS", 437 }, { "ISO646US", 20127 }, { "ISO88591Eng", 28591 }, { "ISO8859_1", 28591 },
            { "ISO88592", 28592 }, { "ISO8859_3", 28593 }, { "ISO8859_4", 28594 }, { "ISO8859_5", 28595 },
            { "ISO8859_6", 28596 }, { "ISO8859_7", 28597 }, { "ISO8859_8", 28598 }, { "ISO8859_9", 28599 },
            { "ISO8859_11Thai", 874 }, { "ISO885913", 28603 }, { "ISO885915", 28605 },
            { "Windows1250", 1250 }, { "Windows1251", 1251 }, { "Windows1252", 1252 }, { "Windows1256", 1256 }
        };

        public static List<string> GetEncodedValues(string fileName, int step)
        {
            string table = fileName.Substring(0, fileName.Length - "Enc.txt".Length);
            bool bytes = fileName.EndsWith("Enc.txt", StringComparison.Ordinal);
            Encoding encoding = Encoding.GetEncoding(CodePages[table], EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
            int count = CodePages[table] == 20127 ? 128 : 256;
            var values = new List<string>();
            for (int value = 0; value < count; value++)
            {
                string character;
                try
                {
                    character = encoding.GetString(new[] { (byte)value });
                }
                catch (DecoderFallbackException)
                {
                    continue;
                }

                values.Add((bytes ? value : character[0]).ToString("X" + step));
            }

            return values;
        }
    }
}
