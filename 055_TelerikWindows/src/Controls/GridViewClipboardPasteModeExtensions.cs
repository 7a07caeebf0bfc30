/*
 * True only when pasteMode contains every bit of flag, so a combined flag requires all of its
 * parts.
 */
namespace Telerik.Windows.Controls
{
    internal static class GridViewClipboardPasteModeExtensions
    {
        internal static bool HasFlag(this GridViewClipboardPasteMode pasteMode, GridViewClipboardPasteMode flag)
        {
            return (pasteMode & flag) == flag;
        }
    }
}
