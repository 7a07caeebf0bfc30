/*
 * Two label anchor corners; TopLeft is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum LabelLocationMode
    {
        TopLeft,
        BottomRight
    }
}
