/*
 * Compile-time defaults for the editor's font family and font size.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI
{
    internal static class CodeEditorDefaultSettings
    {
        public const string DEFAULT_FONT_FAMILY = "Consolas";

        public const double DEFAULT_FONT_SIZE = 16;
    }
}
