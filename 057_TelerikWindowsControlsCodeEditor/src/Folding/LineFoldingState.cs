/*
 * Folding state of a line: unfolded, opening a folded region, or hidden inside one.
 */
namespace Telerik.Windows.Controls.CodeEditor.Folding
{
    public enum LineFoldingState
    {
        Unfolded,

        FirstLineInFoldedRegion,

        Folded
    }
}
