/*
 * Keeps a selectable list of DeviceViewModel items in step with the mobile devices that the device
 * service reports, and fills each item with LiveSync flags and a target configuration. Once
 * composition has set the imported services, OnImportsSatisfied subscribes to device, deployment,
 * registry and configuration events and loads the devices already known; after that, each event
 * adds, removes or refreshes items. A refresh reads the stored settings, then asks the device and
 * the registered LiveSync contexts whether project or Ion LiveSync can work on it. When a user
 * toggles LiveSync on an item, the new value is written back through the settings service, and a
 * command opens the debug service for the selected device.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Mobile.DebugOnDevice;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement
{
    /// <summary>
    /// Exported for composition. The imported service properties stay null until composition sets
    /// them, so no service is used before OnImportsSatisfied runs.
    /// </summary>
    [Export]
    public class DeviceListingViewModel : ItemSelectionViewModelBase<DeviceViewModel>, IPartImportsSatisfiedNotification
    {
        #region Private Fields

        private readonly DelegateCommand toggleAdvancedModeCommand;
        private readonly DelegateCommand<IRemoteDebuggable> debugOnDeviceCommand;

        private bool advancedModeOpened;
        private IInspectableApplication selectedApplication;
        private IRemoteDebuggable selectedView;

        #endregion //Fields

        #region Ctor

        public DeviceListingViewModel()
        {
            // The lambda does not await the Task returned by ExecuteDebugOnDeviceAsync, so
            // executing the command returns once the debug action has started.
            debugOnDeviceCommand = new DelegateCommand<IRemoteDebuggable>(remoteDebuggable => this.ExecuteDebugOnDeviceAsync(remoteDebuggable));
            toggleAdvancedModeCommand = new DelegateCommand(ToggleAdvancedModeOpened);
        }

        #endregion //Ctor

        #region Properties

        public ICommand ToggleAdvancedModeCommand
        {
            get { return this.toggleAdvancedModeCommand; }
        }

        public ICommand DebugOnDeviceCommand
        {
            get { return this.debugOnDeviceCommand; }
        }

        /// <summary>
        /// PropertyChanged is raised only when the value actually changes. OnSelectedItemChanged
        /// also forces this to false when the selection becomes empty.
        /// </summary>
        public bool AdvancedModeOpened
        {
            get
            {
                return this.advancedModeOpened;
            }

            set
            {
                if (this.advancedModeOpened != value)
                {
                    this.advancedModeOpened = value;
                    this.RaisePropertyChanged("AdvancedModeOpened");
                }
            }
        }
               
        public IInspectableApplication SelectedApplication
        {
            get
            {
                return this.selectedApplication;
            }

            set
            {
                if (this.selectedApplication != value)
                {
                    this.selectedApplication = value;
                    this.RaisePropertyChanged("SelectedApplication");
                }
            }
        }

        public IRemoteDebuggable SelectedView
        {
            get
            {
                return this.selectedView;
            }

            set
            {
                if (this.selectedView != value)
                {
                    this.selectedView = value;
                    this.RaisePropertyChanged("SelectedView");
                }
            }
        }
       
        protected override bool SelectFirstItemOnLoad
        {
            get
            {
                return true;
            }
        }

        #endregion //Properties

        #region Imports

        [Import]
        public IDeviceService DeviceService { get; set; }

        [Import]
        public IDeviceDeploymentService DeploymentService { get; set; }

        [Import]
        public IDebugOnDeviceService DebugService { get; set; }

        [Import]
        public ILiveSyncSettingsService SettingsService { get; set; }

        [Import]
        public ILiveSyncRegistry LiveSyncRegistry { get; set; }

        [Import]
        public IProjectConfigurationService ProjectConfigurationService { get; set; }

        #endregion //Imports

        #region Public Methods

        private void ToggleAdvancedModeOpened()
        {
            this.AdvancedModeOpened = !this.AdvancedModeOpened;
        }

        #endregion

        #region IPartImportsSatisfiedNotification

        /// <summary>
        /// Handlers are attached before the existing devices are loaded, so a device reported after
        /// this point still reaches AddDeviceViewModel.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.DeviceService.DeviceFound += this.OnDeviceFound;
            this.DeviceService.DeviceLost += this.OnDeviceLost;
            this.DeploymentService.ApplicationDeployed += this.OnApplicationDeployed;

            this.LiveSyncRegistry.Registered += this.OnContextsChanged;
            this.LiveSyncRegistry.Unregistered += this.OnContextsChanged;

            this.ProjectConfigurationService.ActiveConfigurationChanged += this.OnActiveConfigurationChanged;

            this.LoadDeviceViewModels();
        }

        #endregion //IPartImportsSatisfiedNotification

        /// <summary>
        /// Clearing the selection also closes advanced mode, so it cannot stay open with no device
        /// chosen.
        /// </summary>
        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            if (this.SelectedItem == null)
            {
                this.AdvancedModeOpened = false;
            }
        }

        #region Service Event Handlers

        /// <summary>
        /// The service event handlers call the async update methods without awaiting them. Each
        /// handler returns at once while the update continues in the discarded Task.
        /// </summary>
        private void OnActiveConfigurationChanged(object sender, EventArgs e)
        {
            this.UpdateDeviceViewModelsAsync();
        }

        private void OnDeviceFound(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.AddDeviceViewModel(eventArgs.Value);
        }

        private void OnDeviceLost(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.RemoveDeviceViewModel(eventArgs.Value);
        }

        private void OnApplicationDeployed(object sender, ApplicationDeploymentEventArgs eventArgs)
        {
            this.UpdateDeviceViewModelAsync(eventArgs.TargetDevice);
        }

        /// <summary>
        /// The sender is checked with "as", so a sender that is not an IMobileDevice is ignored.
        /// </summary>
        private void OnDeviceApplicationsChanged(object sender, EventArgs e)
        {
            IMobileDevice mobileDevice = sender as IMobileDevice;
            if (mobileDevice != null)
            {
                this.UpdateDeviceViewModelAsync(mobileDevice);
            }
        }

        private void OnContextsChanged(object sender, EventArgs<ILiveSyncContext> eventArgs)
        {
            this.UpdateDeviceViewModelsAsync();
        }

        /// <summary>
        /// The sender is cast directly to DeviceViewModel. This handler and OnIonLiveSyncChanged
        /// are attached only to DeviceViewModel instances, in AddDeviceViewModel.
        /// </summary>
        private void OnProjectLiveSyncChanged(object sender, EventArgs eventArgs)
        {
            this.UpdateProjectLiveSyncStatusAsync((DeviceViewModel)sender);
        }

        private void OnIonLiveSyncChanged(object sender, EventArgs eventArgs)
        {
            this.UpdateIonLiveSyncStatusAsync((DeviceViewModel)sender);
        }

        #endregion //Service Event Handlers

        #region Private Methods

        #region ViewModel Management

        private void LoadDeviceViewModels()
        {
            this.DeviceService.Devices.ForEach(this.AddDeviceViewModel);
        }

        /// <summary>
        /// Three handlers are attached here: the item's two LiveSync toggles and the device's
        /// ApplicationsChanged, so installing or removing apps refreshes the item.
        /// RemoveDeviceViewModel detaches the same three.
        /// </summary>
        private void AddDeviceViewModel(IMobileDevice mobileDevice)
        {
            var deviceViewModel = new DeviceViewModel(mobileDevice);
            deviceViewModel.ProjectLiveSyncChanged += this.OnProjectLiveSyncChanged;
            deviceViewModel.IonLiveSyncChanged += this.OnIonLiveSyncChanged;
            mobileDevice.ApplicationsChanged += this.OnDeviceApplicationsChanged;

            this.ProtectedItems.Add(deviceViewModel);

            // UpdateSelection is called only when nothing is selected yet, so adding a device does
            // not move an existing selection.
            if (this.SelectedItem == null)
            {
                this.UpdateSelection();
            }

            // The refresh is not awaited. The item is already in the list and keeps its default
            // flags until the refresh completes.
            this.UpdateDeviceViewModelAsync(deviceViewModel);
        }

        /// <summary>
        /// A device with no matching item, such as one never added, is skipped without error.
        /// </summary>
        private void RemoveDeviceViewModel(IMobileDevice mobileDevice)
        {
            DeviceViewModel deviceViewModel = this.FindDeviceViewModel(mobileDevice);

            if (deviceViewModel != null)
            {
                deviceViewModel.ProjectLiveSyncChanged -= this.OnProjectLiveSyncChanged;
                deviceViewModel.IonLiveSyncChanged -= this.OnIonLiveSyncChanged;
                mobileDevice.ApplicationsChanged -= this.OnDeviceApplicationsChanged;

                this.ProtectedItems.Remove(deviceViewModel);
            }
        }

        /// <summary>
        /// Items are matched on reference equality of the interface-typed device, and
        /// FirstOrDefault returns the first match, or null if there is none.
        /// </summary>
        private DeviceViewModel FindDeviceViewModel(IMobileDevice mobileDevice)
        {
            return this.ProtectedItems.FirstOrDefault(deviceViewModel => deviceViewModel.MobileDevice == mobileDevice);
        }

        /// <summary>
        /// Refreshes by device and does nothing when no item exists, for example when a deployment
        /// reports a device that has already been lost.
        /// </summary>
        private async Task UpdateDeviceViewModelAsync(IMobileDevice mobileDevice)
        {
            DeviceViewModel deviceViewModel = this.FindDeviceViewModel(mobileDevice);
            if (deviceViewModel != null)
            {
                await this.UpdateDeviceViewModelAsync(deviceViewModel);
            }
        }

        private async Task UpdateDeviceViewModelsAsync()
        {
            // Updates run one device at a time, each awaited before the next. The loop runs over a
            // snapshot, so adding or removing a device while it is suspended does not disturb it.
            foreach (var deviceViewModel in this.ProtectedItems.ToList())
            {
                await this.UpdateDeviceViewModelAsync(deviceViewModel);
            }
        }

        /// <summary>
        /// The four lookups are awaited one after another. Stored settings are read first, then the
        /// two support checks, and each result is assigned as soon as it arrives.
        /// </summary>
        private async Task UpdateDeviceViewModelAsync(DeviceViewModel deviceViewModel)
        {
            IMobileDevice mobileDevice = deviceViewModel.MobileDevice;

            deviceViewModel.IsProjectLiveSyncEnabled = await this.SettingsService.IsProjectLiveSyncEnabledAsync(mobileDevice);
            deviceViewModel.IsIonLiveSyncEnabled = await this.SettingsService.IsIonLiveSyncEnabledAsync(mobileDevice);

            deviceViewModel.IsProjectLiveSyncAllowed = await this.IsProjectLiveSyncSupportedAsync(mobileDevice);
            deviceViewModel.IsIonLiveSyncAllowed = await this.IsIonLiveSyncSupportedAsync(mobileDevice);

            // The active configuration is used only when the project has custom configurations.
            // Otherwise the target is "Debug" whatever the active configuration is named.
            string liveSyncTargetConfiguration = this.ProjectConfigurationService.HasCustomConfigurations ?
                this.ProjectConfigurationService.ActiveConfiguration : "Debug";
            deviceViewModel.LiveSyncTargetConfiguration = liveSyncTargetConfiguration;
        }

        /// <summary>
        /// The installed identifiers are fetched once, and the method returns true at the first
        /// match. Example: if a context lists identifiers A and B for the device's platform and
        /// only B is installed, A is skipped and B's app is fetched. If B's LiveSync settings do
        /// not report support, the search goes on with the remaining contexts and returns false
        /// when none match.
        /// </summary>
        private async Task<bool> IsProjectLiveSyncSupportedAsync(IMobileDevice mobileDevice)
        {
            var installedApplicationIdentifiers = await mobileDevice.GetInstalledApplicationIdentifiersAsync();
            foreach (var liveSyncContext in this.LiveSyncRegistry.Items)
            {
                var projectIdentifiers = liveSyncContext.GetApplicationIdentifiers(mobileDevice.Platform);
                foreach (var applicationIdentifier in projectIdentifiers)
                {
                    if (installedApplicationIdentifiers.Contains(applicationIdentifier))
                    {
                        ProjectFramework projectFramework = liveSyncContext.ProjectMetadata.GetFramework();
                        var application = await mobileDevice.GetApplicationAsync(applicationIdentifier, projectFramework);
                        var applicationLiveSyncSettings = await application.GetLiveSyncSettingsAsync();
                        if (applicationLiveSyncSettings.IsLiveSyncSupported())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A device without Ion USB LiveSync support returns false without any query. Otherwise the
        /// method returns true as soon as an Ion app is installed for the framework of any
        /// registered context. Contexts that share a framework cause the same check to run again.
        /// </summary>
        private async Task<bool> IsIonLiveSyncSupportedAsync(IMobileDevice mobileDevice)
        {
            if (mobileDevice.SupportsIonUsbLiveSync)
            {
                foreach (var liveSyncContext in this.LiveSyncRegistry.Items)
                {
                    ProjectFramework projectFramework = liveSyncContext.ProjectMetadata.GetFramework();
                    bool ionApplicationIsInstalled = await mobileDevice.IsIonApplicationInstalledAsync(projectFramework);
                    if (ionApplicationIsInstalled)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        #endregion //ViewModel Management

        #region LiveSync Settings

        /// <summary>
        /// Called from the item's ProjectLiveSyncChanged event. It writes the item's current flag
        /// for its device back through the settings service.
        /// </summary>
        private Task UpdateProjectLiveSyncStatusAsync(DeviceViewModel deviceViewModel)
        {
            return this.SettingsService.UpdateProjectLiveSyncStatusAsync(deviceViewModel.MobileDevice, deviceViewModel.IsProjectLiveSyncEnabled);
        }

        /// <summary>
        /// Same as the project version, but for the Ion flag.
        /// </summary>
        private Task UpdateIonLiveSyncStatusAsync(DeviceViewModel deviceViewModel)
        {
            return this.SettingsService.UpdateIonLiveSyncStatusAsync(deviceViewModel.MobileDevice, deviceViewModel.IsIonLiveSyncEnabled);
        }

        #endregion //LiveSync Settings

        #region DebugOnDevice

        /// <summary>
        /// The device identifier and version are read from SelectedItem when the busy action runs,
        /// not when the command was invoked. The chosen debuggable view is passed through
        /// unchanged.
        /// </summary>
        private Task ExecuteDebugOnDeviceAsync(IRemoteDebuggable remoteWebView)
        {
            return this.ExecuteBusyActionAsync(() => this.DebugService.ShowAsync(this.SelectedItem.Identifier, this.SelectedItem.MobileDevice.Version, remoteWebView));
        }

        #endregion //DebugOnDevice

        #endregion //Private Methods
    }
}
