/*
 * Display states of a touch selector: hidden, normal or centered.
 */
namespace Telerik.Windows.Controls.CodeEditor.Touch
{
    enum TouchSelectorState
    {
        Hidden,

        Normal,

        Center
    }
}
