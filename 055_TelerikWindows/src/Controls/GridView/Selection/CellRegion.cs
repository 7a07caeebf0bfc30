using System;
using System.Globalization;

namespace Telerik.Windows.Controls.GridView.Selection
{
    /// <summary>
    /// A rectangle of grid cells: columns are display indices and rows are item indices; Right and
    /// Bottom are inclusive. A region with no width or no height is empty.
    /// </summary>
    internal struct CellRegion
    {
        /// <summary>
        /// The region that holds no cell.
        /// </summary>
        public static readonly CellRegion Empty = new CellRegion(0, 0, 0, 0);

        public CellRegion(int left, int top, int width, int height)
            : this()
        {
            this.UpdateBounds(left, top, width, height);
        }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// The last column; setting it keeps Left and changes Width.
        /// </summary>
        public int Right
        {
            get { return this.Left + this.Width - 1; }
            set { this.Width = value - this.Left + 1; }
        }

        /// <summary>
        /// The last row; setting it keeps Top and changes Height.
        /// </summary>
        public int Bottom
        {
            get { return this.Top + this.Height - 1; }
            set { this.Height = value - this.Top + 1; }
        }

        /// <summary>
        /// The number of cells.
        /// </summary>
        public int Size
        {
            get { return this.IsEmpty ? 0 : this.Width * this.Height; }
        }

        public bool IsEmpty
        {
            get { return this.Width <= 0 || this.Height <= 0; }
        }

        /// <summary>
        /// The region from its top-left to its bottom-right cell, both inclusive.
        /// </summary>
        public static CellRegion CreateFromPoints(int left, int top, int right, int bottom)
        {
            return new CellRegion(left, top, right - left + 1, bottom - top + 1);
        }

        public void UpdateBounds(int left, int top, int width, int height)
        {
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Left={0}, Top={1}, Width={2}, Height={3}", this.Left, this.Top, this.Width, this.Height);
        }
    }

    /// <summary>
    /// The position of one cell: a column display index and an item index.
    /// </summary>
    internal struct CellLocation
    {
        public CellLocation(int columnIndex, int rowIndex)
            : this()
        {
            this.ColumnIndex = columnIndex;
            this.RowIndex = rowIndex;
        }

        public int ColumnIndex { get; set; }

        public int RowIndex { get; set; }

        /// <summary>
        /// True when neither index is negative.
        /// </summary>
        public bool IsValid()
        {
            return this.ColumnIndex >= 0 && this.RowIndex >= 0;
        }

        /// <summary>
        /// True when the grid has a column and an item at this location.
        /// </summary>
        public bool ExistsForDataControl(GridViewDataControl dataControl)
        {
            return this.IsValid() && dataControl != null
                && this.ColumnIndex < dataControl.Columns.Count
                && this.RowIndex < dataControl.Items.Count;
        }

        /// <summary>
        /// The one-cell region at this location.
        /// </summary>
        public CellRegion ToRegion()
        {
            return new CellRegion(this.ColumnIndex, this.RowIndex, 1, 1);
        }
    }
}
