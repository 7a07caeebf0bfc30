/*
 * Gives each mobile device, and the simulator if one is exported, its own output pane and writes
 * that device's logs into it. A found device is attached: its pane is created or reused, and its
 * log and paired-device events are hooked. A lost device is detached: those handlers are removed,
 * and its pane gets a "Disconnected" line and becomes closable. When the user closes a pane, the
 * writer is dropped from the map, and the device is detached if the device service still lists it.
 * The shared map from device identifier to writer is what links every handler to its pane.
 */
namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement
{
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Telerik.BlackDragon.Client.Services;

    public class DeviceLoggingController : IController, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Maps a device identifier to its pane writer. Entries stay after a device is lost, so a
        /// reconnect reuses the pane. Entries are removed only when the pane is closed.
        /// </summary>
        private readonly ConcurrentDictionary<string, IOutputWriter> outputWriters;

        public DeviceLoggingController()
        {
            this.outputWriters = new ConcurrentDictionary<string, IOutputWriter>();
        }

        [Import]
        internal IDeviceService DeviceService { get; set; }

        [Import]
        internal IOutputService OutputService { get; set; }

        /// <summary>
        /// This is null when no simulator is exported. Recomposition can set it later, and
        /// OnImportsSatisfied then runs again.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        internal ISimulatorDevice SimulatorDevice { get; set; }

        /// <summary>
        /// Each handler is removed before it is added. Removing a handler that is not attached does
        /// nothing, so repeated calls still leave exactly one subscription.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.DeviceService.DeviceFound -= this.OnDeviceFound;
            this.DeviceService.DeviceFound += this.OnDeviceFound;

            this.DeviceService.DeviceLost -= this.OnDeviceLost;
            this.DeviceService.DeviceLost += this.OnDeviceLost;

            this.OutputService.OutputRemoved -= this.OnOutputRemoved;
            this.OutputService.OutputRemoved += this.OnOutputRemoved;

            if (this.SimulatorDevice != null)
            {
                this.AddSimulatorLogReceiver();
            }
        }

        private void OnDeviceFound(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.AttachDevice(eventArgs.Value);
        }

        private void AttachDevice(IMobileDevice device)
        {
            IOutputWriter outputWriter;
            if (this.outputWriters.TryGetValue(device.Identifier, out outputWriter))
            {
                // The pane already exists from an earlier connection. Clearing CanClose undoes the
                // CanClose = true that DetachDevice set on disconnect.
                outputWriter.CanClose = false;
            }
            else
            {
                var outputInfo = new OutputInfo
                {
                    Name = device.DisplayName,
                    Title = device.DisplayName
                };

                outputWriter = this.OutputService.AddOutput(outputInfo);
                // The writer is stored under the device identifier, which is the key that
                // OnLogReceived and the paired-device handlers use to find the pane.
                this.outputWriters.TryAdd(device.Identifier, outputWriter);
            }

            device.PairedDeviceFound += this.OnPairedDeviceFound;
            device.PairedDeviceLost += this.OnPairedDeviceLost;
            device.LogReceiver.LogReceived += this.OnLogReceived;
        }

        private void AddSimulatorLogReceiver()
        {
            // The ContainsKey check stops a repeated OnImportsSatisfied from adding a second
            // simulator pane. Log events are hooked only if TryAdd actually stored the writer.
            if (!this.outputWriters.ContainsKey(this.SimulatorDevice.Identifier))
            {
                var outputWriter = this.OutputService.AddOutput(new OutputInfo { Title = this.SimulatorDevice.DisplayName });

                if (this.outputWriters.TryAdd(this.SimulatorDevice.Identifier, outputWriter))
                {
                    this.SimulatorDevice.LogReceiver.LogReceived += this.OnLogReceived;
                }
            }
        }

        private void OnDeviceLost(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.DetachDevice(eventArgs.Value);
        }

        private void OnLogReceived(object sender, MobileLogEventArgs log)
        {
            // A log arriving after its pane was removed finds no writer and is dropped.
            IOutputWriter outputWriter;
            if (!this.outputWriters.TryGetValue(log.Device.Identifier, out outputWriter))
            {
                return;
            }

            if (string.IsNullOrEmpty(log.Tag))
            {
                outputWriter.WriteLine(log.Message);
            }
            else
            {
                outputWriter.WriteLine("[{0}] {1}", log.Tag, log.Message);
            }
        }

        private void OnOutputRemoved(object sender, EventArgs<IOutputWriter> e)
        {
            // When no entry holds this writer, FirstOrDefault returns a default pair whose Key is
            // null. The check on the next line then skips the removal.
            var deviceIdentifier = this.outputWriters.FirstOrDefault(kvp => kvp.Value == e.Value).Key;
            if (!string.IsNullOrEmpty(deviceIdentifier))
            {
                IOutputWriter outputWriter;
                this.outputWriters.TryRemove(deviceIdentifier, out outputWriter);

                IMobileDevice device;
                // The writer was already removed above, so the DetachDevice call only unhooks the
                // handlers. It finds no writer and writes no "Disconnected" line.
                if (this.TryGetDevice(deviceIdentifier, out device))
                {
                    this.DetachDevice(device);
                }
            }
        }

        private bool TryGetDevice(string deviceIdentifier, out IMobileDevice device)
        {
            device = this.DeviceService.Devices.FirstOrDefault(d => d.Identifier == deviceIdentifier);
            return device != null;
        }

        private void DetachDevice(IMobileDevice device)
        {
            device.PairedDeviceFound -= this.OnPairedDeviceFound;
            device.PairedDeviceLost -= this.OnPairedDeviceLost;
            device.LogReceiver.LogReceived -= this.OnLogReceived;

            IOutputWriter outputWriter = null;
            if (this.outputWriters.TryGetValue(device.Identifier, out outputWriter))
            {
                outputWriter.WriteLine("===== Disconnected =====");
                // This lets the user close the pane. Closing it raises OutputRemoved, which drops
                // the map entry.
                outputWriter.CanClose = true;
            }
        }

        private void OnPairedDeviceFound(object sender, EventArgs<IDevice> eventArgs)
        {
            // The sender is the device whose handlers AttachDevice hooked, so its identifier
            // selects the pane. The paired device from the event arguments is only named in the
            // message.
            var watchDevice = (IDevice)sender;
            var phoneDevice = eventArgs.Value;

            IOutputWriter outputWriter;
            if (this.outputWriters.TryGetValue(watchDevice.Identifier, out outputWriter))
            {
                outputWriter.WriteLine(Core.Properties.Resources.PairedDeviceFound, phoneDevice.DisplayName, phoneDevice.Identifier, watchDevice.DisplayName);
            }
        }

        private void OnPairedDeviceLost(object sender, EventArgs<IDevice> eventArgs)
        {
            var watchDevice = (IDevice)sender;
            var phoneDevice = eventArgs.Value;

            IOutputWriter outputWriter;
            if (this.outputWriters.TryGetValue(watchDevice.Identifier, out outputWriter))
            {
                outputWriter.WriteLine(Core.Properties.Resources.PairedDeviceLost, phoneDevice.DisplayName, phoneDevice.Identifier, watchDevice.DisplayName);
            }
        }
    }
}
