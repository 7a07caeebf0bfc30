/*
 * Backs the pairing settings page. An injected device list is seeded from the keys of the
 * settings' USB device certificate map the first time it is read. Two commands, each behind a
 * yes/no prompt, remove one pairing or wipe them all. Events from the device list set when the
 * commands are enabled: a selection change re-checks removal, and an added device is recorded, the
 * settings object refreshed and reset re-checked. The settings object and the device list are kept
 * in step by hand, so every change here updates both.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    /// <summary>
    /// Non-shared creation means each import of this view model gets its own instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PairingViewModel : ConfigurationPageViewModelBase<PairingSettings>
    {
        // ----------- Fields ----------- //
        private DevicesViewModel devicesViewModel;
        private readonly DelegateCommand removePairingCommand;
        private readonly DelegateCommand resetCommand;


        // ----------- Imports ----------- //
        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }


        // ----------- Properties ----------- //
        [Import]
        public DevicesViewModel DevicesViewModel
        {
            get
            {
                // The flag lives on the device list, so seeding from the certificate keys happens
                // once per device list instance, not once per page.
                if (!this.devicesViewModel.IsInitialized)
                {
                    this.devicesViewModel.InitializeDevices(this.SettingsObject.UsbDeviceCertificates.Keys);
                    this.devicesViewModel.IsInitialized = true;
                }

                return this.devicesViewModel;
            }

            set
            {
                // There is no previous list on first injection; unhooking a replaced list stops it
                // from calling this page on later selection or add events.
                if (this.devicesViewModel != null)
                {
                    this.devicesViewModel.SelectedItemsChanged -= this.OnSelectedItemChanged;
                    this.devicesViewModel.DeviceAdded -= this.OnDeviceViewModelDeviceAdded;
                }

                this.devicesViewModel = value;
                this.devicesViewModel.SelectedItemsChanged += this.OnSelectedItemChanged;
                this.devicesViewModel.DeviceAdded += this.OnDeviceViewModelDeviceAdded;
            }
        }

        // ----------- Commands ----------- //
        public ICommand RemovePairingCommand
        {
            get { return this.removePairingCommand; }
        }

        public ICommand ResetCommand
        {
            get { return this.resetCommand; }
        }


        // ----------- Constructors ----------- //
        public PairingViewModel()
        {
            // The commands are built before imports are set, and their predicates read the device
            // list and settings only when queried.
            this.removePairingCommand = new DelegateCommand(this.RemovePairing, this.RemovePairingCanExecute);
            this.resetCommand = new DelegateCommand(this.Reset, this.ResetCanExecute);
        }


        // ----------- Methods ----------- //
        private void RemovePairing()
        {
            this.MessageDisplayService.ShowMessage("Are you sure you want to remove pairing information ? ", "Delete Pairing", MessageBoxButton.YesNo, NotificationImage.Question)
                .ContinueSynchronouslyWith(
                task =>
                    {
                        // Any answer other than Yes leaves the settings and device list untouched.
                        if (task.Result == MessageBoxResult.Yes)
                        {
                            // The certificate entry keyed by the selected device's identifier is
                            // removed from the settings first, then the same identifier is removed
                            // from the device list.
                            string identifier = this.devicesViewModel.SelectedItem.Identifier;
                            this.SettingsObject.UsbDeviceCertificates.Remove(identifier);
                            this.devicesViewModel.RemovePairingInformation(identifier);
                        }
                    });
        }


        private void Reset()
        {
            this.MessageDisplayService.ShowMessage("Are you sure you want to reset all pairing information ? ", "Reset Pairing Information", MessageBoxButton.YesNo, NotificationImage.Question)
                .ContinueSynchronouslyWith(
                task =>
                    {
                        if (task.Result == MessageBoxResult.Yes)
                        {
                            // The list is reseeded with an empty sequence so it matches the
                            // cleared settings. Reset availability is re-raised because
                            // ResetCanExecute reads SettingsObject.IsInitialized, which clearing
                            // may change.
                            this.SettingsObject.Clear();
                            this.devicesViewModel.InitializeDevices(Enumerable.Empty<string>());
                            this.resetCommand.RaiseCanExecuteChanged();
                        }
                    });
        }

        private bool RemovePairingCanExecute()
        {
            return this.devicesViewModel.SelectedItem != null;
        }

        private bool ResetCanExecute()
        {
            return SettingsObject.IsInitialized;
        }

        // ----------- Event Handlers ----------- //
        private void OnSelectedItemChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // RemovePairingCanExecute only checks that a device is selected.
            this.removePairingCommand.RaiseCanExecuteChanged();
        }

        void OnDeviceViewModelDeviceAdded(object sender, EventArgs<string> e)
        {
            this.devicesViewModel.AddPairingInformation(e.Value);
            // The settings object is refreshed after the device list records the new pairing.
            // Reset availability is then re-evaluated.
            this.RefreshSettingsObject();

            this.resetCommand.RaiseCanExecuteChanged();
        }
    }
}
