/*
 * Selection modes: simple, running through the text, or rectangular.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public enum TextSelectionMode
    {
        Simple,

        Rectangle
    }
}
