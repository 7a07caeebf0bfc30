/*
 * Opens an adb connection to a device and forwards it to a named socket in the device's abstract
 * Unix socket namespace, returning the connected socket for the caller to use and close.
 */
using System.IO;
using System.Net.Sockets;
using Telerik.BlackDragon.Client.Mobile.MadBee;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using IDevice = Telerik.BlackDragon.Client.Mobile.MadBee.IDevice;
    internal static class AdbHelperExtensions
    {
        public static Socket OpenAbstractSocket(this IAdbHelper adbHelper, IDevice device, string socketName)
        {
            var socket = adbHelper.OpenAdbConnection();
            adbHelper.SetDevice(socket, device);
            var request = string.Format("localabstract:{0}", socketName);
            var data = adbHelper.FormAdbRequest(request);
            adbHelper.Write(socket, data);
            var response = adbHelper.ReadAdbResponse(socket, false);
            // Both a failed read and a reply that is not OKAY end in an IOException that names the
            // socket.
            if (!response.IOSuccess || !response.Okay)
            {
                var message = string.Format("Could not connect to the localabstract socket {0}", socketName);
                throw new IOException(message);
            }

            return socket;
        }
    }
}
