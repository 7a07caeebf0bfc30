using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// Code 128: 107 values of eleven modules (three bars, three gaps); start A/B/C (103-105), check value (start plus
    /// each value times its position, modulo 103), stop (106) and a closing two-module bar. This class picks the code
    /// set from the value: C for an even count of digits, A when it holds control characters, B otherwise.
    /// </summary>
    internal class Code128 : Symbology1D
    {
        private static readonly string[] Widths =
        {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "233111"
        };

        private static readonly List<string> Table = Widths.Select(w => Modules(w, 0)).ToList();

        /// <summary>
        /// The modules of each value, by value.
        /// </summary>
        public List<string> EncodingTable
        {
            get { return Table; }
        }

        /// <summary>
        /// The check value of the values from the start value on.
        /// </summary>
        public static int GetChecksum(int[] values)
        {
            int sum = values.Length > 0 ? values[0] : 0;
            for (int i = 1; i < values.Length; i++)
            {
                sum += i * values[i];
            }

            return sum % 103;
        }

        public string GetEncoding(string value)
        {
            List<int> values = this.ToValues(value ?? string.Empty);
            int check = GetChecksum(values.ToArray());
            this.CheckSum = this.CalculateCheckSum ? check.ToString() : string.Empty;
            if (this.CalculateCheckSum)
            {
                values.Add(check);
            }

            values.Add(106);
            return string.Concat(values.Select(v => Table[v])) + BarChar + BarChar;
        }

        /// <summary>
        /// The start value and the values of the characters.
        /// </summary>
        protected virtual List<int> ToValues(string value)
        {
            if (value.Length > 0 && value.Length % 2 == 0 && value.All(char.IsDigit))
            {
                return Code128C.Values(value);
            }

            return value.Any(c => c < 32) ? Code128A.Values(value) : Code128B.Values(value);
        }
    }

    /// <summary>
    /// Code 128 in code set A: upper case, digits, punctuation and control characters.
    /// </summary>
    internal class Code128A : Code128
    {
        private static readonly List<string> Characters = Enumerable.Range(0, 107).Select(v => v < 64 ? ((char)(v + 32)).ToString() : v < 96 ? ((char)(v - 64)).ToString() : string.Empty).ToList();

        /// <summary>
        /// The character of each value (empty for the function and code set values).
        /// </summary>
        public List<string> Charset
        {
            get { return Characters; }
        }

        internal static List<int> Values(string value)
        {
            var values = new List<int> { 103 };
            values.AddRange(value.Where(c => c < 96).Select(c => c < 32 ? c + 64 : c - 32));
            return values;
        }

        protected override List<int> ToValues(string value)
        {
            return Values(value);
        }
    }

    /// <summary>
    /// Code 128 in code set B: the printable ASCII characters.
    /// </summary>
    internal class Code128B : Code128
    {
        private static readonly List<string> Characters = Enumerable.Range(0, 107).Select(v => v < 96 ? ((char)(v + 32)).ToString() : string.Empty).ToList();

        /// <summary>
        /// The character of each value (empty for the function and code set values).
        /// </summary>
        public List<string> Charset
        {
            get { return Characters; }
        }

        internal static List<int> Values(string value)
        {
            var values = new List<int> { 104 };
            values.AddRange(value.Where(c => c >= 32 && c < 128).Select(c => c - 32));
            return values;
        }

        protected override List<int> ToValues(string value)
        {
            return Values(value);
        }
    }

    /// <summary>
    /// Code 128 in code set C: digit pairs; an odd count of digits gets a leading zero.
    /// </summary>
    internal class Code128C : Code128
    {
        private static readonly List<string> Pairs = Enumerable.Range(0, 107).Select(v => v < 100 ? v.ToString("00") : string.Empty).ToList();

        /// <summary>
        /// The digit pair of each value (empty for the function and code set values).
        /// </summary>
        public List<string> CodeSet
        {
            get { return Pairs; }
        }

        internal static List<int> Values(string value)
        {
            string digits = new string(value.Where(char.IsDigit).ToArray());
            digits = digits.Length % 2 == 1 ? "0" + digits : digits;
            var values = new List<int> { 105 };
            for (int i = 0; i < digits.Length; i += 2)
            {
                values.Add(int.Parse(digits.Substring(i, 2)));
            }

            return values;
        }

        protected override List<int> ToValues(string value)
        {
            return Values(value);
        }
    }
}
