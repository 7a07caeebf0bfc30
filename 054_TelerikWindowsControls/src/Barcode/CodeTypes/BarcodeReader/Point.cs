namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
	/// <summary>
	/// Defines a bar code representing a 2D location entry in Cartesian index terms for a 2D bar code.
	/// </summary>
	internal class Point
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Point"/> class with specific values for the x and y location
        /// in a Cartesian index.
		/// </summary>
		/// <param name="x">x value of the location in a Cartesian index.</param>
		/// <param name="y">y value of the location in a Cartesian index.</param>
		internal Point(double x, double y)
		{
			// Coordinates are not validated; any double, including negative, is accepted.
			this.X = x;
			this.Y = y;
		}

		internal double X { get; set; }

		internal double Y { get; set; }
	}
}
