/*
 * String constants shared across the code: three ClientRenderer message names, one WebBrowser
 * message name, and the local and file scheme names.
 */
namespace Welmelin.CefGlue.WPF
{
    public static class Constants
    {
        /// <summary>
        /// These are static readonly rather than const, so their values are read at run time
        /// instead of being copied into callers at compile time.
        /// </summary>
        public static readonly string ContextCreatedMessageName = "ClientRenderer.ContextCreated";
        public static readonly string ContextReleasedMessageName = "ClientRenderer.ContextReleased";
        public static readonly string ExecuteBoundMethodMessageName = "ClientRenderer.ExecuteBoundMethod";
        public static readonly string ObjectsToBindMessageName = "WebBrowser.ObjectsToBind";
        public static readonly string LocalSchemeName = "local";
        public static readonly string FileSchemeName = "file";
    }
}
