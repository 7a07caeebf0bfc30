/*
 * Key strings for the text editor, TypeScript and HTML settings pages.
 */
namespace Telerik.BlackDragon.Client.UI.Windows
{
    public static class TextEditorSettingsKeys
    {
        public const string TextEditorPageKey = "TextEditorPageKey";
        public const string TypeScriptPageKey = "TypeScriptPageKey";
        public const string HtmlPageKey = "HtmlPageKey";
    }
}
