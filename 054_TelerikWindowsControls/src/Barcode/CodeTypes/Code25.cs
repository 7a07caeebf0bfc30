using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// The 2 of 5 codes: digits, each five elements of which two are wide; check digit modulo 10 with weights 3 and 1
    /// from the right.
    /// </summary>
    internal abstract class Code25 : Symbology1D
    {
        protected static readonly string[] Widths = { "nnwwn", "wnnnw", "nwnnw", "wwnnn", "nnwnw", "wnwnn", "nwwnn", "nnnww", "wnnwn", "nwnwn" };

        /// <summary>
        /// The digits of the value.
        /// </summary>
        public static string ValidateValue(string value)
        {
            return new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        public char GetChecksum(string value)
        {
            int sum = 0;
            for (int i = 0; i < value.Length; i++)
            {
                sum += (value[value.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            }

            return (char)('0' + ((10 - (sum % 10)) % 10));
        }

        public abstract string GetEncoding(string value);

        protected string WithChecksum(string value)
        {
            value = ValidateValue(value);
            this.CheckSum = this.CalculateCheckSum ? this.GetChecksum(value).ToString() : string.Empty;
            return value + this.CheckSum;
        }
    }

    /// <summary>
    /// Standard (industrial) 2 of 5: the digits are carried by the bars alone, the gaps are narrow.
    /// </summary>
    internal class Code25Standard : Code25
    {
        private static readonly Dictionary<char, string> Patterns = Enumerable.Range(0, 10).ToDictionary(
            d => (char)('0' + d),
            d => string.Concat(Widths[d].Select(w => (w == 'w' ? "111" : BarChar) + GapChar)));

        public Dictionary<char, string> EncodingTable
        {
            get { return Patterns; }
        }

        public override string GetEncoding(string value)
        {
            var result = new StringBuilder("11011010");
            foreach (char digit in this.WithChecksum(value))
            {
                result.Append(Patterns[digit]);
            }

            return result.Append("1101011").ToString();
        }
    }

    /// <summary>
    /// Interleaved 2 of 5: digit pairs, the first carried by the bars and the second by the gaps; an odd count of
    /// digits gets a leading zero.
    /// </summary>
    internal class Code25Interleaved : Code25
    {
        private static readonly Dictionary<string, string> Patterns = Enumerable.Range(0, 100).ToDictionary(
            p => p.ToString("00"),
            p => Modules(string.Concat(Enumerable.Range(0, 5).Select(i => Widths[p / 10][i].ToString() + Widths[p % 10][i])), 2));

        public Dictionary<string, string> EncodingTable
        {
            get { return Patterns; }
        }

        public override string GetEncoding(string value)
        {
            string digits = this.WithChecksum(value);
            digits = digits.Length % 2 == 1 ? "0" + digits : digits;
            var result = new StringBuilder("1010");
            for (int i = 0; i < digits.Length; i += 2)
            {
                result.Append(Patterns[digits.Substring(i, 2)]);
            }

            return result.Append("1101").ToString();
        }
    }
}
