/*
 * Hooks two points in the browser's lifetime for the owning control: browser closing and popup
 * creation.
 */
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;

namespace Welmelin.CefGlue.WPF
{
    public class WelmelinWpfCefLifeSpanHandler : WpfCefLifeSpanHandler
    {
        private readonly WelmelinWpfCefBrowser owner;

        public WelmelinWpfCefLifeSpanHandler(WelmelinWpfCefBrowser owner)
            :base(owner)
        {
            this.owner = owner;
        }
        
        protected override void OnBeforeClose(CefBrowser browser)
        {
            // Tells the owner's message router that this browser is closing, so the router can
            // drop work tied to it.
            owner.BrowserMessageRouter.OnBeforeClose(browser);
        }

        protected override bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
        {
            // Returning true cancels the popup in CEF, so links and scripts that would open a new
            // window open nothing.
            return true;
        }
    }
}
