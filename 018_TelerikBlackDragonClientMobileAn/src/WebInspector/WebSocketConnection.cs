/*
 * Adapts an upgraded WebSocket to IConnection. WebSocketProxy handles the traffic on the socket,
 * passes incoming text to MessageReceived and calls Dispose when it reports a close. Dispose
 * closes the socket and then sets the field to null, so later calls do nothing and Closed is
 * raised once. SendAsync hands the message to the proxy synchronously and returns a task that has
 * already completed, so an exception from SendMessage reaches the caller directly rather than
 * through the task.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal class WebSocketConnection : IConnection
    {
        private Socket webSocket;
        private readonly WebSocketProxy proxy;

        public event EventHandler Closed;

        public event EventHandler<EventArgs<Exception>> Faulted;

        public event EventHandler<EventArgs<string>> MessageReceived;

        public WebSocketConnection(Socket socket)
        {
            this.proxy = new WebSocketProxy(socket, () => this.Dispose(), this.RaiseMessageReceived);
            this.webSocket = socket;
        }

        public Task SendAsync(string message)
        {
            this.proxy.SendMessage(message);
            return TaskHelpers.Completed();
        }

        public void Dispose()
        {
            if (this.webSocket != null)
            {
                this.webSocket.Close();
                this.webSocket = null;
                this.RaiseClosed();
            }
        }

        private void RaiseMessageReceived(string message)
        {
            // Handlers are copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            var messageReceived = this.MessageReceived;
            if (messageReceived != null)
            {
                messageReceived(this, new EventArgs<string>(message));
            }
        }

        private void RaiseClosed()
        {
            var localClosed = this.Closed;
            if (localClosed != null)
            {
                localClosed(this, EventArgs.Empty);
            }
        }
    }
}
