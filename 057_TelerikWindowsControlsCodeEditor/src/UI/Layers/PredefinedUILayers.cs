/*
 * Names of the predefined UI layers: text, selection, folding, text underline, highlight, border
 * and tooltip. Because they are constants, callers compile the string values in.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    public static class PredefinedUILayers
    {
        public const string Text = "Text";

        public const string Selection = "Selection";

        public const string Folding = "Folding";
        
        public const string TextUnderline = "TextUnderline";

        public const string TextHighlight = "TextHighlight";

        public const string TextBorder = "TextBorder";

        public const string TextToolTip = "TextToolTip";
    }
}
