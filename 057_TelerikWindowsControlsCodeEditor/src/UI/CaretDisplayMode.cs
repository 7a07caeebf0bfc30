/*
 * Caret shapes: normal line, full block, half block or quarter block.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public enum CaretDisplayMode
    {
        Normal,

        Block,

        HalfBlock,

        QuarterBlock
    }
}
