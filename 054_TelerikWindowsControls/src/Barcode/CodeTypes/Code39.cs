using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// Code 39: 43 characters, each nine elements (five bars, four gaps) of which three are wide, framed by '*' and
    /// parted by a narrow gap; optional check character modulo 43.
    /// </summary>
    internal class Code39 : Symbology1D
    {
        internal const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

        private static readonly Dictionary<char, string> Patterns = Table(
            Characters + "*",
            new[]
            {
                "nnnwwnwnn", "wnnwnnnnw", "nnwwnnnnw", "wnwwnnnnn", "nnnwwnnnw", "wnnwwnnnn", "nnwwwnnnn", "nnnwnnwnw", "wnnwnnwnn", "nnwwnnwnn",
                "wnnnnwnnw", "nnwnnwnnw", "wnwnnwnnn", "nnnnwwnnw", "wnnnwwnnn", "nnwnwwnnn", "nnnnnwwnw", "wnnnnwwnn", "nnwnnwwnn", "nnnnwwwnn",
                "wnnnnnnww", "nnwnnnnww", "wnwnnnnwn", "nnnnwnnww", "wnnnwnnwn", "nnwnwnnwn", "nnnnnnwww", "wnnnnnwwn", "nnwnnnwwn", "nnnnwnwwn",
                "wwnnnnnnw", "nwwnnnnnw", "wwwnnnnnn", "nwnnwnnnw", "wwnnwnnnn", "nwwnwnnnn", "nwnnnnwnw", "wwnnnnwnn", "nwwnnnwnn", "nwnwnwnnn",
                "nwnwnnnwn", "nwnnnwnwn", "nnnwnwnwn", "nwnnwnwnn"
            },
            2);

        public Dictionary<char, string> EncodingTable
        {
            get { return Patterns; }
        }

        /// <summary>
        /// The value in upper case with the characters Code 39 can't hold left out.
        /// </summary>
        public string ValidateValue(string value)
        {
            return new string((value ?? string.Empty).ToUpperInvariant().Where(c => Characters.IndexOf(c) >= 0).ToArray());
        }

        public char GetChecksum(string value)
        {
            return Characters[value.Sum(c => Characters.IndexOf(c)) % 43];
        }

        public string GetEncoding(string value)
        {
            string symbols = this.ToSymbols(value);
            this.CheckSum = this.CalculateCheckSum ? this.GetChecksum(symbols).ToString() : string.Empty;
            return string.Join(GapChar, ("*" + symbols + this.CheckSum + "*").Select(c => Patterns[c]));
        }

        /// <summary>
        /// The Code 39 characters that stand for the value.
        /// </summary>
        protected virtual string ToSymbols(string value)
        {
            return this.ValidateValue(value);
        }
    }

    /// <summary>
    /// Full ASCII Code 39: each character that Code 39 lacks is written as a shift character ($ % / +) and a letter.
    /// </summary>
    internal class Code39Extended : Code39
    {
        /// <summary>
        /// The value with the characters outside ASCII left out.
        /// </summary>
        public static new string ValidateValue(string value)
        {
            return new string((value ?? string.Empty).Where(c => c < 128).ToArray());
        }

        protected override string ToSymbols(string value)
        {
            return string.Concat(ValidateValue(value).Select(c => FullAscii.Shifted(c, '$', '%', '/', '+')));
        }
    }

    /// <summary>
    /// The full ASCII table shared by Code 39 and Code 93: which shift and letter stand for each character.
    /// </summary>
    internal static class FullAscii
    {
        public static string Shifted(char c, char dollar, char percent, char slash, char plus)
        {
            if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || c == ' ' || c == '-' || c == '.')
            {
                return c.ToString();
            }

            if (c >= 'a' && c <= 'z')
            {
                return plus.ToString() + (char)(c - 32);
            }

            if (c >= 1 && c <= 26)
            {
                return dollar.ToString() + (char)('A' + c - 1);
            }

            if (c == ':')
            {
                return slash + "Z";
            }

            if (c >= '!' && c <= '/')
            {
                return slash.ToString() + (char)('A' + c - '!');
            }

            const string percentTable = "\u001b\u001c\u001d\u001e\u001f;<=>?[\\]^_{|}~\u007f\0@`";
            int index = percentTable.IndexOf(c);
            return percent.ToString() + (char)('A' + index);
        }
    }
}
