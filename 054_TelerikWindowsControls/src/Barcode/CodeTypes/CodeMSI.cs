using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// MSI (Modified Plessey): digits, each four bits from the highest, a one bit "110" and a zero bit "100", between
    /// the start "110" and the stop "1001"; the check digits follow the chosen algorithm.
    /// </summary>
    internal class CodeMSI : Symbology1D
    {
        private static readonly Dictionary<char, string> Patterns = Enumerable.Range(0, 10).ToDictionary(
            d => (char)('0' + d),
            d => string.Concat(Enumerable.Range(0, 4).Select(i => ((d >> (3 - i)) & 1) == 1 ? "110" : "100")));

        public CheckMSI Algorithm { get; set; }

        /// <summary>
        /// The twelve modules of each digit.
        /// </summary>
        public Dictionary<char, string> EncodingTable
        {
            get { return Patterns; }
        }

        /// <summary>
        /// The digits of the value.
        /// </summary>
        public static string ValidateValue(string value)
        {
            return new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        public string GetChecksum(string digits)
        {
            switch (this.Algorithm)
            {
                case CheckMSI.Modulo11:
                    return Modulo11(digits);
                case CheckMSI.Modulo1010:
                    string first = Modulo10(digits);
                    return first + Modulo10(digits + first);
                case CheckMSI.Modulo1110:
                    string eleven = Modulo11(digits);
                    return eleven + Modulo10(digits + eleven);
                default:
                    return Modulo10(digits);
            }
        }

        public string GetEncoding(string value)
        {
            string digits = ValidateValue(value);
            this.CheckSum = this.CalculateCheckSum ? this.GetChecksum(digits) : string.Empty;
            var result = new StringBuilder("110");
            foreach (char digit in digits + this.CheckSum)
            {
                result.Append(Patterns[digit]);
            }

            return result.Append("1001").ToString();
        }

        /// <summary>
        /// Luhn: every second digit from the rightmost doubled (its digits summed), the check makes the sum a multiple of ten.
        /// </summary>
        internal static string Modulo10(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                sum += i % 2 == 0 ? (d * 2 / 10) + (d * 2 % 10) : d;
            }

            return ((10 - (sum % 10)) % 10).ToString();
        }

        /// <summary>
        /// Weights 2 to 7 from the rightmost digit, the check makes the sum a multiple of eleven (10 is written as two digits).
        /// </summary>
        internal static string Modulo11(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                sum += (digits[digits.Length - 1 - i] - '0') * ((i % 6) + 2);
            }

            return ((11 - (sum % 11)) % 11).ToString();
        }
    }
}
