/*
 * Says whether an edit ends by being cancelled or committed.
 */
namespace Telerik.Windows.Controls.Data.DataForm
{
    public enum EditAction
    {
        Cancel,
        Commit
    }
}
