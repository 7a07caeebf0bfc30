/*
 * True only when every bit of flag is set in copyMode; a zero flag always returns true.
 */
namespace Telerik.Windows.Controls
{
    internal static class GridViewClipboardCopyModeExtensions
    {
        internal static bool HasFlag(this GridViewClipboardCopyMode copyMode, GridViewClipboardCopyMode flag)
        {
            return (copyMode & flag) == flag;
        }
    }
}
