/*
 * Wizard entry for running an app on the Android SDK emulator. The export attribute places it
 * before the Visual Studio entry, and it names SelectAndroidVirtualDevicePage as the next step.
 * Readiness comes from IAndroidSdkToolsLocationService: it is checked once at construction and
 * again after each folder chosen through BrowseCommand. A chosen folder is passed to the service,
 * which keeps it only if it validates, and ReadyToSubmit then reports whether any SDK, stored or
 * auto-detected, can be found.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels
{
    using System;
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Common.IO;
    using Telerik.BlackDragon.Client.Mobile.Core.UI;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.NativeEmulatorsWizard;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPlatformViewModelExport(
        contract: "NativeEmulatorsWizardAndroidSubItem",
        identifier: "AndroidNativeEmulatorSubItem",
        hints: new string[] { "Run your app in the emulator provided in the Android SDK. The Android Emulator lets you test your app on customized virtual mobile device instead of a physical one." },
        DevicePlatform = DevicePlatform.Android,
        Before = "VsAndroidNativeEmulatorSubItem",
        Name = "Android SDK",
        HintsTitle = "Run your Application on native Android Emulator",
       Description = "Launch the native Android emulator to test your app",
       ImageName = "android-icon",
       InformationUri = "http://developer.android.com/tools/devices/emulator.html")]
    [ProjectType(new string[] { "070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6" })]
    public class AndroidNativeEmulatorViewModel : PlatformItemViewModelBase, IPlatformNativeEmulatorViewModelItem, IAndroidNativeEmulatorViewModel
    {
        private const string SelectFolderDialogDescriptionMessage = "Select the Android SDK's directory.";
        private readonly IPlatformStateViewModel platformStateViewModel;
        private bool isReadyToSubmit;
        // Holds only a folder picked through Browse; it starts null and is never filled from the
        // stored or detected SDK location.
        private string sdkDirectoryPath;

        public IAndroidSdkToolsLocationService LocationService { get; set; }

        public IFileDialogService FileDialogService { get; set; }

        public DelegateCommand BrowseCommand { get; private set; }

        public string SdkDirectoryPath
        {
            get
            {
                return this.sdkDirectoryPath;
            }

            set
            {
                // The comparison ignores case, so a path that differs only in letter case raises
                // no notification.
                if (!this.sdkDirectoryPath.EqualsOrdinalIgnoreCase(value))
                {
                    this.sdkDirectoryPath = value;
                    this.RaisePropertyChanged(nameof(this.SdkDirectoryPath));
                }
            }
        }

        public bool ReadyToSubmit
        {
            get
            {
                return this.isReadyToSubmit;
            }

            set
            {
                if (this.isReadyToSubmit != value)
                {
                    this.isReadyToSubmit = value;
                    this.RaisePropertyChanged(nameof(this.ReadyToSubmit));
                }
            }
        }

        public DelegateCommand SubmitCommand
        {
            get
            {
                return null;
            }
        }

        public string NextPageIdentifier
        {
            get
            {
                return "SelectAndroidVirtualDevicePage";
            }
        }

        public string DownloadUri
        {
            get {
                return "http://developer.android.com/sdk/index.html";
            }
        }

        public bool IsVsEmulatorManager
        {
            get
            {
                // Tells this entry apart from VsAndroidNativeEmulatorViewModel, which returns
                // true.
                return false;
            }
        }

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
        }

        [ImportingConstructor]
        public AndroidNativeEmulatorViewModel(
            IPlatformStateViewModelFactory platformStateViewModelFactory,
            IAndroidSdkToolsLocationService locationService,
            IFileDialogService fileDialogService)
        {
            // The state view model is created once for Android and returned unchanged by
            // PlatformStateViewModel.
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.Android);
            this.LocationService = locationService;
            this.FileDialogService = fileDialogService;
            // Evaluated once here; after construction it changes only through Browse.
            this.ReadyToSubmit = this.LocationService.IsAndroidSdkHomeDirectoryFound();
            this.BrowseCommand = new DelegateCommand(this.Browse);
        }

        private void Browse()
        {
            // The dialog starts in the user's application data folder. A cancelled dialog, or a
            // result that isn't a FileInfoWrapper, yields null and leaves everything unchanged.
            var folderPath = this.FileDialogService.BrowseForFolder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AndroidNativeEmulatorViewModel.SelectFolderDialogDescriptionMessage) as FileInfoWrapper;
            if (folderPath != null)
            {
                this.SdkDirectoryPath = folderPath.FullPath;
                // The displayed path stays even if the service rejects it as an SDK home.
                this.LocationService.SetSdkHomeDirectory(this.SdkDirectoryPath);
                // Re-checked after saving, so an invalid choice can still leave this true when a
                // valid SDK was already stored or can be auto-detected.
                this.ReadyToSubmit = this.LocationService.IsAndroidSdkHomeDirectoryFound();
            }
        }
    }
}
