/*
 * Wrapping modes: none, or wrapping at words.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public enum WordWrapMode
    {
        None,
        
        Word,
    }
}
