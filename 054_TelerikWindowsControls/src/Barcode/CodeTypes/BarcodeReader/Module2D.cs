namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
	/// <summary>
	/// Represents the smallest recognizable (2D-based) bar code value (containing four point values and a surface value ^2).
	/// </summary>
	internal class Module2D
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Module2D"/> class 
        /// with specific values for module's corner points (Upper Left, Upper Right, Lower left, and Lower Right) positions in a Cartesian index,
        /// module color - 0: white and 1: black, and module's width in the BarCode control.
		/// </summary>
		/// <param name="upperLeft">Contains values for the module's upper left corner point.</param>
		/// <param name="upperRight">Contains values for the module's upper right corner point.</param>
		/// <param name="lowerLeft">Contains values for the module's lower left corner point.</param>
		/// <param name="lowerRight">Contains values for the module's lower right corner point.</param>
		/// <param name="color">Contains a numeric value for the color of the module.</param>
		/// <param name="width">Contains a numeric value for the width of the module (size it takes on the control).</param>
		internal Module2D(ModuleColor color, double width, Point upperLeft, Point upperRight, Point lowerLeft, Point lowerRight)
		{
			// Corners are stored as given; nothing checks that they form a rectangle.
			this.UpperLeft = upperLeft;
			this.UpperRight = upperRight;
			this.LowerLeft = lowerLeft;
			this.LowerRight = lowerRight;
			this.Color = color;
			// Width is a double here, unlike the integer module count of Module1D.
			this.ModuleWidth = width;
		}

		/// <summary>
		/// Gets or sets the upper left point of the module in a Cartesian coordinate system.
		/// </summary>
		internal Point UpperLeft { get; set; }
		/// <summary>
		/// Gets or sets the upper right point of the module in a Cartesian coordinate system.
		/// </summary>
		internal Point UpperRight { get; set; }
		/// <summary>
		/// Gets or sets the lower left point of the module in a Cartesian coordinate system.
		/// </summary>
		internal Point LowerLeft { get; set; }
		/// <summary>
		/// Gets or sets the lower right point of the module in a Cartesian coordinate system.
		/// </summary>
		internal Point LowerRight { get; set; }
		/// <summary>
		/// Gets or sets the module's color (0: white, 1: black).
		/// </summary>
		internal ModuleColor Color { get; set; }
		/// <summary>
		/// Gets or sets the module's size (1-4).
		/// </summary>
		internal double ModuleWidth { get; set; }
	}
}
