/*
 * Bridges a remote web inspector session to an embedded web browser. Initialize asks the
 * debuggable view to start debugging, stores the returned connection and completes a task that
 * EnsureConnectionIsOpen awaits for up to a minute. A derived class turns each message from the
 * connection into script that runs in the browser, and Send passes outgoing messages back to the
 * connection. Closed and faulted notifications are raised again as the bridge's own events. After
 * Dispose, messages and events are dropped and a connection that arrives late is disposed.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    public abstract class DebugOnDeviceBridgeBase : IDisposable
    {
        /// <summary>
        /// Given in seconds: 60 seconds becomes 60000 milliseconds for the timeout in
        /// EnsureConnectionIsOpen.
        /// </summary>
        private const int ConnectionOpenedTimeout = 60;

        private readonly IRemoteDebuggable view;
        private readonly ILogger logger;
        /// <summary>
        /// Initialize completes this with success or with the start-up failure; if the connection
        /// arrives after disposal, it is never completed and waiters reach the timeout.
        /// </summary>
        private readonly TaskCompletionSource ensureConnectionIsOpenedCompletionSource;
        protected readonly IWebBrowser webView;
        protected IConnection connection;

        public event EventHandler ConnectionClosed;
        public event EventHandler ConnectionFaulted;

        public bool IsDisposed { get; private set; }

        public DebugOnDeviceBridgeBase(IWebBrowser webView, IRemoteDebuggable view, ILogger logger)
        {
            this.view = view;
            this.logger = logger;
            this.webView = webView;
            this.ensureConnectionIsOpenedCompletionSource = new TaskCompletionSource();
        }

        public Task EnsureConnectionIsOpen()
        {
            return this.ensureConnectionIsOpenedCompletionSource.Task.TimeoutAfter((int)TimeSpan.FromSeconds(ConnectionOpenedTimeout).TotalMilliseconds);
        }

        public void Initialize()
        {
            // Send depends on this having finished, because connection stays null until OnOpen
            // sets it.
            this.view.BeginDebuggingAsync(DebuggerType.WebInspector)
                     .ContinueOnDefaultSchedulerWith(t =>
                     {
                         if (t.IsFaulted)
                         {
                             this.ensureConnectionIsOpenedCompletionSource.SetException(t.Exception);
                             return;
                         }

                         // A connection that arrives after disposal is closed and not kept.
                         if (this.IsDisposed)
                         {
                             t.Result.Dispose();
                             return;
                         }

                         this.OnOpen(t.Result);
                         this.ensureConnectionIsOpenedCompletionSource.SetResult();
                     }).LogExceptions(this.logger);
        }

        public void Send(string message)
        {
            if (this.IsDisposed)
            {
                return;
            }

            // The send task is not awaited, and any failure it has is discarded.
            this.connection.SendAsync(message).IgnoreExceptions();
        }

        public void Dispose()
        {
            if (this.connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
            }

            this.IsDisposed = true;
        }

        /// <summary>
        /// Turns a received message into the script text that OnMessage runs in the web view.
        /// </summary>
        protected abstract string GetMessageToSend(string message);

        /// <summary>
        /// Stores the connection and subscribes to its events; Dispose disposes the connection
        /// without unsubscribing, so the handlers check IsDisposed instead.
        /// </summary>
        protected virtual void OnOpen(IConnection connection)
        {
            this.connection = connection;
            this.connection.MessageReceived += this.OnMessageReceived;
            this.connection.Closed += this.OnConnectionClosed;
            this.connection.Faulted += this.OnConnectionFaulted;
        }

        private void OnConnectionClosed(object sender, EventArgs e)
        {
            this.RaiseConnectionEvent(this.ConnectionClosed, e);
        }

        private void OnConnectionFaulted(object sender, EventArgs e)
        {
            this.RaiseConnectionEvent(this.ConnectionFaulted, e);
        }

        private void RaiseConnectionEvent(EventHandler eventHandler, EventArgs e)
        {
            // Copies the delegate to a local before the null check, so a concurrent unsubscribe
            // cannot clear it between the check and the call.
            var handlers = eventHandler;
            if (handlers != null && !this.IsDisposed)
            {
                handlers(this, e);
            }
        }

        private void OnMessageReceived(object sender, EventArgs<string> e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            this.OnMessage(e.Value);
        }

        private void OnMessage(string message)
        {
            if (this.IsDisposed)
            {
                return;
            }

            var messageToSend = this.GetMessageToSend(message);
            this.webView.ExecuteScript(messageToSend);
        }
    }
}
