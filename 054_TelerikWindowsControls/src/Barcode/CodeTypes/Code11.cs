using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// Code 11: digits and '-', each five elements (bar, gap, bar, gap, bar) of which one or two are wide, framed by
    /// the start/stop character; check digit C (and K from ten characters on) modulo 11.
    /// </summary>
    internal class Code11 : Symbology1D
    {
        private const string Characters = "0123456789-";

        private static readonly Dictionary<char, string> Patterns = Table(
            Characters + "*",
            new[] { "nnnnw", "wnnnw", "nwnnw", "wwnnn", "nnwnw", "wnwnn", "nwwnn", "nnnww", "wnnwn", "wnnnn", "nnwnn", "nnwwn" },
            2);

        public Dictionary<char, string> EncodingTable
        {
            get { return Patterns; }
        }

        /// <summary>
        /// The value with the characters Code 11 can't hold left out.
        /// </summary>
        public string ValidateValue(string value)
        {
            return Keep(value, Patterns.Where(p => p.Key != '*').ToDictionary(p => p.Key, p => p.Value));
        }

        /// <summary>
        /// The check characters of the value: C, then K when the value has ten characters or more.
        /// </summary>
        public string GetChecksum(string value)
        {
            char c = CheckCharacter(value, 10);
            return value.Length >= 10 ? c.ToString() + CheckCharacter(value + c, 9) : c.ToString();
        }

        public string GetEncoding(string value)
        {
            this.CheckSum = this.CalculateCheckSum ? this.GetChecksum(value) : string.Empty;
            var result = new StringBuilder();
            foreach (char character in "*" + value + this.CheckSum + "*")
            {
                result.Append(Patterns[character]).Append(GapChar);
            }

            return result.ToString(0, result.Length - 1);
        }

        private static char CheckCharacter(string value, int maxWeight)
        {
            int sum = 0;
            for (int i = 0; i < value.Length; i++)
            {
                int weight = ((value.Length - 1 - i) % maxWeight) + 1;
                sum += weight * Characters.IndexOf(value[i]);
            }

            return Characters[sum % 11];
        }
    }
}
