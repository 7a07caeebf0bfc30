using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// Codabar: digits and - $ : / . +, each seven elements (four bars, three gaps), framed by the start and stop
    /// characters A-D (A and B when the value brings none), parted by a narrow gap; no check character.
    /// </summary>
    internal class Codebar : Symbology1D
    {
        private const string StartStop = "ABCD";

        private static readonly Dictionary<char, string> Patterns = Table(
            "0123456789-$:/.+" + StartStop,
            new[]
            {
                "nnnnnww", "nnnnwwn", "nnnwnnw", "wwnnnnn", "nnwnnwn", "wnnnnwn", "nwnnnnw", "nwnnwnn", "nwwnnnn", "wnnwnnn",
                "nnnwwnn", "nnwwnnn", "wnnnwnw", "wnwnnnw", "wnwnwnn", "nnwnwnw", "nnwwnwn", "nwnwnnw", "nnnwnww", "nnnwwwn"
            },
            2);

        public Dictionary<char, string> EncodingTable
        {
            get { return Patterns; }
        }

        /// <summary>
        /// The start/stop character used when the value brings none.
        /// </summary>
        public char Prefix
        {
            get { return 'A'; }
        }

        public string GetEncoding(string value)
        {
            string text = new string((value ?? string.Empty).ToUpperInvariant().Where(Patterns.ContainsKey).ToArray());
            bool framed = text.Length >= 2 && StartStop.IndexOf(text[0]) >= 0 && StartStop.IndexOf(text[text.Length - 1]) >= 0;
            string body = new string(text.Where(c => StartStop.IndexOf(c) < 0).ToArray());
            text = framed ? text[0] + body + text[text.Length - 1] : "A" + body + "B";
            return string.Join(GapChar, text.Select(c => Patterns[c]));
        }
    }
}
