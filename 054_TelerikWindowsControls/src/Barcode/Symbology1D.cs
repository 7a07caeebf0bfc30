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
    }
}
