// Stand-in for the Xilium.CefGlue (Chromium/CEF) start arguments, settings and window description.
namespace Xilium.CefGlue
{
    using System;

    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args)
        {
            this.Args = args;
        }

        public string[] Args { get; private set; }
    }

    /// <summary>
    /// CefRuntime.Initialize in this stub ignores these settings, where CEF starts the engine with
    /// them.
    /// </summary>
    public sealed class CefSettings
    {
        public string BrowserSubprocessPath { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public bool SingleProcess { get; set; }
        public bool NoSandbox { get; set; }
        public string CachePath { get; set; }
        public string LogFile { get; set; }
        public CefLogSeverity LogSeverity { get; set; }
        public string JavaScriptFlags { get; set; }
        public int RemoteDebuggingPort { get; set; }
    }

    public sealed class CefBrowserSettings
    {
        public int WindowlessFrameRate { get; set; }
        public CefState FileAccessFromFileUrls { get; set; }
        public CefState UniversalAccessFromFileUrls { get; set; }
        public CefState WebSecurity { get; set; }
        public CefState ApplicationCache { get; set; }
        public CefState Databases { get; set; }
        public CefState WebGL { get; set; }
    }

    public sealed class CefWindowInfo
    {
        private CefWindowInfo()
        {
        }

        public IntPtr ParentHandle { get; private set; }
        public bool WindowlessRendering { get; private set; }
        public bool TransparentPainting { get; private set; }

        public static CefWindowInfo Create()
        {
            return new CefWindowInfo();
        }

        public void SetAsWindowless(IntPtr parentHandle, bool transparent)
        {
            this.ParentHandle = parentHandle;
            this.WindowlessRendering = true;
            this.TransparentPainting = transparent;
        }
    }

    public sealed class CefPopupFeatures
    {
    }

    public sealed class CefContextMenuParams
    {
    }
}
