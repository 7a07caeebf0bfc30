/*
 * Drives a dialog that builds the current project and deploys it to chosen attached devices. Once
 * MEF has filled the imports, OnImportsSatisfied wraps each device from DeviceService in a
 * DeployTargetViewModel. Each wrapper gets an image the subclass picks for its DeviceType and
 * calls runCommand.RaiseCanExecuteChanged whenever its selection is set. RunCommand is enabled
 * only while nothing is running and at least one device is selected. Run gathers the selected
 * devices and their distinct platforms, asks the deployment context for a build request, and
 * awaits BuildAndRunAsync.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;
    using Telerik.BlackDragon.Client.Mobile.Deployment;
    using Telerik.BlackDragon.Client.Mobile.Extensions;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common.Data.MobileService;

    /// <summary>
    /// Lists the attached devices, each with the image of its kind. Run builds the current project
    /// for the platforms of the chosen devices and deploys it to them; the dialog stays busy until
    /// the deployment ends and then closes.
    /// </summary>
    public abstract class BuildAndDeployViewModelBase : ViewModelBase, IPartImportsSatisfiedNotification
    {
        private readonly DelegateCommand runCommand;
        private bool isBusy;
        private bool? dialogResult;

        protected BuildAndDeployViewModelBase()
        {
            // The CanExecute lambda reads the Devices property each time, so it sees the list that
            // OnImportsSatisfied puts in place later.
            this.runCommand = new DelegateCommand(this.Run, () => !this.IsBusy && this.Devices.Any(device => device.IsSelected));
            // Starts empty so CanExecute returns false, rather than failing, before the imports
            // are satisfied.
            this.Devices = new List<DeployTargetViewModel>();
        }

        [Import]
        public IDeviceService DeviceService { get; set; }

        [Import]
        public IBuildAndDeployService BuildAndDeployService { get; set; }

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider { get; set; }

        public IList<DeployTargetViewModel> Devices { get; private set; }

        public ICommand RunCommand
        {
            get { return this.runCommand; }
        }

        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            private set
            {
                this.isBusy = value;
                this.RaisePropertyChanged();
                // Makes the bound button query CanExecute again, so it is disabled for the whole
                // run and enabled again afterwards.
                this.runCommand.RaiseCanExecuteChanged();
            }
        }

        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }

            private set
            {
                this.dialogResult = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Devices is built once, from the devices known at this moment, and replaces the empty
        /// list set in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Every attached device is offered and chosen at first.
            this.Devices = this.DeviceService.Devices
                .Select(device => new DeployTargetViewModel(device, this.GetDeviceImageUri(GetDeviceType(device)), this.runCommand.RaiseCanExecuteChanged))
                .ToList();
        }

        protected abstract Uri GetDeviceImageUri(DeviceType deviceType);

        /// <summary>
        /// For example, an Android device with IsTablet true maps to AndroidTablet. WP8 ignores
        /// IsTablet, and any platform not listed maps to Custom.
        /// </summary>
        private static DeviceType GetDeviceType(IMobileDevice device)
        {
            switch (device.Platform)
            {
                case DevicePlatform.iOS:
                    return device.IsTablet ? DeviceType.iPad : DeviceType.iPhone;
                case DevicePlatform.Android:
                    return device.IsTablet ? DeviceType.AndroidTablet : DeviceType.AndroidPhone;
                case DevicePlatform.WP8:
                    return DeviceType.WindowsPhone;
                default:
                    return DeviceType.Custom;
            }
        }

        private async void Run()
        {
            // ToList takes the selection now, so changes made while the build is awaited do not
            // alter the targets.
            var devices = this.Devices.Where(item => item.IsSelected).Select(item => item.Device).ToList();
            // Two selected iPhones and one Android tablet give the two platforms iOS and Android.
            var platforms = devices.Select(device => device.Platform).Distinct().ToArray();
            var buildRequest = this.DeploymentContextProvider.Context.CreateBuildRequest(platforms);

            // Set only after the build request exists, so if CreateBuildRequest throws, IsBusy
            // never turns on.
            this.IsBusy = true;
            try
            {
                await this.BuildAndDeployService.BuildAndRunAsync(devices, platforms, buildRequest);
            }
            finally
            {
                // In finally so the command is enabled again even when the build or the deployment
                // throws.
                this.IsBusy = false;
            }

            // Reached only when BuildAndRunAsync completes without throwing. On failure
            // DialogResult stays unset and the exception leaves Run.
            this.DialogResult = true;
        }
    }

    /// <summary>
    /// A device that the project can be deployed to, and whether it is chosen.
    /// </summary>
    public class DeployTargetViewModel : NotificationObject
    {
        private readonly Action selectionChanged;
        private bool isSelected = true;

        public DeployTargetViewModel(IMobileDevice device, Uri imageUri, Action selectionChanged)
        {
            this.Device = device;
            this.ImageUri = imageUri;
            this.selectionChanged = selectionChanged;
        }

        public IMobileDevice Device { get; private set; }

        public Uri ImageUri { get; private set; }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                this.RaisePropertyChanged();
                // Runs on every set, even when the value is unchanged, so the owner's Run command
                // re-checks whether any device is still selected.
                this.selectionChanged();
            }
        }
    }
}
