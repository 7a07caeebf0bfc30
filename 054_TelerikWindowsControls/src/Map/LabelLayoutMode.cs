/*
 * Two label layout modes; Between is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum LabelLayoutMode
    {
        Between,
        Center
    }
}
