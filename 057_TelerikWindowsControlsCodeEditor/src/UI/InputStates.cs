/*
 * Input modes: standard typing or IME composition.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public enum InputStates
    {
        Standard,

        IME
    }
}
