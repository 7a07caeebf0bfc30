/*
 * Drives the wizard page that builds an iOS app and runs it in the iOS Simulator on a remote
 * server. On navigation the page flags the build request for the simulator, resets its own state
 * and splits the saved server URI into an address and a port, which the user then edits under
 * validation. Running EmulateCommand saves the combined location back to user settings and builds
 * the package through the base class. Only if the build succeeded does it stream the package to
 * the remote simulator service, with the app id and the chosen device family. A failure in that
 * last send is logged and shown through PackageSendException instead of being thrown.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.NativeEmulatorsWizard;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class NativeSimulatorConfigurationViewModel : BuildPageViewModelBase
    {
        private const string RemoteServerAddressFormat = "{0}://{1}/";

        /// <summary>
        /// Message shown to the user when sending the package fails; Setup resets it to empty on
        /// each navigation.
        /// </summary>
        private string packageSendException;

        private DeviceFamily selectedDeviceFamily;

        /// <summary>
        /// Application id read from the build request in Setup and passed to the simulator launch.
        /// </summary>
        private string appId;
        private int port;
        private string remoteServerAddress;

        [Import]
        public IUserSettingsService UserSettingsService { get; set; }

        [Import]
        public iOSSimulatorRemoteService iOSSimulatorRemoteService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Created once in the constructor; the Port and RemoteServerAddress setters make it
        /// re-query CanExecute after each change.
        /// </summary>
        public DelegateCommand EmulateCommand
        {
            get;
            private set;
        }

        public string RemoteServerLocation
        {
            get
            {
                if (this.HasErrors)
                {
                    return String.Empty;
                }

                var builder = new UriBuilder(this.RemoteServerAddress);
                builder.Port = this.Port;

                return builder.ToString();
            }
        }

        /// <summary>
        /// Validated to the range 0 to 65535 on every change, and each change also refreshes
        /// whether EmulateCommand can run.
        /// </summary>
        [CustomValidation(typeof(NativeSimulatorConfigurationViewModel), "ValidateRemoteServerPort")]
        public int Port
        {
            get
            {
                return this.port;
            }
            set
            {
                if (this.port != value)
                {
                    this.port = value;
                    this.ValidateAndRaisePropertyChanged(() => this.Port, value);
                    this.EmulateCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Compared case-insensitively, so changing only the letter case neither revalidates nor
        /// raises a change. Validation passes only for an absolute, well-formed URI.
        /// </summary>
        [CustomValidation(typeof(NativeSimulatorConfigurationViewModel), "ValidateRemoteServerAddress")]
        public string RemoteServerAddress
        {
            get
            {
                return this.remoteServerAddress;
            }
            set
            {
                if (!remoteServerAddress.EqualsOrdinalIgnoreCase(value))
                {
                    this.remoteServerAddress = value;
                    this.ValidateAndRaisePropertyChanged(() => this.RemoteServerAddress, value);
                    this.EmulateCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string PackageSendException
        {
            get
            {
                return this.packageSendException;
            }

            set
            {
                if (this.packageSendException != value)
                {
                    this.packageSendException = value;
                    this.RaisePropertyChanged("PackageSendException");
                }
            }
        }

        public DeviceFamily SelectedDeviceFamily
        {
            get
            {
                return this.selectedDeviceFamily;
            }
            set
            {
                if (this.selectedDeviceFamily != value)
                {
                    this.selectedDeviceFamily = value;
                    this.RaisePropertyChanged("SelectedDeviceFamily");
                }
            }
        }

        protected override DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.iOS;
            }
        }

        public override bool ShouldShowQRCode
        {
            get
            {
                // Always return false since there is no possibility to create QR code for iOS Simulator
                return false;
            }
        }

        /// <summary>
        /// Always throws, so any base-class path that asks this page for a package file type fails.
        /// </summary>
        protected override FileTypeFilter PackageFileType
        {
            get
            {
                throw new InvalidOperationException("Can't execute this operation for iOS Native Simulator");
            }
        }

        public NativeSimulatorConfigurationViewModel()
        {
            // CanEmulate enables the command only when there are no validation errors and the
            // address is non-empty.
            this.EmulateCommand = new DelegateCommand(() => this.EmulateAsync(), this.CanEmulate);
        }

        public static ValidationResult ValidateRemoteServerAddress(string newValue, ValidationContext context)
        {
            if (Uri.IsWellFormedUriString(newValue, UriKind.Absolute))
            {
                return ValidationResult.Success;
            }
            return new ValidationResult("The URL must be in the following format http://IPAddress or \nhttp://MachineName.");
        }

        /// <summary>
        /// Both bounds are inclusive: 0 and 65535 pass, while -1 and 65536 fail.
        /// </summary>
        public static ValidationResult ValidateRemoteServerPort(int newValue, ValidationContext context)
        {
            if (newValue < 0 || newValue > 65535)
            {
                return new ValidationResult("Input valid value for URI port.");
            }
            return ValidationResult.Success;
        }

        /// <summary>
        /// Setup runs after the base navigation handling. The build request is then flagged with
        /// the string "True" under BuildForiOSSimulator.
        /// </summary>
        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);
            this.Setup();
            this.BuildRequestData.Properties["BuildForiOSSimulator"] = bool.TrueString;
        }

        private void Setup()
        {
            this.appId = this.BuildRequestData.Properties["AppId"];

            // Each navigation resets the device family to IPhoneAndIPod and clears any earlier
            // send error.
            this.SelectedDeviceFamily = DeviceFamily.IPhoneAndIPod;

            this.PackageSendException = string.Empty;

            // When no address is saved, Port and RemoteServerAddress keep their current values.
            var simulatorSetting = this.UserSettingsService.GetSettingOrDefault<SimulatorRemoteServerSettings>();
            if (simulatorSetting.RemoteServerAddress != null)
            {
                var remoteServerAddress = simulatorSetting.RemoteServerAddress.ToString();
                var remoteServerAddressUri = new Uri(remoteServerAddress);

                this.Port = remoteServerAddressUri.Port;
                this.RemoteServerAddress = string.Format(RemoteServerAddressFormat, remoteServerAddressUri.Scheme, remoteServerAddressUri.Host);
            }
        }

        /// <summary>
        /// Settings are saved before the build, so the entered location is kept even when the build
        /// fails. The package is sent only after a successful build.
        /// </summary>
        private async Task EmulateAsync()
        {
            this.ClearBusyIndication();

            await this.PersistRemoteServerSettingsAsync();

            await this.BuildAndSetQRCodeAsync();

            if (this.BuildSucceeded)
            {
                await this.SendPackageToRemoteServerAsync();
            }
        }

        /// <summary>
        /// Every exception from the send is caught here: the user sees a fixed message and the
        /// details go to the logger, so EmulateAsync does not fail at this step.
        /// </summary>
        private async Task SendPackageToRemoteServerAsync()
        {
            try
            {
                await this.ExecuteBusyActionAsync(
                    this.ExecuteSimulation,
                    "Sending package to remote server ...");
            }
            catch (Exception ex)
            {
                this.PackageSendException = "Failed to send package. Please check if Mac server node module is running. See the log for more information.";
                this.Logger.LogException(ex);
            }
        }

        private async Task PersistRemoteServerSettingsAsync()
        {
            // RemoteServerLocation is empty while errors exist, so this step relies on
            // EmulateCommand running only when CanEmulate reports no errors.
            var settings = await this.UserSettingsService.GetSetting<SimulatorRemoteServerSettings>();
            settings.RemoteServerAddress = new Uri(this.RemoteServerLocation);
            await this.UserSettingsService.SaveSettings();
        }

        private bool CanEmulate()
        {
            return !this.HasErrors && !string.IsNullOrEmpty(this.RemoteServerAddress);
        }

        /// <summary>
        /// Opens a new read stream on the built package for each launch and hands it to the remote
        /// service, together with the app id and the selected device family.
        /// </summary>
        private Task ExecuteSimulation()
        {
            return this.iOSSimulatorRemoteService.Launch(
                this.appId,
                this.SelectedDeviceFamily,
                this.BuiltPackage.OpenRead());
        }
    }
}
