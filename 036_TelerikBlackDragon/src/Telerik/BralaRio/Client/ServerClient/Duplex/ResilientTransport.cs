/*
 * Wraps another SignalR client transport and passes every member through to it except Send, which
 * queues a message whose send throws and keeps the caller's task pending. Start stores the
 * connection and its data and subscribes to its Reconnected and Closed events, so queued messages
 * can only be flushed after Start has run. On reconnect, queued messages are resent one at a time
 * through the inner transport and each waiting task is completed or faulted. On close, the queue
 * stops accepting entries and the remaining waiting tasks are cancelled.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;

namespace Telerik.BlackDragon.Client.ServerClient.Duplex
{
    public class ResilientTransport : IClientTransport
    {
        private readonly IClientTransport innerTransport;
        /// <summary>
        /// Each entry pairs the message text with the completion source that the failed Send call
        /// is awaiting.
        /// </summary>
        private readonly BlockingCollection<Tuple<string, TaskCompletionSource<object>>> unsentMessages;
        private Connection connection;
        private string connectionData;

        public ResilientTransport(IClientTransport innerTransport)
        {
            this.innerTransport = innerTransport;
            this.unsentMessages = new BlockingCollection<Tuple<string, TaskCompletionSource<object>>>();
        }

        public void LostConnection(IConnection connection)
        {
            this.innerTransport.LostConnection(connection);
        }

        public bool SupportsKeepAlive
        {
            get
            {
                return this.innerTransport.SupportsKeepAlive;
            }
        }

        public void Dispose()
        {
            this.innerTransport.Dispose();
        }

        public Task<NegotiationResponse> Negotiate(IConnection connection, string connectionData)
        {
            return this.innerTransport.Negotiate(connection, connectionData);
        }

        public Task Start(IConnection connection, string data, CancellationToken disconnectToken)
        {
            // The cast throws InvalidCastException for any IConnection that is not a Connection.
            this.connection = (Connection)connection;
            this.connectionData = data;
            this.connection.Reconnected += this.OnReconnected;
            this.connection.Closed += this.OnClosed;

            var c = new ResilientConnectionWrapper(this.connection);
            return this.innerTransport.Start(c, data, disconnectToken);
        }

        private void OnClosed()
        {
            // After CompleteAdding, a later Add from a failing Send throws
            // InvalidOperationException, and the loop below ends once the queue is empty.
            this.unsentMessages.CompleteAdding();

            foreach (var item in this.unsentMessages.GetConsumingEnumerable())
            {
                item.Item2.SetCanceled();
            }
        }

        private async void OnReconnected()
        {
            Tuple<string, TaskCompletionSource<object>> item;
            // The loop stops when no item arrives within 100 ms, and each resend is awaited before
            // the next item is taken, so order is kept.
            while (this.unsentMessages.TryTake(out item, 100))
            {
                try
                {
                    var c = new ResilientConnectionWrapper(this.connection);
                    await this.innerTransport.Send(c, item.Item1, this.connectionData);
                    item.Item2.TrySetResult(null);
                }
                catch (Exception ex)
                {
                    // A failed resend faults that caller's task and is not queued again.
                    item.Item2.TrySetException(ex);
                }
            }
        }

        public async Task Send(IConnection connection, string data, string connectionData)
        {
            try
            {
                var c = new ResilientConnectionWrapper(this.connection);
                await this.innerTransport.Send(c, data, connectionData);
            }
            catch
            {
                // This await finishes only when OnReconnected or OnClosed settles the source, so
                // the caller sees success, the resend's exception, or a cancellation.
                var tcs = new TaskCompletionSource<object>();
                this.unsentMessages.Add(new Tuple<string, TaskCompletionSource<object>>(data, tcs));
                await tcs.Task;
            }
        }

        public void Abort(IConnection connection, TimeSpan timeout, string connectionData)
        {
            this.innerTransport.Abort(connection, timeout, connectionData);
        }

        public string Name
        {
            get { return "resilient"; }
        }
    }
}
