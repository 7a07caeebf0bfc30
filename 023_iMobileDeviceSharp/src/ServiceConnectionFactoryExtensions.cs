using iMobileDeviceSharp.Transport;
using System.Threading.Tasks;

namespace iMobileDeviceSharp
{
    public static class ServiceConnectionFactoryExtensions
    {
        /// <summary>
        /// Always passes true as the second argument.
        /// </summary>
        public static Task<IStreamConnection> ConnectAsync(this IServiceConnectionFactory factory, string serviceName) {
            return factory.ConnectAsync(serviceName, true);
        }

        /// <summary>
        /// Like ConnectAsync, but a service that cannot be started gives null instead of an exception.
        /// </summary>
        public static async Task<IStreamConnection> ConnectToServiceAsync(this IServiceConnectionFactory factory, string serviceName)
        {
            // Every exception type is caught here. Callers see only null and lose the cause.
            try
            {
                return await factory.ConnectAsync(serviceName).ConfigureAwait(false);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
