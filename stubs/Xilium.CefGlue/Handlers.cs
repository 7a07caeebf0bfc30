// Stand-in for the Xilium.CefGlue (Chromium/CEF) application, client and handler base classes. The engine would
// call the protected members; here only the browser host's lifetime notices reach them.
namespace Xilium.CefGlue
{
    using System.IO;

    public abstract class CefApp
    {
        protected virtual CefRenderProcessHandler GetRenderProcessHandler()
        {
            return null;
        }
    }

    public abstract class CefRenderProcessHandler
    {
        protected virtual void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
        }

        protected virtual void OnContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
        }

        protected virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return false;
        }
    }

    public abstract class CefClient
    {
        protected virtual CefLifeSpanHandler GetLifeSpanHandler() { return null; }

        protected virtual CefDisplayHandler GetDisplayHandler() { return null; }

        protected virtual CefRequestHandler GetRequestHandler() { return null; }

        protected virtual CefJSDialogHandler GetJSDialogHandler() { return null; }

        protected virtual CefContextMenuHandler GetContextMenuHandler() { return null; }

        protected virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return false;
        }

        /// <summary>
        /// Not in CefGlue, where the engine makes these calls itself; here code in the assembly
        /// passes the notice on, and a client without a life span handler drops it.
        /// </summary>
        internal void NotifyAfterCreated(CefBrowser browser)
        {
            var handler = this.GetLifeSpanHandler();
            if (handler != null)
            {
                handler.NotifyAfterCreated(browser);
            }
        }

        internal void NotifyBeforeClose(CefBrowser browser)
        {
            var handler = this.GetLifeSpanHandler();
            if (handler != null)
            {
                handler.NotifyBeforeClose(browser);
            }
        }
    }

    public abstract class CefLifeSpanHandler
    {
        protected virtual bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
        {
            return false;
        }

        protected virtual void OnAfterCreated(CefBrowser browser)
        {
        }

        protected virtual void OnBeforeClose(CefBrowser browser)
        {
        }

        internal void NotifyAfterCreated(CefBrowser browser)
        {
            this.OnAfterCreated(browser);
        }

        internal void NotifyBeforeClose(CefBrowser browser)
        {
            this.OnBeforeClose(browser);
        }
    }

    public abstract class CefDisplayHandler
    {
        protected virtual bool OnTooltip(CefBrowser browser, string text)
        {
            return false;
        }

        protected virtual bool OnConsoleMessage(CefBrowser browser, string message, string source, int line)
        {
            return false;
        }
    }

    public abstract class CefRequestHandler
    {
        /// <summary>
        /// Returning true cancels the request.
        /// </summary>
        protected virtual bool OnBeforeResourceLoad(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            return false;
        }

        /// <summary>
        /// Returning true means the callback will be called with the credentials.
        /// </summary>
        protected virtual bool GetAuthCredentials(CefBrowser browser, CefFrame frame, bool isProxy, string host, int port, string realm, string scheme, CefAuthCallback callback)
        {
            return false;
        }
    }

    public abstract class CefJSDialogHandler
    {
        /// <summary>
        /// Returning true means the callback is (or will be) called; false shows the default dialog.
        /// </summary>
        protected virtual bool OnJSDialog(CefBrowser browser, string originUrl, string acceptLang, CefJSDialogType dialogType, string messageText, string defaultPromptText, CefJSDialogCallback callback, out bool suppressMessage)
        {
            suppressMessage = false;
            return false;
        }
    }

    public abstract class CefContextMenuHandler
    {
        protected virtual void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
        }
    }

    public abstract class CefSchemeHandlerFactory
    {
        /// <summary>
        /// Returning null lets the request go on without this factory.
        /// </summary>
        protected abstract CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request);
    }

    public abstract class CefResourceHandler
    {
        protected abstract bool ProcessRequest(CefRequest request, CefCallback callback);

        protected abstract void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl);

        protected abstract bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback);

        protected abstract void Cancel();
    }

    public abstract class CefTask
    {
        protected abstract void Execute();

        /// <summary>
        /// Not in CefGlue, where the engine runs a posted task on its CEF thread; here CefRuntime's
        /// task threads call this, and it runs Execute directly.
        /// </summary>
        internal void Run()
        {
            this.Execute();
        }
    }
}
