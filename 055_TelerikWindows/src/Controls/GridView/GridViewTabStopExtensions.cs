/*
 * Tests whether either GridViewTabStop flag combination contains the other, by comparing their
 * bitwise intersection with each operand.
 */
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    internal static class GridViewTabStopExtensions
    {
        internal static bool IsGridViewTabStopSet(this GridViewTabStop setTabStop, GridViewTabStop tabStop)
        {
            GridViewTabStop set = setTabStop & tabStop;
            return set == tabStop || set == setTabStop;
        }
    }
}
