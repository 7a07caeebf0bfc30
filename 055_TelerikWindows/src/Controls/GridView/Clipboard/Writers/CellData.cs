/*
 * Holds one cell's value and column for the clipboard writers. Key is true for real cells and for
 * NullCell, and false only for CancelledCell, which, like NullCell, has no value or column.
 */
namespace Telerik.Windows.Controls.GridView.Clipboard.Writers
{
    internal class CellData
    {
        public CellData(object value, GridViewColumn column)
        {
            this.Key = true;
            this.Value = value;
            this.Column = column;
        }

        private CellData()
        {
        }

        /// <summary>
        /// Each access returns a new instance.
        /// </summary>
        public static CellData NullCell
        {
            get { return new CellData() { Key = true }; }
        }

        public static CellData CancelledCell
        {
            get { return new CellData(); }
        }

        public bool Key { get; private set; }

        public object Value { get; private set; }

        public GridViewColumn Column { get; private set; }
    }
}
