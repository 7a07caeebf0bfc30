/*
 * Wizard entry for running an app on the Visual Studio Android emulator; it leads to
 * SelectVsAndroidDevicePage. ReadyToSubmit reflects whether IVsAndroidEmulatorManagerService
 * reports the emulator manager as installed. That state is queried once in the constructor and
 * again each time RefreshStateCommand runs, so an installation made later shows up once the
 * command is executed.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Client.Mobile.Core.UI;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.NativeEmulatorsWizard;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.Services;

    [ProjectType(new string[] { "070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6" })]
    [WizardPlatformViewModelExport(
        contract: "NativeEmulatorsWizardAndroidSubItem",
        identifier: "VsAndroidNativeEmulatorSubItem",
        hints: new string[] { "Run your app in the emulator provided from Visual Studio. The Visual Studio Android Emulator lets you test your app on virtual mobile device instead of a physical one." },
        DevicePlatform = DevicePlatform.Android,
        Name = "Visual Studio",
        HintsTitle = "Run your Application on the Visual Studio Android Emulator",
        Description = "Launch the native Visual Studio Android emulator to test your app",
        ImageName = "android-icon",
        InformationUri = "https://www.visualstudio.com/en-us/features/msft-android-emulator-vs.aspx")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VsAndroidNativeEmulatorViewModel : PlatformItemViewModelBase, IPlatformNativeEmulatorViewModelItem, IAndroidNativeEmulatorViewModel
    {
        // Created for Android by the factory in the constructor and returned unchanged by
        // PlatformStateViewModel.
        private readonly IPlatformStateViewModel platformStateViewModel;
        private readonly IVsAndroidEmulatorManagerService vsAndroidEmulatorService;
        private bool isReadyToSubmit;

        public bool ReadyToSubmit
        {
            get
            {
                return this.isReadyToSubmit;
            }

            set
            {
                // Raises PropertyChanged only when the value actually changes, so repeated
                // refreshes with the same result stay silent.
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

        public DelegateCommand RefreshStateCommand { get; private set; }

        public string NextPageIdentifier
        {
            get
            {
                return "SelectVsAndroidDevicePage";
            }
        }

        public string DownloadUri
        {
            get {
                return "http://aka.ms/vscomemudownload";
            }
        }

        public bool IsVsEmulatorManager
        {
            get
            {
                // Marks this entry as the emulator-manager variant; the SDK entry returns false.
                return true;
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
        public VsAndroidNativeEmulatorViewModel(
            IPlatformStateViewModelFactory platformStateViewModelFactory,
            IVsAndroidEmulatorManagerService vsAndroidEmulatorService)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.Android);
            this.vsAndroidEmulatorService = vsAndroidEmulatorService;
            this.RefreshStateCommand = new DelegateCommand(this.RefreshState);
            // Called directly so that ReadyToSubmit holds a real value before the command is ever
            // executed.
            this.RefreshState();
        }

        private void RefreshState()
        {
            // The refresh call comes before the query, so each run asks the service to update
            // before the installed flag is read.
            this.vsAndroidEmulatorService.RefreshIsEmulatorManagerInstalled();
            this.ReadyToSubmit = this.vsAndroidEmulatorService.IsEmulatorManagerInstalled();
        }
    }
}
