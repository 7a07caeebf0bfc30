/*
 * View model for a device picker that lists Android virtual devices, launches an emulator for the
 * selected one, or opens the AVD manager. The constructor starts loading the list without waiting
 * for it, and the AVD manager reloads it once its process output completes. Launching sets a busy
 * state and subscribes to the emulator's output: OnNext watches each line for an error marker or
 * for the line naming the running emulator's serial, which clears the busy state and hands the
 * serial to the deployment service. UI state changes are posted through the injected
 * SynchronizationContext, because output lines may arrive on other threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class SelectAndroidVirtualDeviceViewModel : ItemSelectionViewModel<IAndroidVirtualDevice>
    {
        /// <summary>
        /// Matches a whole line such as "running.emulator.id.telerik.appbuilder = emulator-5554"
        /// and captures the serial in group 1: after 5 comes 5 or 6, then 5 to 9, then any digit,
        /// so "emulator-5554" and "emulator-5690" match but "emulator-5544" does not. The dots are
        /// unescaped, so they match any character.
        /// </summary>
        private const string RunningAndroidVirtualDeviceProperty = @"^running.emulator.id.telerik.appbuilder = (emulator-5[56][5-9][0-9])$";

        private readonly IAndroidSdkToolsService androidSdkToolsService = null;
        private readonly IEmulatorDeploymentService emulatedDevicesService = null;
        private readonly SynchronizationContext syncContext = null;
        private readonly ILogger logger = null;

        private readonly Regex runningAvdPropertyRegex = new Regex(RunningAndroidVirtualDeviceProperty, RegexOptions.Compiled);
        
        private bool hasUnexpectedError = false;

        [ImportingConstructor]
        public SelectAndroidVirtualDeviceViewModel(IAndroidSdkToolsService androidSdkToolsService, IEmulatorDeploymentService emulatedDevicesService, SynchronizationContext syncContext, ILogger logger)
        {
            this.logger = logger;
            this.androidSdkToolsService = androidSdkToolsService;
            this.emulatedDevicesService = emulatedDevicesService;
            this.syncContext = syncContext;

            this.LaunchAvdManagerCommand = new DelegateCommand(this.LaunchAvdManager);
            
            this.LaunchEmulatorCommand = new DelegateCommand(this.LaunchEmulator, this.CanLaunchEmulator);
            
            // Not awaited, so the constructor returns before the list is filled.
            this.RefreshAndroidVirtualDevicesAsync();
        }

        public DelegateCommand LaunchEmulatorCommand { get; private set; }

        public DelegateCommand LaunchAvdManagerCommand { get; private set; }

        public IEnumerable<string> Hints
        {
            get
            {
                yield return @"AppBuilder lists Android Virtual Devices (AVD) automatically.";
                yield return @"Select a virtual device from the list or launch AVD Manager to create new virtual devices.";
            }
        }

        public bool HasUnexpectedError
        {
            get
            {
                return this.hasUnexpectedError;
            }

            set
            {
                // Raises a change notification only when the value actually changes.
                if (this.hasUnexpectedError != value)
                {
                    this.hasUnexpectedError = value;
                    this.RaisePropertyChanged(nameof(this.HasUnexpectedError));
                }
            }
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);
            // Whether the launch command is enabled depends on SelectedItem, so it is re-queried
            // here.
            this.LaunchEmulatorCommand.RaiseCanExecuteChanged();
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            // The launch command is also disabled while busy, so it is re-queried on every busy
            // change.
            this.LaunchEmulatorCommand.RaiseCanExecuteChanged();
        }

        private bool CanLaunchEmulator()
        {
            return this.SelectedItem != null && !this.IsBusy;
        }

        private void LaunchEmulator()
        {
            // Clears any earlier failure before a new attempt.
            this.HasUnexpectedError = false;

            try
            {
                this.SetBusyIndication(null);
                // Re-queries the command so it shows as disabled during the launch.
                this.LaunchEmulatorCommand.RaiseCanExecuteChanged();
                var emulatorOutput = this.androidSdkToolsService.RunEmulator(this.SelectedItem);

                // No completion handler is given, so the busy state ends only when the
                // running-serial line or an error arrives.
                emulatorOutput.Subscribe(this.OnNext, ex => this.OnError(ex.Message));
            }
            catch(Exception ex)
            {
                // Only synchronous failures are logged here; busy indication set above is cleared in
                // that case.
                this.logger.LogException(ex);
                this.HasUnexpectedError = true;
                this.ClearBusyIndication();
            }
        }

        private void LaunchAvdManager()
        {
            var avdManagerOutput = this.androidSdkToolsService.RunAvdManager();

            // Output lines are ignored; on completion the reload is posted to the sync context so
            // the list changes on that context.
            avdManagerOutput.Subscribe(output => { }, () => this.syncContext.Post(() => this.RefreshAndroidVirtualDevicesAsync()));
        }

        private void OnNext(string input)
        {
            // Blank lines are skipped.
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            // Any line containing "ERROR" (case-sensitive) ends the launch as a failure.
            if (input.Contains("ERROR"))
            {
                this.OnError(input);
                return;
            }
            // For "running.emulator.id.telerik.appbuilder = emulator-5554", group 1 is
            // "emulator-5554", which is enqueued below.
            var match = this.runningAvdPropertyRegex.Match(input);
            if (match.Success)
            {
                // The busy state is cleared on the sync context, while enqueueing runs at once on
                // the output thread.
                this.syncContext.Post(this.ClearBusyIndication);
                this.emulatedDevicesService.EnqueueForDeployment(match.Groups[1].Value);
            }
        }

        private void OnError(string error)
        {
            // Logs on the calling thread, then posts the flag and busy changes to the sync
            // context.
            this.logger.LogWarning(error);
            this.syncContext.Post(() =>
            {
                this.HasUnexpectedError = true;
                this.ClearBusyIndication();
            });
        }

        private async Task RefreshAndroidVirtualDevicesAsync()
        {
            // The device query runs through the base class's ExecuteBusyActionAsync.
            var avdCollection = await this.ExecuteBusyActionAsync(() => this.androidSdkToolsService.GetAndroidVirtualDevicesAsync());
            // The old items are cleared first so that repeated refreshes replace the list instead
            // of appending to it.
            this.ProtectedItems.Clear();
            this.LoadItems(avdCollection.ToArray());
        }
    }
}
