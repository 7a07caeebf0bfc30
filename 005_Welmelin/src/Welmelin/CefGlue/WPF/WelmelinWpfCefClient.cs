/*
 * Wires the Welmelin handlers into CEF for one browser control and intercepts the binding messages
 * that come from the renderer. The constructor builds each handler once, and the Get overrides
 * return those same instances on every call. OnProcessMessageReceived consumes three binding
 * messages by name and passes context creation and method calls to the BindingHandler. Every other
 * message goes to the owner's message router.
 */
using System;
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;

namespace Welmelin.CefGlue.WPF
{
    /// <summary>
    /// Supplies the Welmelin handlers and answers renderer binding messages before the message
    /// router sees them.
    /// </summary>
    public class WelmelinWpfCefClient : WpfCefClient
    {
        private readonly WelmelinWpfCefBrowser owner;
        /// <summary>
        /// Supplied by the caller rather than created here, and all binding work in
        /// OnProcessMessageReceived goes through it.
        /// </summary>
        private readonly BindingHandler bindingHandler;

        private readonly WelmelinWpfCefLifeSpanHandler lifeSpanHandler;
        private readonly WelmelinWpfCefDisplayHandler displayHandler;
        private readonly WelmelinWpfCefRequestHandler requestHandler;
        private readonly WelmelinWpfCefJSDialogHandler jsDialogHandler;
        private readonly WelmelinWpfCefContextMenuHandler contextMenuHandler;

        public WelmelinWpfCefClient(WelmelinWpfCefBrowser owner, BindingHandler bindingHandler)
            : base(owner)
        {
            this.owner = owner;
            this.bindingHandler = bindingHandler;

            this.lifeSpanHandler = new WelmelinWpfCefLifeSpanHandler(owner);
            this.displayHandler = new WelmelinWpfCefDisplayHandler(owner);
            this.requestHandler = new WelmelinWpfCefRequestHandler(owner);
            this.jsDialogHandler = new WelmelinWpfCefJSDialogHandler(owner);
            // The context-menu handler is the only handler built without the owner.
            this.contextMenuHandler = new WelmelinWpfCefContextMenuHandler();
        }

        /// <summary>
        /// The control whose browsers were created with this client.
        /// </summary>
        internal WelmelinWpfCefBrowser Owner
        {
            get { return this.owner; }
        }

        protected override CefLifeSpanHandler GetLifeSpanHandler()
        {
            return lifeSpanHandler;
        }

        protected override CefDisplayHandler GetDisplayHandler()
        {
            return displayHandler;
        }

        protected override CefRequestHandler GetRequestHandler() {
            return requestHandler;
        }

        protected override CefJSDialogHandler GetJSDialogHandler() {
            return jsDialogHandler;
        }

        protected override CefContextMenuHandler GetContextMenuHandler(){
            return contextMenuHandler;
        }

        /// <summary>
        /// Returning true marks a message as handled, so CEF does not dispatch it any further.
        /// </summary>
        protected override bool OnProcessMessageReceived(Xilium.CefGlue.CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            if (message.Name == Constants.ContextCreatedMessageName)
            {
                bindingHandler.ContextCreated(browser);
                return true;
            }

            if (message.Name == Constants.ContextReleasedMessageName)
            {
                // Context release is acknowledged, with no work done here.
                return true;
            }

            if (message.Name == Constants.ExecuteBoundMethodMessageName)
            {
                // The message carries the object name, the method name and the argument list at
                // indexes 0, 1 and 2.
                var objectName = message.Arguments.GetString(0);
                var methodName = message.Arguments.GetString(1);
                
                var argumentsCefListValue = message.Arguments.GetList(2);

                object result;
                Type resultType;
                string exception;

                // The raw CEF list is passed through, and conversion and overload choice happen
                // inside BindingHandler.
                bindingHandler.ExecuteBoundMethod(browser, objectName, methodName, argumentsCefListValue, out result, out resultType, out exception);
                return true;
            }

            // Any message not recognized above goes to the router, and the router's return value
            // becomes this method's answer.
            return owner.BrowserMessageRouter.OnProcessMessageReceived(browser, sourceProcess, message);
        }
    }
}
