using System;

namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
	/// <summary>
	/// Represents a 2D bar code value - a row inside a matrix.
	/// </summary>
	internal class SingleSegment
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SingleSegment"/> class with specific values for the column where
        /// the segment was found and the start and end position, and the color.
		/// </summary>
		/// <param name="columnIndex">Index of the column of the segment in the matrix.</param>
		/// <param name="rowStart">Starting position of the segment in the column.</param>
		/// <param name="rowEnd">Ending position of the segment in the column.</param>
		/// <param name="color">Dark/bright value.</param>
		/// <param name="originalColor">Original value of the color (the value in the source).</param>
		/// <param name="isOrdered">Determines if the value relates to a dark-gap-dark succession.</param>
        public SingleSegment(int columnIndex, int rowStart, int rowEnd, ModuleColor color, long originalColor, bool isOrdered = false)
		{
			// OriginalColor keeps the raw source value, while SegmentColor holds the reduced dark
			// or bright value.
			this.OriginalColor = originalColor;
			this.ColumnIndex = columnIndex;
			this.StartRowIndex = rowStart;
			this.EndRowIndex = rowEnd;
			this.SegmentColor = color;
			// Defaults to false when the caller does not pass it.
			this.IsOrdered = isOrdered;
		}

		/// <summary>
        /// Gets or sets a value indicating whether the <see cref="SingleSegment"/> value relates to a dark-gap-dark succession.
		/// </summary>
		internal bool IsOrdered { get; set; }
		/// <summary>
		/// Gets or sets the color value of this particular segment.
		/// </summary>
		internal ModuleColor SegmentColor { get; set; }
		/// <summary>
		/// Gets or sets the original value (in raw domains).
		/// </summary>
		internal long OriginalColor { get; set; }
		/// <summary>
		/// Gets or sets the index of the column of the segment in the matrix.
		/// </summary>
		internal int ColumnIndex { get; set; }
		/// <summary>
		/// Gets or sets the starting position of the segment in the column.
		/// </summary>
		internal int StartRowIndex { get; set; }
		/// <summary>
		/// Gets or sets the ending position of the segment in the column.
		/// </summary>
		internal int EndRowIndex { get; set; }
	}
}
