using System.Collections.Generic;
using System.Linq;
using Welmelin.CefGlue.WPF.JavaScriptIntegration;
using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF.MessageRouter
{
    /// <summary>
    /// Browser-process end of the query router: a query message (query id, request list) goes to the handlers in
    /// order until one takes it; the answer goes back as a response message (query id, success, text).
    /// </summary>
    public class WelmelinCefMessageRouterBrowserSide
    {
        private readonly WelmelinCefMessageRouterConfig config;
        private readonly List<WelmelinMessageRouterHandler> handlers = new List<WelmelinMessageRouterHandler>();
        private readonly List<Callback> pending = new List<Callback>();

        public WelmelinCefMessageRouterBrowserSide(WelmelinCefMessageRouterConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// A handler added first is asked before the others.
        /// </summary>
        public bool AddHandler(WelmelinMessageRouterHandler handler, bool first)
        {
            lock (this.handlers)
            {
                if (this.handlers.Contains(handler))
                {
                    return false;
                }

                this.handlers.Insert(first ? 0 : this.handlers.Count, handler);
                return true;
            }
        }

        /// <summary>
        /// Returns false for messages that are not queries. A query no handler takes is answered as failed.
        /// </summary>
        public bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            if (message.Name != this.config.QueryMessageName)
            {
                return false;
            }

            var callback = new Callback(this, browser, message.Arguments.GetInt(0));
            lock (this.pending)
            {
                this.pending.Add(callback);
            }

            WelmelinMessageRouterHandler[] currentHandlers;
            lock (this.handlers)
            {
                currentHandlers = this.handlers.ToArray();
            }

            var request = message.Arguments.GetList(1);
            if (!currentHandlers.Any(handler => handler.OnQuery(browser, callback.QueryId, request, callback)))
            {
                callback.Failure("No handler for the query.");
            }

            return true;
        }

        /// <summary>
        /// Queries of a closing browser are dropped; answers that come later are not sent.
        /// </summary>
        public void OnBeforeClose(CefBrowser browser)
        {
            lock (this.pending)
            {
                this.pending.RemoveAll(callback => callback.Browser.Identifier == browser.Identifier);
            }
        }

        private void Respond(Callback callback, bool success, string text)
        {
            lock (this.pending)
            {
                if (!this.pending.Remove(callback))
                {
                    return;
                }
            }

            var response = CefProcessMessage.Create(this.config.ResponseMessageName);
            response.Arguments.SetInt(0, callback.QueryId);
            response.Arguments.SetBool(1, success);
            response.Arguments.SetString(2, text);
            callback.Browser.SendProcessMessage(CefProcessId.Renderer, response);
        }

        /// <summary>
        /// Answers one query, once.
        /// </summary>
        public sealed class Callback
        {
            private readonly WelmelinCefMessageRouterBrowserSide router;

            internal Callback(WelmelinCefMessageRouterBrowserSide router, CefBrowser browser, int queryId)
            {
                this.router = router;
                this.Browser = browser;
                this.QueryId = queryId;
            }

            public CefBrowser Browser { get; private set; }

            public int QueryId { get; private set; }

            public void Success(string response)
            {
                this.router.Respond(this, true, response);
            }

            public void Failure(string errorMessage)
            {
                this.router.Respond(this, false, errorMessage);
            }
        }
    }
}
