// Stand-in for the Xilium.CefGlue (Chromium/CEF) browser, its host, frames, requests and responses. No page is
// loaded or painted: the objects keep what the code sets on them and hand lifetime notices to the client.
namespace Xilium.CefGlue
{
    using System.Collections.Specialized;
    using System.Threading;

    public sealed class CefBrowser
    {
        private static int lastIdentifier;

        private readonly CefBrowserHost host;
        private readonly CefFrame mainFrame;

        internal CefBrowser(CefClient client, string url)
        {
            this.Identifier = Interlocked.Increment(ref lastIdentifier);
            this.host = new CefBrowserHost(this, client);
            this.mainFrame = new CefFrame(this, url);
        }

        public int Identifier { get; private set; }

        /// <summary>
        /// Never true: no engine loads anything.
        /// </summary>
        public bool IsLoading
        {
            get { return false; }
        }

        public CefBrowserHost GetHost()
        {
            return this.host;
        }

        public CefFrame GetMainFrame()
        {
            return this.mainFrame;
        }

        /// <summary>
        /// Does nothing here, while CEF reloads the page bypassing the cache.
        /// </summary>
        public void ReloadIgnoreCache()
        {
        }

        /// <summary>
        /// There is no other process to receive the message, so it is not sent.
        /// </summary>
        public bool SendProcessMessage(CefProcessId target, CefProcessMessage message)
        {
            return false;
        }
    }

    public sealed class CefBrowserHost
    {
        private readonly CefBrowser browser;
        private readonly CefClient client;
        private double zoomLevel;

        internal CefBrowserHost(CefBrowser browser, CefClient client)
        {
            this.browser = browser;
            this.client = client;
        }

        public bool IsMouseCursorChangeDisabled { get; private set; }

        public CefClient GetClient()
        {
            return this.client;
        }

        /// <summary>
        /// Creates the browser object and tells the client's life span handler that it exists.
        /// </summary>
        public static void CreateBrowser(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings settings, string url)
        {
            var browser = new CefBrowser(client, url);
            // CEF creates the browser asynchronously and reports it to the life span handler
            // later; this stub notifies the client before CreateBrowser returns.
            client.NotifyAfterCreated(browser);
        }

        /// <summary>
        /// Tells the client's life span handler that the browser is going away.
        /// </summary>
        public void CloseBrowser(bool forceClose)
        {
            this.client.NotifyBeforeClose(this.browser);
        }

        public void ShowDevTools(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings settings, CefPoint inspectElementAt)
        {
            CreateBrowser(windowInfo, client, settings, "chrome-devtools://devtools/");
        }

        public void CloseDevTools()
        {
        }

        public void SetMouseCursorChangeDisabled(bool disabled)
        {
            this.IsMouseCursorChangeDisabled = disabled;
        }

        public double GetZoomLevel()
        {
            return this.zoomLevel;
        }

        public void SetZoomLevel(double value)
        {
            // Only stored for GetZoomLevel; nothing is zoomed, unlike CEF, which applies the level
            // to the page.
            this.zoomLevel = value;
        }

        /// <summary>
        /// Empty here; CEF would request a repaint of the view.
        /// </summary>
        public void Invalidate(CefPaintElementType type)
        {
        }

        /// <summary>
        /// Mouse input is dropped here, while CEF delivers it to the page.
        /// </summary>
        public void SendMouseClickEvent(CefMouseEvent mouseEvent, CefMouseButtonType type, bool mouseUp, int clickCount)
        {
        }

        public void SendMouseMoveEvent(CefMouseEvent mouseEvent, bool mouseLeave)
        {
        }
    }

    public sealed class CefFrame
    {
        private CefV8Context v8Context;

        internal CefFrame(CefBrowser browser, string url)
        {
            this.Browser = browser;
            this.Url = url;
        }

        public CefBrowser Browser { get; private set; }

        public string Url { get; private set; }

        public bool IsMain
        {
            get { return this.Browser.GetMainFrame() == this; }
        }

        public CefV8Context V8Context
        {
            get { return this.v8Context ?? (this.v8Context = new CefV8Context()); }
        }

        /// <summary>
        /// There is no script engine: the code is not run.
        /// </summary>
        public void ExecuteJavaScript(string code, string url, int line)
        {
        }
    }

    public sealed class CefRequest
    {
        private NameValueCollection headers = new NameValueCollection();

        public string Url { get; set; }

        public NameValueCollection GetHeaderMap()
        {
            return new NameValueCollection(this.headers);
        }

        public void SetHeaderMap(NameValueCollection headers)
        {
            this.headers = new NameValueCollection(headers);
        }
    }

    public sealed class CefResponse
    {
        private NameValueCollection headers = new NameValueCollection();

        public int Status { get; set; }

        public string StatusText { get; set; }

        public string MimeType { get; set; }

        public void SetHeaderMap(NameValueCollection headers)
        {
            this.headers = new NameValueCollection(headers);
        }
    }

    public sealed class CefMenuModel
    {
        public int Count { get; private set; }

        public bool Clear()
        {
            this.Count = 0;
            return true;
        }
    }

    public class CefCallback
    {
        public virtual void Continue()
        {
        }

        public virtual void Cancel()
        {
        }
    }

    public class CefAuthCallback
    {
        public virtual void Continue(string username, string password)
        {
        }

        public virtual void Cancel()
        {
        }
    }

    public class CefJSDialogCallback
    {
        public virtual void Continue(bool success, string userInput)
        {
        }
    }
}
