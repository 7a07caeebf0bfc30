/*
 * Watches for paired devices through the companion proxy service. StartListeningAsync opens a
 * binary plist connection, sends the StartListeningForDevices command and starts a receive loop
 * without awaiting it. Each received dictionary is mapped to DeviceFound or DeviceLost.
 * StopListening or Dispose clears the shared connection field and disposes the connection, which
 * ends the loop.
 */
using CE.iPhone.PList;
using iMobileDeviceSharp.Transport;
using System;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Discovery.PairedDevices
{
    public sealed class PairedDeviceListener : IDisposable
    {
        private const string AppleWatchUdidPropertyName = "GizmoUDIDKey";

        private readonly IServiceConnectionFactory connectionFactory;

        private PListConnection plistConnection;

        public event EventHandler<PairedDeviceEventArgs> DeviceFound;
        public event EventHandler<PairedDeviceEventArgs> DeviceLost;

        public PairedDeviceListener(IServiceConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public async Task StartListeningAsync()
        {
            var connection = await this.connectionFactory.ConnectAsync("com.apple.companion_proxy");

            this.plistConnection = new PListConnection(connection, PListFormat.Binary);
            var startListeningCommand = new PListDict()
            {
                { "Command", new PListString("StartListeningForDevices") }
            };

            await this.plistConnection.SendAsync(startListeningCommand);

            // Not awaited: the loop keeps running after this method returns, and any exception
            // inside it is caught there rather than surfacing here.
            this.ListenForPairedDevices();
        }

        public void StopListening()
        {
            // The field is cleared before disposal so the receive loop's null check stops it.
            // Calling this twice, or before starting, does nothing.
            var connection = this.plistConnection;
            this.plistConnection = null;
            if (connection != null)
            {
                connection.Dispose();
            }
        }

        public void Dispose()
        {
            this.StopListening();
        }

        private async Task ListenForPairedDevices()
        {
            // Any exception, including an unsupported command from ProcessResponse or one thrown
            // by an event handler, ends the loop silently.
            try
            {
                while (this.plistConnection != null)
                {
                    var response = await this.plistConnection.ReceiveAsync();
                    this.ProcessResponse(response);
                }
            }
            catch (Exception)
            {
                // When device was removed, exception is thrown by gdbMmobildevice
            }
        }

        private void ProcessResponse(PListDict dictionary)
        {
            // For both attach and detach, the watch identifier is read from the GizmoUDIDKey
            // entry.
            var command = dictionary.GetValue<string>("Command");
            switch (command)
            {
                case "GizmoAttach":
                    var identifier = dictionary.GetValue<string>(AppleWatchUdidPropertyName);
                    this.RaiseOnDeviceFound(identifier, PairedDeviceType.AppleWatch);
                    return;

                case "GizmoDetach":
                    var lostDeviceIdentifier = dictionary.GetValue<string>(AppleWatchUdidPropertyName);
                    this.RaiseOnDeviceLost(lostDeviceIdentifier, PairedDeviceType.AppleWatch);
                    return;
            }

            throw new NotSupportedException();
        }

        private void RaiseOnDeviceFound(string identifier, PairedDeviceType type)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot lead to a null invocation.
            var handler = this.DeviceFound;
            if (handler != null)
            {
                var eventArgs = new PairedDeviceEventArgs(identifier, type);
                handler(this, eventArgs);
            }
        }

        private void RaiseOnDeviceLost(string identifier, PairedDeviceType type)
        {
            var handler = this.DeviceLost;
            if (handler != null)
            {
                var eventArgs = new PairedDeviceEventArgs(identifier, type);
                handler(this, eventArgs);
            }
        }
    }
}
