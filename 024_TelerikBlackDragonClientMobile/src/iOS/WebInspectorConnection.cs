/*
 * Adapts a WebSocketProxy to the IConnection interface: outgoing strings are UTF-8 encoded and
 * sent through the proxy, incoming byte messages are decoded back to strings and re-raised as
 * MessageReceived, and the proxy's Closed event is forwarded as this connection's Closed.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using iMobileDeviceSharp.WebInspectorRemote;
using Telerik.BlackDragon.Client.Mobile.WebInspector;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal class WebInspectorConnection : IConnection
    {
        #region Fields

        private static readonly Encoding encoding = Encoding.UTF8;

        private readonly WebSocketProxy proxy;

        #endregion

        #region Construction

        public WebInspectorConnection(WebSocketProxy proxy)
        {
            this.proxy = proxy;
            this.proxy.MessageReceived += this.OnProxyMessageReceived;
            this.proxy.Closed += this.OnClosed;
        }

        #endregion

        #region Events

        public event EventHandler Closed;

        public event EventHandler<EventArgs<Exception>> Faulted;

        public event EventHandler<EventArgs<string>> MessageReceived;

        #endregion

        #region IConnection Members

        public Task SendAsync(string message)
        {
            // A plain substring test, so any message whose JSON contains this exact method key,
            // with no spaces around the colon, is dropped and reported as already sent.
            if (message.Contains("\"method\":\"Debugger.setOverlayMessage\""))
            {
                return TaskCompletionSource.CompletedTask;
            }

            return this.proxy.SendAsync(encoding.GetBytes(message));
        }

        public void Dispose()
        {
            // Handlers are detached before the proxy is disposed, so Closed is raised once here
            // rather than a second time through OnClosed.
            this.proxy.MessageReceived -= this.OnProxyMessageReceived;
            this.proxy.Closed -= this.OnClosed;
            this.proxy.Dispose();
            this.RaiseClosed();
        }

        #endregion

        #region Methods

        private void OnProxyMessageReceived(byte[] binaryMessage)
        {
            var message = encoding.GetString(binaryMessage);
            this.RaiseMessageReceived(message);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            this.RaiseClosed();
        }

        private void RaiseMessageReceived(string message)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            var handler = this.MessageReceived;
            if (handler != null)
            {
                handler(this, new EventArgs<string>(message));
            }
        }

        private void RaiseClosed()
        {
            var handler = this.Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
