/*
 * Names for the general settings category and for the text editor and TypeScript settings pages.
 */
namespace Telerik.BlackDragon.Client.UI
{
    public static class SettingsTabsConstants
    {
        // Categories
        public const string GeneralCategory = "General";

        // Pages
        public const string TextEditorPageName = "Text Editor";
        public const string TypeScriptPageName = "TypeScript";
    }
}
