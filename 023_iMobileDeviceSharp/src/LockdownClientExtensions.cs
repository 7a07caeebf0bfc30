/*
 * Each extension follows the same three awaited steps. It asks lockdown to start a named device
 * service and gets back a port, opens a new device connection to that port, and wraps that
 * connection in the matching client. The house_arrest variant also passes its connection through
 * HouseArrestClient, so the returned AfcClient is scoped to one app's Documents folder. Every
 * await uses ConfigureAwait(false), so continuations do not resume on the caller's synchronization
 * context.
 */
using System.Threading.Tasks;

using iMobileDeviceSharp.Afc;
using iMobileDeviceSharp.Discovery;
using iMobileDeviceSharp.InstallationProxy;
using iMobileDeviceSharp.Lockdown;
using iMobileDeviceSharp.Transport;
using iMobileDeviceSharp.HouseArrest;
using iMobileDeviceSharp.Debugging;
using iMobileDeviceSharp.ImageMounter;

namespace iMobileDeviceSharp
{
    public static class LockdownClientExtensions
    {
        public static async Task<AfcClient> GetAfcClientAsync(this LockdownClient lockdown, IDevice device)
        {
            // The lockdown client only starts the service; all AFC traffic goes over the separate
            // connection opened on the returned port.
            var afcPort = await lockdown.StartServiceAsync(AfcClient.AfcServiceName).ConfigureAwait(false);
            var afcConnection = await device.ConnectAsync(afcPort).ConfigureAwait(false);
            return new AfcClient(afcConnection);
        }

        public static async Task<AfcClient> GetAfcClientForAppDocumentsAsync(this LockdownClient lockdown, IDevice device, string appIdentifier)
        {
            var housearrestPort = await lockdown.StartServiceAsync("com.apple.mobile.house_arrest").ConfigureAwait(false);
            var housearrestConnection = await device.ConnectAsync(housearrestPort).ConfigureAwait(false);
            // Only the Documents vend is reached from here; the container vend is available by
            // calling HouseArrestClient directly.
            return await HouseArrestClient.GetAfcClientForAppDocumentsAsync(housearrestConnection, appIdentifier).ConfigureAwait(false);
        }

        public static async Task<InstallationProxyClient> GetInstallationProxyClientAsync(this LockdownClient lockdown, IDevice device)
        {
            var installProxyPort = await lockdown.StartServiceAsync(InstallationProxyClient.ServiceName).ConfigureAwait(false);
            var installProxyConnection = await device.ConnectAsync(installProxyPort).ConfigureAwait(false);
            return new InstallationProxyClient(installProxyConnection);
        }

        public static async Task<GdbClient> GetDebugClientAsync(this LockdownClient lockdown, IDevice device)
        {
            // The debugserver service is started by its name string, and its stream goes to
            // GdbClient rather than a plist-based client.
            var debugPort = await lockdown.StartServiceAsync("com.apple.debugserver").ConfigureAwait(false);
            var debugConnection = await device.ConnectAsync(debugPort).ConfigureAwait(false);
            return new GdbClient(debugConnection);
        }
        public static async Task<ImageMounterClient> GetMobileImageMounterClientAsync(this LockdownClient lockdown, IDevice device)
        {
            // Same pattern for the image mounter; ImageMounterClient then speaks XML plists on
            // this connection.
            var mobileImageMounterPort = await lockdown.StartServiceAsync("com.apple.mobile.mobile_image_mounter").ConfigureAwait(false);
            var mobileImageMounterConnection = await device.ConnectAsync(mobileImageMounterPort).ConfigureAwait(false);
            return new ImageMounterClient(mobileImageMounterConnection);
        }
    }
}
