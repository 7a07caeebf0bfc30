/*
 * Outcome of a finished property grid edit: cancel or commit.
 */
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public enum PropertyGridEditEndedAction
    {
        Cancel,
        Commit
    }
}
