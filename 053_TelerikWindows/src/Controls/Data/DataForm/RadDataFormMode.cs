/*
 * Three data form modes: adding a new item, editing, or read-only.
 */
namespace Telerik.Windows.Controls.Data.DataForm
{
    public enum RadDataFormMode
    {
        AddNew,
        Edit,
        ReadOnly
    }
}
