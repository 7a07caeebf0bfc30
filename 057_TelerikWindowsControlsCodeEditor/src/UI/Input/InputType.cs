/*
 * Kinds of pointer input: mouse or touch.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.Input
{
    enum InputType
    {
        Mouse, 
        Touch
    }
}
