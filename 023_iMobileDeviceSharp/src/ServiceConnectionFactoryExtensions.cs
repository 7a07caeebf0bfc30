using iMobileDeviceSharp.Transport;
using System.Threading.Tasks;

namespace iMobileDeviceSharp
{
    public static class ServiceConnectionFactoryExtensions
    {
        public static Task<IStreamConnection> ConnectAsync(this IServiceConnectionFactory factory, string serviceName) {
            return factory.ConnectAsync(serviceName, true);
        }
    }
}
