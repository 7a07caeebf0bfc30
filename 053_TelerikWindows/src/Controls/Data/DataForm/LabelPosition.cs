/*
 * Two label placements for the data form: beside or above.
 */
namespace Telerik.Windows.Controls.Data.DataForm
{
    public enum LabelPosition
    {
        Beside,
        Above
    }
}
