using System.Threading.Tasks;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp
{
    /// <summary>
    /// Opens a connection to a named lockdown service of a device; a guarded connect allows one open
    /// connection per service at a time.
    /// </summary>
    public interface IServiceConnectionFactory
    {
        Task<IStreamConnection> ConnectAsync(string serviceName, bool guarded);
    }
}
