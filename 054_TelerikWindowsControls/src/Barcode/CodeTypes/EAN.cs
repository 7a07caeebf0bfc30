using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// The EAN/UPC family: each digit seven modules in one of three forms (L odd parity, G even parity, R the right
    /// half), between the start guard, the centre guard and the end guard; check digit modulo 10 with weights 3 and 1
    /// from the right.
    /// </summary>
    internal abstract class EANBase : Symbology1D
    {
        public static readonly string Prefix = "101";

        public static readonly string Center = "01010";

        public static readonly string Suffix = "101";

        internal static readonly string[] LCodes = { "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };

        internal static readonly string[] RCodes = LCodes.Select(l => new string(l.Select(c => c == '0' ? '1' : '0').ToArray())).ToArray();

        internal static readonly string[] GCodes = RCodes.Select(r => new string(r.Reverse().ToArray())).ToArray();

        /// <summary>
        /// The seven modules of each digit form, keyed by the form ("0" L, "1" G, "2" R) and the digit.
        /// </summary>
        internal static readonly Dictionary<string, string> Forms = Enumerable.Range(0, 30).ToDictionary(
            i => (i / 10).ToString() + (i % 10),
            i => (i < 10 ? LCodes : i < 20 ? GCodes : RCodes)[i % 10]);

        public Dictionary<string, string> Encoding
        {
            get { return Forms; }
        }

        public string LeadingTextboxText { get; protected set; }

        public string LeftTextboxText { get; protected set; }

        public string RightTextboxText { get; protected set; }

        public string EndTextboxText { get; protected set; }

        /// <summary>
        /// The check digit of the digits.
        /// </summary>
        public string GetChecksum(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                sum += (digits[digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            }

            return ((10 - (sum % 10)) % 10).ToString();
        }

        /// <summary>
        /// The first digits of the value, filled up with zeros in front to the count.
        /// </summary>
        internal static string Digits(string value, int count)
        {
            string digits = new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
            digits = digits.Length > count ? digits.Substring(0, count) : digits;
            return digits.PadLeft(count, '0');
        }

        /// <summary>
        /// The modules of the digits, each in the form (L, G or R) the parity string gives.
        /// </summary>
        internal static string Encode(string digits, string parity)
        {
            var result = new StringBuilder();
            for (int i = 0; i < digits.Length; i++)
            {
                string[] codes = parity[i] == 'L' ? LCodes : parity[i] == 'G' ? GCodes : RCodes;
                result.Append(codes[digits[i] - '0']);
            }

            return result.ToString();
        }
    }

    /// <summary>
    /// EAN-13: twelve digits and the check digit; the first digit is carried by the L/G parity of the left half.
    /// </summary>
    internal class EAN13 : EANBase
    {
        internal static readonly string[] Parities = { "LLLLLL", "LLGLGG", "LLGGLG", "LLGGGL", "LGLLGG", "LGGLLG", "LGGGLL", "LGLGLG", "LGLGGL", "LGGLGL" };

        public string GetEncoding(string value)
        {
            string digits = Digits(value, 12);
            digits += this.GetChecksum(digits);
            this.CheckSum = digits.Substring(12);
            this.LeadingTextboxText = digits.Substring(0, 1);
            this.LeftTextboxText = digits.Substring(1, 6);
            this.RightTextboxText = digits.Substring(7);
            return Encode(digits.Substring(1), Parities[digits[0] - '0'] + "RRRRRR");
        }
    }

    /// <summary>
    /// EAN-8: seven digits and the check digit, four in each half.
    /// </summary>
    internal class EAN8 : EANBase
    {
        public string GetEncoding(string value)
        {
            string digits = Digits(value, 7);
            digits += this.GetChecksum(digits);
            this.CheckSum = digits.Substring(7);
            this.LeftTextboxText = digits.Substring(0, 4);
            this.RightTextboxText = digits.Substring(4);
            return Encode(digits, "LLLLRRRR");
        }
    }

    /// <summary>
    /// UPC-A: eleven digits and the check digit, six in each half; the number system digit is printed in front.
    /// </summary>
    internal class UPCA : EANBase
    {
        public string GetEncoding(string value)
        {
            string digits = Digits(value, 11);
            digits += this.GetChecksum(digits);
            this.CheckSum = digits.Substring(11);
            this.LeadingTextboxText = digits.Substring(0, 1);
            this.LeftTextboxText = digits.Substring(1, 5);
            this.RightTextboxText = digits.Substring(6);
            this.EndTextboxText = string.Empty;
            return Encode(digits, "LLLLLLRRRRRR");
        }
    }

    /// <summary>
    /// UPC-E: the six digits of a zero-suppressed UPC-A number (number system 0 or 1), their L/G parity given by the
    /// check digit of the full number; the check digit's own bars follow in L form.
    /// </summary>
    internal class UPCE : EANBase
    {
        public static new readonly string Suffix = "010101";

        internal static readonly string[] Parities = { "GGGLLL", "GGLGLL", "GGLLGL", "GGLLLG", "GLGGLL", "GLLGGL", "GLLLGG", "GLGLGL", "GLGLLG", "GLLGLG" };

        public string GetEncoding(string value)
        {
            string digits = new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
            string numberSystem = digits.Length >= 7 && digits[0] == '1' ? "1" : "0";
            digits = digits.Length >= 7 ? digits.Substring(1) : digits;
            digits = Digits(digits, 6);
            string check = this.GetChecksum(numberSystem + Expand(digits));
            this.CheckSum = check;
            this.LeadingTextboxText = numberSystem;
            this.LeftTextboxText = digits;
            this.EndTextboxText = check;
            string parity = Parities[check[0] - '0'];
            if (numberSystem == "1")
            {
                parity = new string(parity.Select(p => p == 'L' ? 'G' : 'L').ToArray());
            }

            return Encode(digits, parity) + LCodes[check[0] - '0'];
        }

        /// <summary>
        /// The ten digits (manufacturer and product) of the UPC-A number that the six UPC-E digits stand for.
        /// </summary>
        internal static string Expand(string d)
        {
            switch (d[5])
            {
                case '0':
                case '1':
                case '2':
                    return d.Substring(0, 2) + d[5] + "0000" + d.Substring(2, 3);
                case '3':
                    return d.Substring(0, 3) + "00000" + d.Substring(3, 2);
                case '4':
                    return d.Substring(0, 4) + "00000" + d[4];
                default:
                    return d.Substring(0, 5) + "0000" + d[5];
            }
        }
    }

    /// <summary>
    /// The two- and five-digit add-ons of EAN/UPC: a start guard, then the digits in L/G parity parted by "01".
    /// </summary>
    internal abstract class UPCSupplement : Symbology1D
    {
        private static readonly Dictionary<string, string> Table = EANBase.Forms.Where(f => f.Key[0] != '2')
            .Concat(new[] { new KeyValuePair<string, string>(string.Empty, "1011") })
            .ToDictionary(f => f.Key, f => f.Value);

        /// <summary>
        /// The L and G forms of the digits (keyed as for EAN), and the start guard under the empty key.
        /// </summary>
        public Dictionary<string, string> Encoding
        {
            get { return Table; }
        }

        protected abstract int Length { get; }

        /// <summary>
        /// The first digits of the value, filled up with zeros in front to the add-on's length.
        /// </summary>
        public string ValidateValue(string value)
        {
            return EANBase.Digits(value, this.Length);
        }

        public abstract string GetParity(string digits);

        public string GetEncoding(string value)
        {
            string digits = this.ValidateValue(value);
            string parity = this.GetParity(digits);
            var parts = digits.Select((d, i) => (parity[i] == 'L' ? EANBase.LCodes : EANBase.GCodes)[d - '0']);
            return Table[string.Empty] + string.Join("01", parts);
        }
    }

    /// <summary>
    /// The two-digit add-on: the parity is given by the value modulo 4.
    /// </summary>
    internal class UPCSupplement2 : UPCSupplement
    {
        private static readonly string[] Parities = { "LL", "LG", "GL", "GG" };

        protected override int Length
        {
            get { return 2; }
        }

        public override string GetParity(string digits)
        {
            return Parities[int.Parse(digits) % 4];
        }
    }

    /// <summary>
    /// The five-digit add-on: the parity is given by its check digit (3 times the odd places plus 9 times the even
    /// places, modulo 10), which is not itself encoded.
    /// </summary>
    internal class UPCSupplement5 : UPCSupplement
    {
        private static readonly string[] Parities = { "GGLLL", "GLGLL", "GLLGL", "GLLLG", "LGGLL", "LLGGL", "LLLGG", "LGLGL", "LGLLG", "LLGLG" };

        protected override int Length
        {
            get { return 5; }
        }

        public int GetChecksum(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                sum += (digits[i] - '0') * (i % 2 == 0 ? 3 : 9);
            }

            return sum % 10;
        }

        public override string GetParity(string digits)
        {
            return Parities[this.GetChecksum(digits)];
        }
    }
}
