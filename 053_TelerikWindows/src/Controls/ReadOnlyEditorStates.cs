/*
 * Three editor states: default, read-only and disabled.
 */
namespace Telerik.Windows.Controls
{
    public enum ReadOnlyEditorStates
    {
        Default,
        ReadOnly,
        Disabled
    }
}
