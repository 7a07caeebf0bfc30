using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Barcode
{
	/// <summary>
	/// The base symbology for the 1D barcode types.
	/// </summary>
    internal abstract class Symbology1D : SymbologyBase
	{
        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        private string checkSum;
        public string CheckSum
        {
            get { return checkSum; }
            set { checkSum = value; }
        }

		/// <summary>
		/// The value that represents the gap between the bars in the barcode.
		/// </summary>
        public static readonly string GapChar = "0";
		/// <summary>
		/// The value that represents a bar in the barcode.
		/// </summary>
		public static readonly string BarChar = "1";

        /// <summary>
        /// One filled rectangle, a module wide and a unit high, per run of bar modules; the path is stretched over the
        /// grid, so a module is one unit across.
        /// </summary>
        public static GeometryGroup GenerateGeometry(string encoded)
        {
            var group = new GeometryGroup();
            int start = -1;
            for (int i = 0; i <= encoded.Length; i++)
            {
                bool bar = i < encoded.Length && encoded[i] == BarChar[0];
                if (bar && start < 0)
                {
                    start = i;
                }
                else if (!bar && start >= 0)
                {
                    group.Children.Add(new RectangleGeometry(new Rect(start, 0, i - start, 1)));
                    start = -1;
                }
            }

            return group;
        }

        /// <summary>
        /// Modules of a pattern of element widths ("n"/"w" or digits), starting with a bar and alternating with gaps.
        /// </summary>
        internal static string Modules(string widths, int wide)
        {
            var result = new StringBuilder();
            for (int i = 0; i < widths.Length; i++)
            {
                int width = widths[i] == 'n' ? 1 : widths[i] == 'w' ? wide : widths[i] - '0';
                result.Append(i % 2 == 0 ? BarChar[0] : GapChar[0], width);
            }

            return result.ToString();
        }

        /// <summary>
        /// A table of module strings from the element widths of each character.
        /// </summary>
        internal static Dictionary<char, string> Table(string characters, string[] widths, int wide)
        {
            var table = new Dictionary<char, string>();
            for (int i = 0; i < characters.Length; i++)
            {
                table[characters[i]] = Modules(widths[i], wide);
            }

            return table;
        }

        /// <summary>
        /// The characters of the value that the table holds, in order.
        /// </summary>
        internal static string Keep(string value, IDictionary<char, string> table)
        {
            return new string((value ?? string.Empty).Where(table.ContainsKey).ToArray());
        }
    }
}
