namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
	/// <summary>
	/// Represents the smallest recognizable (1D-based) bar code value (containing two point values and a surface value ^2).
	/// </summary>
	internal class Module1D
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Module1D"/> class 
        /// with specific values for module color between 0-white and 1-black, and for the module's width in the BarCode.
		/// </summary>
		/// <param name="color">Contains a numeric value for the color of the module.</param>
		/// <param name="width">Contains a numeric value for the width of the module (size relative to other modules in the control).</param>
		public Module1D(ModuleColor color, int width)
		{
			// Width is an integer count of modules; Module2D stores it as a double.
			this.Color = color;
			this.ModuleWidth = width;
		}

		/// The color of the module (0: white, 1: black)
		internal ModuleColor Color { get; set; }
		/// The size of the module 1-4
		internal int ModuleWidth { get; set; }
	}
}
