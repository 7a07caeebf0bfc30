using System.Text;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents an encoding provider.
    /// </summary>
    public abstract class DbfEncoding : Encoding
    {
        /// <summary>
        /// Gets the encoding.
        /// </summary>
        /// <param name="languageDriver">The language driver.</param>
        /// <returns>An encoding based on the langnguage driver parameter.</returns>
        internal static Encoding GetEncoding(byte languageDriver)
        {
            // Codes not listed fall back to the system ANSI code page. Several codes share a page,
            // for example 0x68 and 0x64 both use cp852.
            Encoding textEncoding = Encoding.Default;
            switch (languageDriver)
            {
                case 0x01:  // U.S. MS–DOS
                    textEncoding = Encoding.GetEncoding("cp437");
                    break;
                case 0x02:  // International MS–DOS
                    textEncoding = Encoding.GetEncoding("cp850");
                    break;
                case 0x03:  // Windows ANSI
                    textEncoding = Encoding.GetEncoding("windows-1252");
                    break;
                case 0x04:  // Standard Macintosh
                    textEncoding = Encoding.GetEncoding("macintosh");
                    break;
                case 0x64:  // Eastern European MS–DOS
                    textEncoding = Encoding.GetEncoding("cp852");
                    break;
                case 0x65:  // Nordic MS–DOS
                    textEncoding = Encoding.GetEncoding("cp865");
                    break;
                case 0x66:  // Russian MS–DOS
                    textEncoding = Encoding.GetEncoding("cp866");
                    break;
                case 0x67:  // Icelandic MS–DOS
                    textEncoding = Encoding.GetEncoding("cp861");
                    break;
                case 0x68:  // Kamenicky (Czech) MS–DOS
                    textEncoding = Encoding.GetEncoding("cp852");
                    break;
                case 0x69:  // Mazovia (Polish) MS–DOS
                    textEncoding = Encoding.GetEncoding("cp437");
                    break;
                case 0x6a:  // Greek MS–DOS (437G)
                    textEncoding = Encoding.GetEncoding("ibm737");
                    break;
                case 0x6b:  // Turkish MS–DOS
                    textEncoding = Encoding.GetEncoding("cp857");
                    break;
                case 0x96:  // Russian Macintosh
                    textEncoding = Encoding.GetEncoding("x-mac-cyrillic");
                    break;
                case 0x97:  // Eastern European Macintosh
                    textEncoding = Encoding.GetEncoding("x-mac-ce");
                    break;
                case 0x98:  // Greek Macintosh
                    textEncoding = Encoding.GetEncoding("x-mac-greek");
                    break;
                case 0xc8:  // Eastern European Windows
                    textEncoding = Encoding.GetEncoding("windows-1250");
                    break;
                case 0xc9:  // Russian Windows
                    textEncoding = Encoding.GetEncoding("windows-1251");
                    break;
                case 0xca:  // Turkish Windows
                    textEncoding = Encoding.GetEncoding("windows-1254");
                    break;
                case 0xcb:  // Greek Windows
                    textEncoding = Encoding.GetEncoding("windows-1253");
                    break;
            }

            return textEncoding;
        }
    }
}
