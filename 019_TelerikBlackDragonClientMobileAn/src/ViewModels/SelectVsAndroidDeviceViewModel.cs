/*
 * Lists Visual Studio Android emulator devices, launches the selected one, and queues the launched
 * device's name for deployment. The list starts loading from the constructor and reloads whenever
 * an emulator-manager session completes. Loading and launching both run through
 * ExecuteBusyActionAsync, and CanLaunchEmulator checks IsBusy, so the launch command is
 * re-evaluated at each change. Two expected launch failures are reported through the
 * EmulatorAlreadyRunning and HasUnexpectedError flags, which are set on the captured
 * synchronization context.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Services;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectVsAndroidDeviceViewModel : ItemSelectionViewModel<IVsAndroidVirtualDevice>
    {
        readonly IVsAndroidEmulatorManagerService vsAndroidEmulatorService;
        readonly IEmulatorDeploymentService emulatedDevicesService;
        readonly SynchronizationContext syncContext;
        readonly ILogger logger;

        /// <summary>
        /// Both flags are cleared at the start of each launch, so they describe only the latest
        /// attempt.
        /// </summary>
        bool emulatorAlreadyRunning = false;
        bool hasUnexpectedError = false;

        public DelegateCommand LaunchEmulatorCommand { get; private set; }

        public DelegateCommand LaunchEmulatorManagerCommand { get; private set; }

        public IEnumerable<string> Hints
        {
            get
            {
                yield return "AppBuilder lists Visual Studio Android installed devices automatically.";
                yield return "Select a device from the list or launch the Emulator Manager to install new devices.";
            }
        }

        public bool EmulatorAlreadyRunning
        {
            get 
            { 
                return this.emulatorAlreadyRunning; 
            }
            set
            {
                if(this.emulatorAlreadyRunning != value)
                {
                    this.emulatorAlreadyRunning = value;
                    this.RaisePropertyChanged("EmulatorAlreadyRunning");
                }
                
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
                if(this.hasUnexpectedError != value)
                {
                    this.hasUnexpectedError = value;
                    this.RaisePropertyChanged("HasUnexpectedError");
                }
            }
        }

        [ImportingConstructor]
        public SelectVsAndroidDeviceViewModel(
            IVsAndroidEmulatorManagerService vsAndroidEmulatorService, 
            IEmulatorDeploymentService emulatedDevicesService,
            ILogger logger,
            SynchronizationContext synchronizationContext)
        {
            this.vsAndroidEmulatorService = vsAndroidEmulatorService;
            this.emulatedDevicesService = emulatedDevicesService;
            this.syncContext = synchronizationContext;
            this.logger = logger;

            this.LaunchEmulatorManagerCommand = new DelegateCommand(this.LaunchEmulatorManager);
            this.LaunchEmulatorCommand = new DelegateCommand(async () => await this.LaunchEmulatorAsync(), this.CanLaunchEmulator);

            // This call is not awaited, so the constructor returns before the list is filled.
            this.RefreshVsAndroidDevicesAsync();
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);
            // CanLaunchEmulator depends on SelectedItem, so every selection change re-evaluates
            // the command.
            this.LaunchEmulatorCommand.RaiseCanExecuteChanged();
        }

        bool CanLaunchEmulator()
        {
            // The command is enabled only when a device is selected and no busy action is running.
            return this.SelectedItem != null && this.IsBusy == false;
        }
        
        async Task LaunchEmulatorAsync()
        {
            this.EmulatorAlreadyRunning = false;
            this.HasUnexpectedError = false;

            var name = await this.RunEmulatorAsync();

            // Raised again after the busy action ends so the command re-reads IsBusy and can
            // re-enable.
            this.LaunchEmulatorCommand.RaiseCanExecuteChanged();

            // The name is null when the launch hit one of the two handled exceptions, and then
            // nothing is queued.
            if (name != null)
            {
                this.emulatedDevicesService.EnqueueForDeployment(name);
            }
        }

        async Task<string> RunEmulatorAsync()
        {
            return await this.ExecuteBusyActionAsync<string>(async () =>
                {
                    // Raised inside the busy action so the command re-reads IsBusy while the
                    // launch runs.
                    this.LaunchEmulatorCommand.RaiseCanExecuteChanged();

                    try
                    {
                        return await this.vsAndroidEmulatorService.RunEmulatorAsync(this.SelectedItem.Id, this.SelectedItem.Name);
                    }
                    catch (VsEmulatorAlreadyRunningException)
                    {
                        // The flag setters raise PropertyChanged, so they are posted to the
                        // captured context. Exceptions other than these two propagate to the
                        // caller.
                        this.syncContext.Post(() => this.EmulatorAlreadyRunning = true);
                    }
                    catch (TaskCanceledException)
                    {
                        this.syncContext.Post(() => this.HasUnexpectedError = true);
                    }
                    
                    // This is reached only after one of the caught exceptions.
                    return null;
                });
        }

        async Task RefreshVsAndroidDevicesAsync()
        {
            // The old entries are cleared first, so devices removed in the manager do not remain
            // after a reload.
            this.ProtectedItems.Clear();
            var visualStudioAndroidDevices = await this.ExecuteBusyActionAsync(this.vsAndroidEmulatorService.GetDevicesAsync);
            this.LoadItems(visualStudioAndroidDevices);
        }

        /// <summary>
        /// Opens the emulator manager; its output is not used, and once the user closes it the
        /// device list is read again, since images may have been added or removed there.
        /// </summary>
        void LaunchEmulatorManager()
        {
            // OnSelectedChanged is the completion callback, so the device list reloads when the
            // manager's observable completes.
            this.vsAndroidEmulatorService.RunEmulatorManager().Subscribe(HandleOutput, this.OnSelectedChanged);
        }

        static void HandleOutput(string output)
        {
        }

        void OnSelectedChanged()
        {
            // The refresh is posted to the captured context because completion may arrive on
            // another thread and the refresh changes ProtectedItems.
            this.syncContext.Post(() =>
            {
                this.RefreshVsAndroidDevicesAsync();
            });
        }
    }
}
