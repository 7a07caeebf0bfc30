/*
 * String constants naming the layout region, the app dashboard content region and the window title
 * bar regions, so every region name is written in one shared place.
 */
namespace Telerik.BlackDragon.Client.UI
{
    public static class CoreRegions
    {
        public const string LayoutRegion = "LayoutRegion";

        public const string AppDashboardContent = "AppDashboardContent";

        public const string WindowTitleBarRegion = "WindowTitleBarRegion";
        public const string WindowTitleBarLeftRegion = "WindowTitleBarLeftRegion";
        public const string WindowTitleBarRightRegion = "WindowTitleBarRightRegion";
    }
}
