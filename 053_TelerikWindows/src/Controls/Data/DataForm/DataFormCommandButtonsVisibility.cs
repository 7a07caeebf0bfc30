/*
 * Combinable data form button flags; All is 63, the sum of all six flags.
 */
namespace Telerik.Windows.Controls.Data.DataForm
{
    using System;

    [Flags]
    public enum DataFormCommandButtonsVisibility
    {
        None = 0,
        Add = 1,
        Delete = 2,
        Edit = 4,
        Navigation = 8,
        Commit = 16,
        Cancel = 32,
        All = 63
    }
}
