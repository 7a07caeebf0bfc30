/*
 * A disposable string message connection: sends are asynchronous and messages arrive through
 * MessageReceived. Closed and Faulted events report the end, and Faulted carries the exception.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.WebInspector
{
    public interface IConnection : IDisposable
    {
        event EventHandler Closed;

        event EventHandler<EventArgs<Exception>> Faulted;

        event EventHandler<EventArgs<string>> MessageReceived;

        Task SendAsync(string message);
    }
}
