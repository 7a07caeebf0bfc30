/*
 * String names of app notifications for lifecycle events, the log port socket and refresh
 * requests, kept as compile-time constants so their values are built into every caller.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal static class AppNotifications
    {
        public const string AppDidFinishLunching = "com.telerik.app.didFinishLaunching";
        public const string AppWillResignActive = "com.telerik.app.willResignActive";
        public const string AppDidBecomeActive = "com.telerik.app.didBecomeActive";
        public const string AppWillTerminate = "com.telerik.app.willTerminate";
        public const string AppListeningOnLogPort = "com.telerik.app.listeningOnLogPort";
        public const string AppCloseLogSocket = "com.telerik.app.closeLogSocket";
        public const string AppRefreshWebView = "com.telerik.app.refreshWebView";
        public const string AppRefreshApp = "com.telerik.app.refreshApp";
    }
}
