/*
 * Keeps the list of paired iOS devices shown for selection and fills in names and models from the
 * devices the device service currently reports. Items are matched by identifier, compared
 * case-insensitively. Pairing adds an entry only once, unpairing removes it, and InitializeDevices
 * replaces the whole list. After imports are satisfied, each DeviceFound event from the service
 * refreshes a matching paired entry and then raises DeviceAdded with the found identifier, whether
 * or not that device is paired.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class DevicesViewModel : ItemSelectionViewModel<DeviceViewModel>, IPartImportsSatisfiedNotification
    {
        [Import]
        public IDeviceService DeviceService { get; set; }

        public event EventHandler<EventArgs<string>> DeviceAdded;

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Leaves the list with no selected device when items load.
        /// </summary>
        protected override bool SelectFirstItemOnLoad
        {
            get { return false; }
        }

        /// <summary>
        /// The subscription is made only once imports are satisfied, because DeviceService is not
        /// set before that.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.DeviceService.DeviceFound += this.OnDeviceFound;
        }

        /// <summary>
        /// Duplicates are ignored; for example, "ABC" is not added again when "abc" already exists.
        /// A new entry gets its name and model at once if the device is connected now, and
        /// otherwise only later, through DeviceFound.
        /// </summary>
        public void AddPairingInformation(string foundDeviceIdentifier)
        {
            DeviceViewModel deviceInfo = null;
            bool alreadyHasPairingInfo = this.TryGetExistingDevicePairing(foundDeviceIdentifier, out deviceInfo);
            if (!alreadyHasPairingInfo)
            {
                var device = new DeviceViewModel { Identifier = foundDeviceIdentifier };
                this.ProtectedItems.Add(device);
                this.RaisePropertyChanged(() => this.Items);
                this.RefreshDeviceInfo(foundDeviceIdentifier, device);
            }
        }

        public void RemovePairingInformation(string identifier)
        {
            DeviceViewModel deviceInfo = null;
            if (this.TryGetExistingDevicePairing(identifier, out deviceInfo))
            {
                this.ProtectedItems.Remove(deviceInfo);
                this.RaisePropertyChanged(() => this.Items);
            }
        }

        /// <summary>
        /// Clears the list first, so null input leaves it empty. Entries for devices that are not
        /// connected right now keep a null name and model.
        /// </summary>
        public void InitializeDevices(System.Collections.Generic.IEnumerable<string> deviceIdentifiers)
        {
            this.ProtectedItems.Clear();

            if (deviceIdentifiers == null)
            {
                return;
            }

            // Select is lazy, so the connected-device lookups run only when the sequence is
            // enumerated, which LoadItems does.
            var devices = deviceIdentifiers.Select(identifier =>
            {
                var deviceViewModel = new DeviceViewModel { Identifier = identifier };

                IMobileDevice connectedDevice = null;
                if (this.TryGetConnectedDevice(identifier, out connectedDevice))
                {
                    deviceViewModel.DisplayName = connectedDevice.DisplayName;
                    deviceViewModel.Model = connectedDevice.Model;
                }

                return deviceViewModel;
            });

            this.LoadItems(devices);
        }

        /// <summary>
        /// Uses a case-insensitive ordinal match on Identifier and returns the first match, or null
        /// when there is none.
        /// </summary>
        private bool TryGetExistingDevicePairing(string identifier, out DeviceViewModel deviceViewModel)
        {
            deviceViewModel = this.ProtectedItems.FirstOrDefault(device => device.Identifier.Equals(identifier, StringComparison.OrdinalIgnoreCase));
            return deviceViewModel != null;
        }

        private bool TryGetConnectedDevice(string identifier, out IMobileDevice deviceViewModel)
        {
            deviceViewModel = this.DeviceService.Devices.FirstOrDefault(device => device.Identifier.Equals(identifier, StringComparison.OrdinalIgnoreCase));
            return deviceViewModel != null;
        }

        private void OnDeviceFound(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.RefreshDeviceInfo(eventArgs.Value.Identifier);
        }

        /// <summary>
        /// DeviceAdded is raised even when the found device is not paired, so listeners see every
        /// discovered identifier.
        /// </summary>
        private void RefreshDeviceInfo(string identifier)
        {
            DeviceViewModel deviceInfo = null;
            if (this.TryGetExistingDevicePairing(identifier, out deviceInfo))
            {
                this.RefreshDeviceInfo(identifier, deviceInfo);
            }

            this.RaiseDeviceAddedEvent(identifier);
        }

        private void RefreshDeviceInfo(string identifier, DeviceViewModel deviceInfo)
        {
            IMobileDevice iPhoneDevice;
            if (this.TryGetConnectedDevice(identifier, out iPhoneDevice))
            {
                deviceInfo.DisplayName = iPhoneDevice.DisplayName;
                deviceInfo.Model = iPhoneDevice.Model;
            }
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot make it null.
        /// </summary>
        private void RaiseDeviceAddedEvent(string identidier)
        {
            var handlers = this.DeviceAdded;
            if (handlers != null)
            {
                handlers(this, new EventArgs<string>(identidier));
            }
        }
    }
}
