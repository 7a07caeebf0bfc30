/*
 * Item selection modes; None is zero and the default, and MouseClickAndRectangle combines the two
 * others.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum ItemSelectionMode
    {
        None,
        MouseClick,
        Rectangle,
        MouseClickAndRectangle
    }
}
