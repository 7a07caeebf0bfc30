using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// Code 93: 47 values of nine modules (three bars, three gaps), framed by the start/stop character and a closing
    /// bar; two check characters, C and K, modulo 47. The values 43-46 are the shifts of the full ASCII form, written
    /// here as the characters \u0001-\u0004.
    /// </summary>
    internal class Code93 : Symbology1D
    {
        internal const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%\u0001\u0002\u0003\u0004";

        private static readonly string[] ModuleTable =
        {
            "100010100", "101001000", "101000100", "101000010", "100101000", "100100100", "100100010", "101010000", "100010010", "100001010",
            "110101000", "110100100", "110100010", "110010100", "110010010", "110001010", "101101000", "101100100", "101100010", "100110100",
            "100011010", "101011000", "101001100", "101000110", "100101100", "100010110", "110110100", "110110010", "110101100", "110100110",
            "110010110", "110011010", "101101100", "101100110", "100110110", "100111010", "100101110", "111010100", "111010010", "111001010",
            "101101110", "101110110", "110101110", "100100110", "111011010", "111010110", "100110010"
        };

        private const string StartStop = "101011110";

        private static readonly Dictionary<char, string> Patterns = Enumerable.Range(0, Characters.Length).ToDictionary(i => Characters[i], i => ModuleTable[i]);

        public Dictionary<char, string> EncodingTable
        {
            get { return Patterns; }
        }

        /// <summary>
        /// The value in upper case with the characters Code 93 can't hold left out.
        /// </summary>
        public virtual string ValidateValue(string value)
        {
            return new string((value ?? string.Empty).ToUpperInvariant().Where(c => Characters.IndexOf(c) >= 0 && c > '\u0004').ToArray());
        }

        /// <summary>
        /// The check characters C and K of the symbols.
        /// </summary>
        public string GetChecksum(string symbols)
        {
            char c = CheckCharacter(symbols, 20);
            return c.ToString() + CheckCharacter(symbols + c, 15);
        }

        public string GetEncoding(string value)
        {
            string symbols = this.ToSymbols(value);
            string check = this.CalculateCheckSum ? this.GetChecksum(symbols) : string.Empty;
            this.CheckSum = check;
            var result = new StringBuilder(StartStop);
            foreach (char symbol in symbols + check)
            {
                result.Append(Patterns[symbol]);
            }

            return result.Append(StartStop).Append(BarChar).ToString();
        }

        protected virtual string ToSymbols(string value)
        {
            return this.ValidateValue(value);
        }

        private static char CheckCharacter(string symbols, int maxWeight)
        {
            int sum = 0;
            for (int i = 0; i < symbols.Length; i++)
            {
                sum += (((symbols.Length - 1 - i) % maxWeight) + 1) * Characters.IndexOf(symbols[i]);
            }

            return Characters[sum % 47];
        }
    }

    /// <summary>
    /// Full ASCII Code 93: each character that Code 93 lacks is written as a shift value and a letter.
    /// </summary>
    internal class Code93Extended : Code93
    {
        public override string ValidateValue(string value)
        {
            return new string((value ?? string.Empty).Where(c => c < 128).ToArray());
        }

        protected override string ToSymbols(string value)
        {
            return string.Concat(this.ValidateValue(value).Select(c => FullAscii.Shifted(c, '\u0001', '\u0002', '\u0003', '\u0004')));
        }
    }
}
