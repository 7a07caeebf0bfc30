using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// POSTNET: digits, each five bars of which two are full height and three half height, between two full frame
    /// bars; check digit making the sum a multiple of ten. In the encoding a full bar is "1", a half bar "2", each
    /// followed by a gap.
    /// </summary>
    internal class Postnet : Symbology1D
    {
        private const char HalfBar = '2';

        private static readonly string[] Bars = { "11222", "22211", "22121", "22112", "21221", "21212", "21122", "12221", "12212", "12122" };

        /// <summary>
        /// The digits of the value.
        /// </summary>
        public static string ValidateValue(string value)
        {
            return new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        public string GetChecksum(string digits)
        {
            return ((10 - (digits.Sum(d => d - '0') % 10)) % 10).ToString();
        }

        public string GetEncoding(string value)
        {
            string digits = ValidateValue(value);
            this.CheckSum = this.CalculateCheckSum ? this.GetChecksum(digits) : string.Empty;
            string bars = BarChar + string.Concat((digits + this.CheckSum).Select(d => Bars[d - '0'])) + BarChar;
            var result = new StringBuilder();
            foreach (char bar in bars)
            {
                result.Append(bar).Append(GapChar);
            }

            return result.ToString(0, result.Length - 1);
        }

        /// <summary>
        /// A rectangle per bar: full bars a unit high, half bars the lower half.
        /// </summary>
        public static new GeometryGroup GenerateGeometry(string encoded)
        {
            var group = new GeometryGroup();
            for (int i = 0; i < encoded.Length; i++)
            {
                if (encoded[i] == BarChar[0])
                {
                    group.Children.Add(new RectangleGeometry(new Rect(i, 0, 1, 1)));
                }
                else if (encoded[i] == HalfBar)
                {
                    group.Children.Add(new RectangleGeometry(new Rect(i, 0.5, 1, 0.5)));
                }
            }

            return group;
        }
    }
}
