/*
 * Holds a minimum and a maximum value, together with the row and column index of the cell each one
 * came from. It only carries data and runs no checks.
 */
namespace Telerik.Windows.Controls.HeatMap
{
    internal class ColorizerRegionInfo
    {
        public int RowIndexOfMinimum
        {
            get;
            set;
        }

        public int ColumnIndexOfMinimum
        {
            get;
            set;
        }

        public int RowIndexOfMaximum
        {
            get;
            set;
        }

        public int ColumnIndexOfMaximum
        {
            get;
            set;
        }

        public double Minimum
        {
            get;
            set;
        }

        public double Maximum
        {
            get;
            set;
        }
    }
}
