/*
 * Eight margin placements: each side of the editor, plain or scrollable.
 */
namespace Telerik.BlackDragon.Client.UI.Editor
{
    public enum MarginLocation { Right, ScrollableRight, Left, ScrollableLeft, Bottom, ScrollableBottom, Top, ScrollableTop }
}
