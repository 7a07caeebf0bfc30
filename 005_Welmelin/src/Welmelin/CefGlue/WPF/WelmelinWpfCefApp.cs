using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF
{
    /// <summary>
    /// The CEF application of the host and of every subprocess. In a renderer it makes the objects bound in the
    /// browser process callable from page scripts: it asks for them in each new script context, adds one function per
    /// method name, and sends each call back as an ExecuteBoundMethod message.
    /// </summary>
    public class WelmelinWpfCefApp : CefApp
    {
        private readonly RenderProcessHandler renderProcessHandler = new RenderProcessHandler();

        protected override CefRenderProcessHandler GetRenderProcessHandler()
        {
            return this.renderProcessHandler;
        }

        private sealed class RenderProcessHandler : CefRenderProcessHandler
        {
            protected override void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
            {
                browser.SendProcessMessage(CefProcessId.Browser, CefProcessMessage.Create(Constants.ContextCreatedMessageName));
            }

            protected override void OnContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context)
            {
                browser.SendProcessMessage(CefProcessId.Browser, CefProcessMessage.Create(Constants.ContextReleasedMessageName));
            }

            /// <summary>
            /// ObjectsToBind carries the object name, then the list of its method names; the object is set on the
            /// main frame's global object under that name.
            /// </summary>
            protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
            {
                if (message.Name != Constants.ObjectsToBindMessageName)
                {
                    return false;
                }

                var objectName = message.Arguments.GetString(0);
                var methodNames = message.Arguments.GetList(1);
                var context = browser.GetMainFrame().V8Context;
                context.Enter();
                try
                {
                    var boundObject = CefV8Value.CreateObject();
                    var handler = new BoundMethodHandler(browser, objectName);
                    for (var i = 0; i < methodNames.Count; i++)
                    {
                        var methodName = methodNames.GetString(i);
                        boundObject.SetValue(methodName, CefV8Value.CreateFunction(methodName, handler), CefV8PropertyAttribute.None);
                    }

                    context.GetGlobal().SetValue(objectName, boundObject, CefV8PropertyAttribute.None);
                }
                finally
                {
                    context.Exit();
                }

                return true;
            }
        }

        /// <summary>
        /// Sends a script call of a bound method to the browser process; the call returns undefined to the script.
        /// </summary>
        private sealed class BoundMethodHandler : CefV8Handler
        {
            private readonly CefBrowser browser;
            private readonly string objectName;

            public BoundMethodHandler(CefBrowser browser, string objectName)
            {
                this.browser = browser;
                this.objectName = objectName;
            }

            protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
            {
                var message = CefProcessMessage.Create(Constants.ExecuteBoundMethodMessageName);
                message.Arguments.SetString(0, this.objectName);
                message.Arguments.SetString(1, name);
                message.Arguments.SetList(2, CefV8ValueHelper.V8ValueListToListValue(arguments));
                this.browser.SendProcessMessage(CefProcessId.Browser, message);

                returnValue = CefV8Value.CreateUndefined();
                exception = null;
                return true;
            }
        }
    }
}
