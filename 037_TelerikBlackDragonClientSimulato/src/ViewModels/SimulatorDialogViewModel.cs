/*
 * Runs the simulator dialog's toolbar, device menu and configuration picker on top of a
 * SimulatorViewModel that the container supplies through MEF imports. After the imports arrive,
 * OnImportsSatisfied sets up the lazy device list and subscribes to dev tools and zoom changes. It
 * also fills the configurations and selects one, which pushes it to the load service.
 * UpdateSupportedDevices then filters devices by platform, syncs the device menu and picks a
 * device. Choosing a device rebuilds the OS version list, writes the chosen version into the
 * device, reloads the simulator and saves the choice to Settings. Most toolbar commands also
 * report their use to analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Timers;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator.Analytics;
using Telerik.BlackDragon.Client.Simulator.Properties;
using Telerik.BlackDragon.Client.Simulator.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Extensions;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class SimulatorDialogViewModel : ViewModelBase, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// ZoomIn is enabled only while Zoom plus one step stays at or below MaxZoom, and ZoomOut
        /// only while Zoom minus one step stays at or above MinZoom. For example, at 0.95 zooming
        /// in would give 1.05, so ZoomIn is disabled.
        /// </summary>
        internal const double ZoomStep = 0.1;
        internal const double MaxZoom  = 1;
        internal const double MinZoom = 0;

        /// <summary>
        /// Holds the device definitions whose platform is supported. UpdateSupportedDevices updates
        /// this collection in place, and it backs SimulatorInfos.
        /// </summary>
        private readonly ObservableCollection<ISimulatorDeviceDefinition> supportedDeviceDefinitions = new ObservableCollection<ISimulatorDeviceDefinition>();
        /// <summary>
        /// Holds plain device definitions plus, when custom devices exist, one
        /// CustomSimulatorDeviceDefinitionsContainer that groups them.
        /// UpdateSimulatorDevicesMenuItems keeps it in sync.
        /// </summary>
        private readonly ObservableCollection<object> simulatorDevicesMenuItems = new ObservableCollection<object>();
        private readonly ObservableCollection<ConfigurationViewModel> configurations = new ObservableCollection<ConfigurationViewModel>();

        private IEnumerable<string> osVersions;
        private string simulatorTitle;
        /// <summary>
        /// While this is true, the SelectedOsVersion setter only stores the value. It does not
        /// change the device's OS version, reload the simulator or track analytics for a value
        /// raised by rebuilding the list.
        /// </summary>
        private bool isUpdatingOsVersions;
        private bool isToolBarExpanded;
        private ISimulatorDeviceDefinition selectedSimulatorInfo;
        private ConfigurationViewModel selectedConfiguration;
        /// <summary>
        /// Created in OnImportsSatisfied, so UpdateSupportedDevices must not run before imports are
        /// satisfied.
        /// </summary>
        private Lazy<IEnumerable<ISimulatorDeviceDefinition>> deviceDefinitions;
        private bool isDebugging;
    
        public SimulatorDialogViewModel()
        {
            this.isToolBarExpanded = true;
            this.RotateLeftCommand = new DelegateCommand(this.OnRotateLeft);
            this.FlipCommand = new DelegateCommand(this.OnFlip);
            this.RotateRightCommand = new DelegateCommand(this.OnRotateRight);
            // The CanExecute checks test the zoom value one step ahead against the limits. They
            // are re-queried whenever SimulatorViewModel reports a Zoom change.
            this.ZoomInCommand = new DelegateCommand(() => this.PerformZoom(1), () => this.GetNewZoom(1) <= MaxZoom);
            this.ZoomOutCommand = new DelegateCommand(() => this.PerformZoom(-1), () => this.GetNewZoom(-1) >= MinZoom);
            this.ResetZoomCommand = new DelegateCommand(() => this.SimulatorViewModel.ResetZoomToDefault(), () => this.SimulatorViewModel.IsZoomed);
            this.ExpandCollapseCommand = new DelegateCommand(this.OnExpandCollapseCommand);
            this.ReloadSimulatorCommand = new DelegateCommand(this.ReloadSimulatorCommandHandler);
            this.RefreshSimulatorCommand = new DelegateCommand(this.RefreshSimulator);
            this.ToggleDevToolsCommand = new DelegateCommand(this.ToggleDevTools);
            this.TakeScreenshotCommand = new DelegateCommand(this.TakeScreenshot);
            this.SelectDeviceCommand = new DelegateCommand<object>(this.SelectSimulatorInfo);
        }

        [Import]
        public SimulatorViewModel SimulatorViewModel { get; set; }

        [Import]
        public ICommunicationService CommunicationService { get; set; }

        [Import]
        public IProjectMetadataService ProjectMetadataService { get; set; }

        [Import]
        public SimulatorConfiguration SimulatorConfiguration { get; set; }

        [Import]
        public ISimulatorSettings Settings { get; set; }

        [Import]
        public ISimulatorDeviceDefinitionsService SimulatorDeviceDefinitionsService { get; set; }

        [Import]
        public SimulatorBootstrapper SimulatorBootstrapper { get; set; }

        [Import]
        public ISimulatorPluginsService SimulatorPluginsService { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        [Import]
        public ISimulatorLoadService SimulatorLoadService { get; set; }

        public void OnImportsSatisfied()
        {
            // Wrapping the load in Lazy defers it until the first UpdateSupportedDevices call, and
            // it runs only once after that.
            this.deviceDefinitions = new Lazy<IEnumerable<ISimulatorDeviceDefinition>>(this.SimulatorDeviceDefinitionsService.LoadDeviceDefinitions);

            this.SimulatorLoadService.DevToolsUnloaded += this.OnDevToolsUnloaded;
            this.SimulatorLoadService.DevToolsLoaded += this.OnDevToolsLoaded;

            this.SimulatorPluginsService.RefreshPluginsJS();
            // Uses the current process id as the communication channel prefix.
            this.CommunicationService.ChannelPrefix = Process.GetCurrentProcess().Id.ToString();

            if (this.SimulatorViewModel != null)
            {
                // Zoom changes outside these commands, such as a reset, would leave the zoom
                // buttons' enabled state stale without this re-query.
                this.SimulatorViewModel.PropertyChanged += (s, e) =>
                {
                    if (String.Equals(PropertySupport.ExtractPropertyName(() => this.SimulatorViewModel.Zoom), e.PropertyName))
                    {
                        this.ZoomInCommand.RaiseCanExecuteChanged();
                        this.ZoomOutCommand.RaiseCanExecuteChanged();
                        this.ResetZoomCommand.RaiseCanExecuteChanged();
                    }
                };
            }
      
            IMetadataProvider metadataProvider = this.ProjectMetadataService.GetProjectMetadata();
            IEnumerable<string> configs = metadataProvider.GetConfigurations();
            IEnumerable<ConfigurationViewModel> configurationVms = ConfigurationViewModel.CreateFrom(configs);
            this.configurations.AddRange(configurationVms);

            var selectedConfiguration = this.SimulatorConfiguration.Configuration;
            // Matches the stored configuration name ordinally, ignoring case, and falls back to
            // the first configuration. If there are none, the result is null and
            // ApplyConfiguration does nothing.
            var configurationViewModel = configurationVms.FirstOrDefault(candidate => candidate.Name.EqualsOrdinalIgnoreCase(selectedConfiguration)) ??
                                         configurationVms.FirstOrDefault();
            // Goes through the property setter so that the chosen configuration is applied to the
            // load service.
            this.SelectedConfiguration = configurationViewModel;

            this.SimulatorConfiguration.ConfigurationChanged += this.OnConfigurationChanged;
            this.UpdateSimulatorTitle();
        }

        public void UpdateSupportedDevices()
        {
            // Keeps only definitions whose DevicePlatform is in the configuration's
            // SupportedPlatforms.
            IEnumerable<ISimulatorDeviceDefinition> deviceDefinitions = this.deviceDefinitions.Value.Where(x => this.SimulatorConfiguration.SupportedPlatforms.Contains(x.DevicePlatform));
            supportedDeviceDefinitions.UpdateItems(deviceDefinitions);
            this.UpdateSimulatorDevicesMenuItems();

            // Runs after the menu update and only picks a device when none has been selected yet.
            this.EnsureDeviceSelected();
        }

        public IEnumerable<ISimulatorDeviceDefinition> SimulatorInfos
        {
            get { return supportedDeviceDefinitions; }
        }

        public IEnumerable<ConfigurationViewModel> Configurations
        {
            get { return configurations; }
        }
    
        public IEnumerable SimulatorDevicesMenuItems
        {
            get { return simulatorDevicesMenuItems; }
        }

        public IEnumerable<string> OsVersions
        {
            get { return osVersions; }
            set
            {
                if (!ReferenceEquals(this.osVersions, value))
                {
                    this.osVersions = value;
                    this.RaisePropertyChanged(() => this.OsVersions);
                }
            }
        }

        public string SimulatorTitle
        {
            get
            {
                return this.simulatorTitle;
            }

            private set
            {
                if (this.simulatorTitle != value)
                {
                    this.simulatorTitle = value;
                    this.RaisePropertyChanged("SimulatorTitle");
                }
            }
        }

        public DelegateCommand RotateLeftCommand { get; private set; }
        public DelegateCommand FlipCommand { get; private set; }
        public DelegateCommand RotateRightCommand { get; private set; }
        public DelegateCommand ExpandCollapseCommand { get; private set; }
    
        public DelegateCommand ZoomInCommand { get; private set; }
        public DelegateCommand ZoomOutCommand { get; private set; }
        public DelegateCommand ResetZoomCommand { get; private set; }

        public DelegateCommand ReloadSimulatorCommand { get; private set; }
        public DelegateCommand RefreshSimulatorCommand { get; private set; }
        public DelegateCommand TakeScreenshotCommand { get; private set; }
    
        public DelegateCommand<object> SelectDeviceCommand { get; private set; }

        public bool IsToolBarExpanded
        {
            get
            {
                return this.isToolBarExpanded;
            }

            set
            {
                this.isToolBarExpanded = value;
                this.RaisePropertyChanged("IsToolBarExpanded");
            }
        }

        /// <summary>
        /// Reading this while nothing is selected picks the first supported device and reloads the
        /// simulator. This path raises no PropertyChanged and saves nothing to Settings, and First
        /// throws if SimulatorInfos is empty.
        /// </summary>
        public ISimulatorDeviceDefinition SelectedSimulatorInfo
        {
            get
            {
                if (this.selectedSimulatorInfo == null)
                {
                    this.selectedSimulatorInfo = this.SimulatorInfos.First();
                    this.OnSelectedSimulatorInfoChanged();
                }
             
                return this.selectedSimulatorInfo;
            }

            set
            {
                // Compares by reference, so setting the same instance does nothing. This includes
                // the null that EnsureDeviceSelected passes when the list is empty while nothing
                // is selected. Otherwise the order is: notify, refresh the OS versions and reload,
                // track, then save the platform and identifier to Settings.
                if (!ReferenceEquals(this.selectedSimulatorInfo, value))
                {
                    this.selectedSimulatorInfo = value;
                    this.RaisePropertyChanged(() => this.SelectedSimulatorInfo);

                    this.OnSelectedSimulatorInfoChanged();

                    this.TrackSimulatorDeviceInfoUsage();
                    this.Settings.DevicePlatform = this.selectedSimulatorInfo.DevicePlatform;
                    this.Settings.SelectedDeviceIdentifier = this.selectedSimulatorInfo.Identifier;
                }
            }
        }

        public string SelectedOsVersion
        {
            get
            {
                // Repairs the stored version when it is missing from the current OsVersions. It
                // then falls back to the selected device's own OS version, or to the first listed
                // version if no device is selected.
                if (!this.OsVersions.Contains(this.Settings.SelectedOsVersion))
                {
                    this.Settings.SelectedOsVersion = this.SelectedSimulatorInfo == null 
                        ? this.OsVersions.First() 
                        : this.SelectedSimulatorInfo.OsInfo.Version.ToString();
                }

                return this.Settings.SelectedOsVersion;
            }

            set
            {
                if (this.Settings.SelectedOsVersion != value)
                {
                    this.Settings.SelectedOsVersion = value;
                    this.RaisePropertyChanged(() => this.SelectedOsVersion);

                    // Only a user change reaches this block. It writes the parsed version, for
                    // example "8.4", into the device's OsInfo, then reloads and tracks the change.
                    if (!this.isUpdatingOsVersions)
                    {
                        this.SelectedSimulatorInfo.OsInfo.Version = new Version(this.Settings.SelectedOsVersion);

                        this.ReloadSimulator();
                        this.TrackOsVersionChange();
                    }
                }
            }
        }

        public ConfigurationViewModel SelectedConfiguration
        {
            get
            {
                return this.selectedConfiguration;
            }

            set
            {
                // Applies the configuration before raising the notification, so listeners already
                // see it applied.
                if (this.selectedConfiguration != value)
                {
                    this.selectedConfiguration = value;
                    this.ApplyConfiguration();

                    this.RaisePropertyChanged("SelectedConfiguration");
                }
            }
        }

        internal void ShiftOrientation(int shiftOffset)
        {
            int currentOrientation = (int)this.SimulatorViewModel.CurrentOrientation;
            // Treats orientation as a step in a four-value cycle. Adding 3 equals one step back:
            // from 0, (0 + 3) % 4 = 3, and from 3, rotating right gives (3 + 1) % 4 = 0.
            int newOrientation = (currentOrientation + shiftOffset) % 4;
            this.SimulatorViewModel.CurrentOrientation = (Orientation)newOrientation;
        }

        /// <summary>
        /// The order matters: OsVersions must be rebuilt first, because the SelectedOsVersion
        /// getter checks the stored setting against that list before the version is written into
        /// the device.
        /// </summary>
        private void OnSelectedSimulatorInfoChanged()
        {
            this.UpdateOsVersions();
            this.SelectedSimulatorInfo.OsInfo.Version = new Version(this.SelectedOsVersion);

            this.ReloadSimulator();
        }

        private void OnConfigurationChanged(object sender, EventArgs eventArgs)
        {
            this.UpdateSimulatorTitle();
        }

        private void UpdateSimulatorTitle()
        {
            string projectName = this.SimulatorConfiguration.GetActiveProjectName();
            if (!String.IsNullOrEmpty(projectName))
            {
                this.SimulatorTitle = String.Format(Resources.ProjectSimulatorTitle, projectName);
            }
            else
            {
                this.SimulatorTitle = Resources.DefaultSimulatorTitle;
            }
        }

        /// <summary>
        /// The multiplier is +1 or -1, so with Zoom 0.5 the results are 0.6 and 0.4.
        /// </summary>
        private double GetNewZoom(double multiplier)
        {
            return this.SimulatorViewModel.Zoom + ZoomStep * multiplier;
        }

        private void PerformZoom(double multiplier)
        {
            this.SimulatorViewModel.Zoom = GetNewZoom(multiplier);
        }

        private void UpdateOsVersions()
        {
            this.isUpdatingOsVersions = true;
            // Reads the field rather than the property to avoid the getter's auto-selection.
            // ToString(2) keeps only major.minor, turning 8.4.1 into "8.4".
            this.OsVersions = this.selectedSimulatorInfo.SupportedOsVersions.Select(version => version.ToString(2)).ToArray();
            this.isUpdatingOsVersions = false;
        }

        private void OnExpandCollapseCommand()
        {
            this.IsToolBarExpanded = !this.IsToolBarExpanded;
        }

        private void OnRotateLeft()
        {
            // Shifting by 3 in the four-step cycle is the same as one step counter-clockwise.
            this.ShiftOrientation(3);
            this.TrackSimulatorCommand("Rotate left");
        }

        private void OnFlip()
        {
            this.ShiftOrientation(2);
            this.TrackSimulatorCommand("Flip");
        }

        private void OnRotateRight()
        {
            this.ShiftOrientation(1);
            this.TrackSimulatorCommand("Rotate right");
        }

        private void ReloadSimulatorCommandHandler()
        {
            this.ReloadSimulator();
            this.TrackSimulatorCommand("Reload");
        }

        private void ReloadSimulator()
        {
            // Calls made before the bootstrapper finishes, or with no device available, are
            // silently skipped.
            if (this.SimulatorBootstrapper.IsBootstrapped && this.SelectedSimulatorInfo != null)
            {
                this.SimulatorViewModel.SetDeviceInfo(this.SelectedSimulatorInfo);
                this.SimulatorViewModel.Reload();
            }
        }

        private void ApplyConfiguration()
        {
            if (this.SelectedConfiguration != null)
            {
                this.SimulatorLoadService.ApplyConfiguration(this.SelectedConfiguration.Value);
            }
        }

        private void TrackSimulatorDeviceInfoUsage()
        {
            this.AnalyticsService.TrackSimulatorFeatureUsage("Devices", this.SelectedSimulatorInfo.Identifier);
        }

        private void TrackSimulatorCommand(string command)
        {
            this.AnalyticsService.TrackSimulatorFeatureUsage("Commands", command);
        }

        private void TrackOsVersionChange()
        {
            this.TrackSimulatorCommand("Change OS version");
            this.AnalyticsService.TrackSimulatorFeatureUsage(
                "OsVersions",
                this.SelectedSimulatorInfo.DevicePlatform,
                this.SelectedSimulatorInfo.OsInfo.Version);
        }

        private void RefreshSimulator()
        {
            this.SimulatorViewModel.Refresh();
            this.TrackSimulatorCommand("Refresh");
        }

        private void SelectSimulatorInfo(object deviceDefinition)
        {
            this.SelectedSimulatorInfo = (ISimulatorDeviceDefinition)deviceDefinition;

            this.TrackSimulatorCommand("Change device");
        }

        private void TakeScreenshot()
        {
            this.SimulatorViewModel.TakeScreenshot();
            this.TrackSimulatorCommand("Take screenshot");
        }

        /// <summary>
        /// Prefers the device saved in Settings by identifier, then the first supported device. It
        /// leaves an existing selection untouched.
        /// </summary>
        private void EnsureDeviceSelected()
        {
            if (this.selectedSimulatorInfo == null)
            {
                ISimulatorDeviceDefinition deviceDefinition = this.SimulatorInfos.FirstOrDefault(info => info.Identifier == this.Settings.SelectedDeviceIdentifier);
                if (deviceDefinition == null)
                {
                    deviceDefinition = this.SimulatorInfos.FirstOrDefault();
                }

                this.SelectedSimulatorInfo = deviceDefinition;
            }
        }

        /// <summary>
        /// Syncs the menu by removing and appending only the differences rather than rebuilding it,
        /// so unchanged entries stay in place. Custom-type devices go into a single container entry
        /// instead of the top level.
        /// </summary>
        private void UpdateSimulatorDevicesMenuItems()
        {
            bool isCustomSimulatorDeviceDefinitionsContainerAlreadyProcessed = true;

            IEnumerable<CustomSimulatorDeviceDefinitionsContainer> containers = this.simulatorDevicesMenuItems.OfType<CustomSimulatorDeviceDefinitionsContainer>();
            CustomSimulatorDeviceDefinitionsContainer customSimulatorDeviceDefinitionsContainer = containers.FirstOrDefault();

            // The container doesn't exist, we need to create it
            if (customSimulatorDeviceDefinitionsContainer == null)
            {
                customSimulatorDeviceDefinitionsContainer = new CustomSimulatorDeviceDefinitionsContainer();
                isCustomSimulatorDeviceDefinitionsContainerAlreadyProcessed = false;
            }

            IEnumerable<ISimulatorDeviceDefinition> normalSimulatorDeviceDefinitions = this.supportedDeviceDefinitions.Where(x => x.DeviceType != DeviceType.Custom);
            IEnumerable<ISimulatorDeviceDefinition> customSimulatorDeviceDefinitions = this.supportedDeviceDefinitions.Where(x => x.DeviceType == DeviceType.Custom);

            // The container is excluded before diffing, so it is never counted as a stale device.
            // These Except calls are set-based and lazy, and they are evaluated when the ranges
            // are removed or added.
            IEnumerable<object> simulatorDevicesMenuNonCustomItems = this.simulatorDevicesMenuItems.Except(containers);
            IEnumerable<object> itemsToAdd = normalSimulatorDeviceDefinitions.Except(simulatorDevicesMenuNonCustomItems);
            IEnumerable<object> itemsToRemove = simulatorDevicesMenuNonCustomItems.Except(normalSimulatorDeviceDefinitions);

            // Update the devices definitions
            this.simulatorDevicesMenuItems.RemoveRange(itemsToRemove);
            this.simulatorDevicesMenuItems.AddRange(itemsToAdd);

            // Update the child definitions of the container
            IEnumerable<ISimulatorDeviceDefinition> customDefinitionsToAdd = customSimulatorDeviceDefinitions.Except(customSimulatorDeviceDefinitionsContainer.Children);
            IEnumerable<ISimulatorDeviceDefinition> customDefinitionsToRemove = customSimulatorDeviceDefinitionsContainer.Children.Except(customSimulatorDeviceDefinitions);

            // Update the devices definitions
            customSimulatorDeviceDefinitionsContainer.Children.RemoveRange(customDefinitionsToRemove);
            customSimulatorDeviceDefinitionsContainer.Children.AddRange(customDefinitionsToAdd);

            // We need to check if the custom device container has to be added or should be removed from the device menu items.
            if (isCustomSimulatorDeviceDefinitionsContainerAlreadyProcessed)
            {
                if (!customSimulatorDeviceDefinitionsContainer.Children.Any())
                {
                    this.simulatorDevicesMenuItems.Remove(customSimulatorDeviceDefinitionsContainer);
                }
            }
            else
            {
                if (customSimulatorDeviceDefinitionsContainer.Children.Any())
                {
                    this.simulatorDevicesMenuItems.Add(customSimulatorDeviceDefinitionsContainer);
                }
            }
        }

        public DelegateCommand ToggleDevToolsCommand { get; private set; }

        public bool IsDebugging
        {
            get
            {
                return this.isDebugging;
            }

            private set
            {
                if (this.isDebugging != value)
                {
                    this.isDebugging = value;
                    RaisePropertyChanged("IsDebugging");
                }
            }
        }

        public void OpenDevTools()
        {
            this.SimulatorLoadService.LoadDevelopmentTools();
        }

        public void CloseDevTools()
        {
            this.SimulatorLoadService.UnloadDevelopmentTools();
        }

        /// <summary>
        /// Only the command is tracked here. IsDebugging itself changes only through the load
        /// service's DevToolsLoaded and DevToolsUnloaded events, so it follows what actually
        /// happened.
        /// </summary>
        internal void ToggleDevTools()
        {
            if (this.IsDebugging)
            {
                this.CloseDevTools();
            }
            else
            {
                this.OpenDevTools();
                this.TrackSimulatorCommand("Show DevTools");
            }
        }

        private void OnDevToolsUnloaded(object sender, EventArgs e)
        {
            this.IsDebugging = false;
        }

        private void OnDevToolsLoaded(object sender, EventArgs e)
        {
            this.IsDebugging = true;
        }
    }
}
