/*
 * A row counts as valid only when it is non-null and has both an Item and an owning
 * GridViewDataControl.
 */
namespace Telerik.Windows.Controls.GridView
{
    static class GridViewRowExtensions
    {
        public static bool IsValid(this GridViewRowItem row)
        {
            if (row == null)
            {
                return false;
            }
            return row.Item != null && row.GridViewDataControl != null;
        }
    }
}
