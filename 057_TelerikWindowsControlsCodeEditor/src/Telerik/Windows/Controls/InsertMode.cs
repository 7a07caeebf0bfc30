/*
 * Typing modes: Insert adds characters, while Overwrite replaces them.
 */
namespace Telerik.Windows.Controls
{
    public enum InsertMode
    {
        Insert,

        Overwrite
    }
}
