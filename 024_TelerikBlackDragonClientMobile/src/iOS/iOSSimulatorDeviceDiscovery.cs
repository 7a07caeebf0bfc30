/*
 * Tracks the simulator as a discoverable device by reacting to events from the remote service and
 * the device-storage service. MEF sets the two imports and then calls OnImportsSatisfied, where
 * the handlers are attached. A connect creates and adds a fresh device, a disconnect removes it,
 * and unregistering that device's storage also tells the service to disconnect.
 */
using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.iOS { 
    internal class iOSSimulatorDeviceDiscovery : DeviceDiscoveryBase<iOSSimulatorDevice>, IPartImportsSatisfiedNotification {
        private iOSSimulatorDevice simulatorDevice;

        [Import]
        public iOSSimulatorRemoteService iOSSimulatorRemoteService { get; set; }

        [Import]
        public IMobileDevicesStorageService MobileDevicesStorageService { get; set; }

        public void OnImportsSatisfied() {
            iOSSimulatorRemoteService.SimulatorConnected += OnSimulatorConnected;
            iOSSimulatorRemoteService.SimulatorDisconnected += OnSimulatorDisconnected;
            MobileDevicesStorageService.StorageUnregistered += OnStorageUnregistered;
        }

        private void OnSimulatorDisconnected(object sender, EventArgs e) {
            // The null check makes repeated disconnect events harmless.
            if(this.simulatorDevice != null) {
                RemoveSimulatorDevice();
            }
        }

        private void OnStorageUnregistered(object sender, RemoteStorageEventArgs e) {
            // A reference comparison, so only storage belonging to the currently tracked device
            // counts.
            if(this.simulatorDevice == e.MobileApplication.Device) {
                this.RemoveSimulatorDevice();
                // The device is removed first. The SimulatorDisconnected event raised by this call
                // then finds simulatorDevice null and does nothing.
                this.iOSSimulatorRemoteService.DisconnectSimulator();
            }
        }

        private void RemoveSimulatorDevice() {
            this.RemoveDevice(this.simulatorDevice.Identifier);
            this.simulatorDevice = null;
        }

        private void OnSimulatorConnected(object sender, EventArgs e) {
            // Any earlier device reference is overwritten without being removed.
            this.simulatorDevice = new iOSSimulatorDevice();
            this.AddDevice(this.simulatorDevice);
        }
    }
}
