/*
 * Names of the shell's UI regions: the header toolbar, document tabs, active view, the status bar
 * with its pane bar and pane content, the navigator bar and content, find results and the magic
 * box. Each value equals its constant's name.
 */
namespace Telerik.BlackDragon.Client.Core
{
    public static class RegionNames
    {
        public const string HeaderToolBarRegion = "HeaderToolBarRegion";
        public const string DocumentTabsRegion = "DocumentTabsRegion";
        public const string ActiveViewRegion = "ActiveViewRegion";
        public const string StatusBarRegion = "StatusBarRegion";
        public const string StatusBarPaneBarRegion = "StatusBarPaneBarRegion";
        public const string StatusBarPaneContentRegion = "StatusBarPaneContentRegion";
        public const string NavigatorBarRegion = "NavigatorBarRegion";
        public const string NavigatorContentRegion = "NavigatorContentRegion";
        public const string FindResultsRegion = "FindResultsRegion";
        public const string MagicBoxRegion = "MagicBoxRegion";
    }
}
