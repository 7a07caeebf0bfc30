/*
 * Supplies the settings used for new browsers: databases, file-URL access and WebGL on, web
 * security and application cache off, windowless rendering at 60 frames per second.
 */
namespace Telerik.BlackDragon.Client.Modules.WebBrowser
{
    using Xilium.CefGlue;

    public static class Utilities
    {
        public static CefBrowserSettings DefaultBrowserSettings
        {
            get
            {
                // Each read builds a fresh object, so changing one browser's settings leaves other
                // browsers unaffected.
                return new CefBrowserSettings
                {
                    Databases = CefState.Enabled,
                    WebSecurity = CefState.Disabled,
                    ApplicationCache = CefState.Disabled,
                    FileAccessFromFileUrls = CefState.Enabled,
                    UniversalAccessFromFileUrls = CefState.Enabled,
                    WindowlessFrameRate = 60,
                    WebGL = CefState.Enabled
                };
            }
        }
    }
}
