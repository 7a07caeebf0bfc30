using System.Threading.Tasks;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.Discovery
{
    /// <summary>
    /// An attached device whose TCP ports can be connected to.
    /// </summary>
    public interface IDevice
    {
        Task<IStreamConnection> ConnectAsync(ushort port);
    }
}
