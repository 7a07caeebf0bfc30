/*
 * Pairs an item index with a column to locate one cell.
 */
namespace Telerik.Windows.Controls.GridView
{
    internal class NavigationCellInfo
    {
        public int ItemIndex { get; set; }

        public GridViewColumn Column { get; set; }
    }
}
