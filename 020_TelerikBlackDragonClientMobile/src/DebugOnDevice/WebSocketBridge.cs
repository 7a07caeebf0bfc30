/*
 * Relays connection events and outgoing messages into a web view as calls on its script-side
 * WebSocket object.
 */
namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Mobile.WebInspector;
    using Telerik.BlackDragon.Client.UI;

    public class WebSocketBridge : DebugOnDeviceBridgeBase
    {
        public WebSocketBridge(IWebBrowser webView, IRemoteDebuggable remoteDebuggable, ILogger logger)
            : base(webView, remoteDebuggable, logger)
        {
        }

        protected override void OnOpen(IConnection connection)
        {
            // Tells the page script about the open before the base class handles it.
            this.webView.ExecuteScript("WebSocket.staticOnOpen()");

            base.OnOpen(connection);
        }

        protected override string GetMessageToSend(string message)
        {
            // The message is inserted verbatim, so it must already be a valid script expression.
            var result = string.Format("WebSocket.staticOnMessage({0})", message);

            return result;
        }
    }
}
