/*
 * Runs as a CEF subprocess: wraps the command-line arguments and passes them, with a WPF CEF app,
 * to CefRuntime.ExecuteProcess.
 */
namespace Telerik.BlackDragon.Client.Modules.WebBrowser.Subprocess
{
    using System;
    using Welmelin.CefGlue.WPF;
    using Xilium.CefGlue;

    public class WebBrowserSubprocess
    {
        #region Methods

        public static void Main(string[] args)
        {
            var mainArgs = new CefMainArgs(args);
            var cefApp = new WelmelinWpfCefApp();
            // IntPtr.Zero passes no sandbox information.
            CefRuntime.ExecuteProcess(mainArgs, cefApp, IntPtr.Zero);
        }

        #endregion
    }
}
