using CE.iPhone.PList;
using iMobileDeviceSharp.Discovery.USB.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Discovery.USB
{
    /// <summary>
    /// The USB Muxer device discoverer
    /// </summary>
    public sealed class UsbmuxDeviceListener : IDisposable
    {
        /// <summary>
        /// Keyed by the service's DeviceID; a concurrent dictionary because the receive loop adds
        /// and removes entries while callers may read Devices.
        /// </summary>
        private readonly IDictionary<long, UsbmuxDevice> devices;

        private Communicator listenCommunicator;

        /// <summary>
        /// Event raised when a device is found
        /// </summary>
        public event Action<UsbmuxDevice> DeviceFound;

        /// <summary>
        /// Event raised when a device was lost
        /// </summary>
        public event Action<UsbmuxDevice> DeviceLost;

        /// <summary>
        /// Get a collection of found devices
        /// </summary>
        public IEnumerable<UsbmuxDevice> Devices
        {
            get { return this.devices.Values; }
        }

        /// <summary>
        /// Create a new instance of the <see cref="UsbmuxDeviceListener"/> class
        /// </summary>
        public UsbmuxDeviceListener()
        {
            this.devices = new ConcurrentDictionary<long, UsbmuxDevice>();
        }

        /// <summary>
        /// Start listening for USB device attach and detach events
        /// </summary>
        public async Task StartListeningAsync()
        {
            // Send the Listen message
            this.listenCommunicator = new Communicator();
            // The listen connection is kept open for the whole listening session and carries only
            // attach and detach notices after the handshake.
            await this.listenCommunicator.ConnectAsync().ConfigureAwait(continueOnCapturedContext: false);

            var dictionary = PListHelper.BuildMessageTemplate(Protocol.MessageType.Listen);
            await this.listenCommunicator.SendAsync(dictionary).ConfigureAwait(continueOnCapturedContext: false);

            CE.iPhone.PList.PListDict response;
            // Messages other than a Result are skipped until the Listen request is answered; a
            // Result whose Number is not 0 ends with an exception.
            while (true)
            {
                var message = await this.listenCommunicator.ReceiveAsync().ConfigureAwait(continueOnCapturedContext: false);

                response = PListHelper.DeserializeDictionary(message.Data);

                // Parse response
                var messageType = PListDictExtensions.GetValue<string>(response, "MessageType");

                if (messageType == "Result")
                {
                    if (PListDictExtensions.ContainsKey(response, "Number", 0L))
                    {
                        break;
                    }
                    else
                    {
                        throw new Exception("Unable to initiate Listen request.");
                    }
                }
            }

            // Not awaited, so StartListeningAsync returns as soon as the handshake succeeds and
            // events arrive in the background.
            this.ListenForDevice();
        }

        /// <summary>
        /// Stop listening for USB device attach and detach events
        /// </summary>
        public void StopListening()
        {
            // Clearing the field is what stops ListenForDevice from queuing another receive.
            this.listenCommunicator.Dispose();
            this.listenCommunicator = null;
        }

        /// <summary>
        /// Releases all managed resources
        /// </summary>
        public void Dispose()
        {
            this.StopListening();
        }

        /// <summary>
        /// Handles one message per call and calls itself again in finally, so a failed parse is
        /// written to debug output and listening goes on while the communicator is set; a failed
        /// receive ends it.
        /// </summary>
        private async void ListenForDevice()
        {
            var received = false;
            try
            {
                var message = await this.listenCommunicator.ReceiveAsync().ConfigureAwait(continueOnCapturedContext: false);
                received = true;

                var response = PListHelper.DeserializeDictionary(message.Data);

                this.ProcessResponse(response);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.ToString());
            }
            finally
            {
                if (received && this.listenCommunicator != null)
                {
                    this.ListenForDevice();
                }
            }
        }

        private void ProcessResponse(PListDict dictionary)
        {
            // DeviceID is read from every message; only Attached and Detached types change the
            // device list.
            var deviceId = PListDictExtensions.GetValue<long>(dictionary, "DeviceID");
            var type = PListDictExtensions.GetValue<string>(dictionary, "MessageType");

            if (type == "Attached")
            {
                var properties = dictionary["Properties"] as PListDict;
                var device = new UsbmuxDevice(properties);

                this.AddDevice(deviceId, device);
            }
            else if (type == "Detached")
            {
                this.RemoveDevice(deviceId);
            }
        }

        /// <summary>
        /// A repeated attach for a known DeviceID is ignored and raises no second event.
        /// </summary>
        private void AddDevice(long deviceId, UsbmuxDevice device)
        {
            if (!this.devices.ContainsKey(deviceId))
            {
                // The device is marked connected before it is stored and announced.
                device.IsConnected = true;

                this.devices.Add(deviceId, device);
                this.RaiseOnDeviceFound(device);
            }
        }

        private void RaiseOnDeviceFound(UsbmuxDevice device)
        {
            // Copying the handler first keeps an unsubscribe between the check and the call from
            // leaving a null delegate.
            var handler = this.DeviceFound;
            if (handler != null)
            {
                handler(device);
            }
        }

        /// <summary>
        /// A detach for an unknown DeviceID does nothing; a known device is marked disconnected
        /// before removal and the event.
        /// </summary>
        private void RemoveDevice(long deviceId)
        {
            if (this.devices.ContainsKey(deviceId))
            {
                var device = this.devices[deviceId];
                device.IsConnected = false;

                this.devices.Remove(deviceId);
                this.RaiseOnDeviceLost(device);
            }
        }

        private void RaiseOnDeviceLost(UsbmuxDevice device)
        {
            var handler = this.DeviceLost;
            if (handler != null)
            {
                handler(device);
            }
        }
    }
}
