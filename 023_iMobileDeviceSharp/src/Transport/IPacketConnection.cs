using System;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Transport
{
    /// <summary>
    /// A connection that sends and receives whole packets of type T.
    /// </summary>
    public interface IPacketConnection<T> : IDisposable
    {
        event EventHandler Closed;

        bool IsConnected { get; }

        Task SendAsync(T packet);

        Task<T> ReceiveAsync();
    }
}
