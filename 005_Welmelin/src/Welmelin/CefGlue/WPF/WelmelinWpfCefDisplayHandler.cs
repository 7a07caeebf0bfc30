/*
 * Forwards JavaScript console output from CEF to the owning control as an event.
 */
using System.Windows;
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;

namespace Welmelin.CefGlue.WPF
{
    public class WelmelinWpfCefDisplayHandler : WpfCefDisplayHandler
    {
        private readonly WelmelinWpfCefBrowser owner;

        public WelmelinWpfCefDisplayHandler(WelmelinWpfCefBrowser owner)
            :base(owner)
        {
            this.owner = owner;
        }
        protected override bool OnConsoleMessage(CefBrowser browser, string message, string source, int line)
        {
            ConsoleMessageEventArgs eventArgs = new ConsoleMessageEventArgs(message, source, line);
            owner.OnConsoleMessage(eventArgs);
            // Returning the event's Handled flag lets a subscriber stop CEF from also writing the
            // message to its own console output.
            return eventArgs.Handled;
        }
    }
}
