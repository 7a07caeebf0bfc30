/*
 * Relays inspector frontend messages to a remote debugging backend over the connection of the base
 * bridge, wrapping each message as an InspectorBackend.dispatch call. Messages sent while there is
 * no connection are queued, and they are flushed in order when the connection opens or before the
 * next send.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    public class InspectorFrontendHostNativeImplementation : DebugOnDeviceBridgeBase
    {
        /// <summary>
        /// Swapped for a fresh list on each flush, so every queued message is sent once.
        /// </summary>
        private IList<string> pendingMessages;

        public InspectorFrontendHostNativeImplementation(IWebBrowser webView, IRemoteDebuggable remoteDebuggable, ILogger logger)
            : base(webView, remoteDebuggable, logger)
        {
            this.pendingMessages = new List<string>();
        }

        public void InitializeWebSocket()
        {
            this.Initialize();
        }

        protected override void OnOpen(IConnection connection)
        {
            base.OnOpen(connection);
            this.SendPendingMessagesToBackendIfNeeded();
        }

        public void SendMessageToBackend(string message)
        {
            if (this.connection == null)
            {
                this.pendingMessages.Add(message);
                return;
            }

            // Queued messages go out first, so the backend receives messages in the order they
            // were given.
            this.SendPendingMessagesToBackendIfNeeded();
            this.Send(message);
        }

        private void SendPendingMessagesToBackendIfNeeded()
        {
            var messages = this.pendingMessages;
            this.pendingMessages = new List<string>();

            foreach (var message in messages)
            {
                this.Send(message);
            }
        }

        protected override string GetMessageToSend(string message)
        {
            // For example, the message {"id":1} is sent as InspectorBackend.dispatch({"id":1});.
            return string.Format("InspectorBackend.dispatch({0});", message);
        }
    }
}
