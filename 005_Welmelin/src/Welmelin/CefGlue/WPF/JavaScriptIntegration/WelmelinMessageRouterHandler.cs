using System;
using System.Globalization;
using Welmelin.CefGlue.WPF.MessageRouter;
using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF.JavaScriptIntegration
{
    /// <summary>
    /// Answers a query (object name, method name, argument list) by calling the method on the object the owner bound
    /// under that name, and sends back its result as text or the error.
    /// </summary>
    public class WelmelinMessageRouterHandler
    {
        private readonly WelmelinWpfCefBrowser owner;

        public WelmelinMessageRouterHandler(WelmelinWpfCefBrowser owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns false, leaving the query to other handlers, when no object is bound under the name.
        /// </summary>
        public bool OnQuery(CefBrowser browser, int queryId, CefListValue request, WelmelinCefMessageRouterBrowserSide.Callback callback)
        {
            var objectName = request.GetString(0);
            if (objectName == null || !this.owner.BrowserCore.BoundObjects.ContainsKey(objectName))
            {
                return false;
            }

            object result;
            Type resultType;
            string exception;
            this.owner.BindingHandler.ExecuteBoundMethod(browser, objectName, request.GetString(1), request.GetList(2), out result, out resultType, out exception);
            if (string.IsNullOrEmpty(exception))
            {
                callback.Success(Convert.ToString(result, CultureInfo.InvariantCulture));
            }
            else
            {
                callback.Failure(exception);
            }

            return true;
        }
    }
}
