/*
 * Registers the iOS choice on the native emulator wizard page, placed after the Android item and
 * before the WP8 item. The export also supplies the title, hints, description, icon and help path
 * shown for this choice. A new instance is created per import, and the constructor asks the
 * imported factory for the iOS platform state once. PlatformStateViewModel then returns that
 * object unchanged. Choosing this item moves the wizard on to the page identified as
 * iOSNativeSimulatorConfigurationItem.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.NativeEmulatorsWizard
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    [WizardPlatformViewModelExport("NativeEmulatorsWizardPageItem", "iOSNativeSimulatorItem",
        "Run your app in the native iOS Simulator on a remote OS X server. The iOS Simulator lets you test your app on a simulated iOS device instead of a physical one.",
        "IMPORTANT: You need to configure a remote OS X server to be able to run the iOS Simulator from a Windows system.",
        After = "AndroidNativeEmulatorSubItem",
        Before = "WP8NativeEmulatorItem",
        DevicePlatform = DevicePlatform.iOS,
        Name = "iOS", HintsTitle = "Run your Application in the native iOS Simulator",
        Description = "Launch the native iOS Simulator on a remote OS X server",
        ImageName = "ios-icon",
        DocumentationPath = "/cordova/running-in-emulators/ios-emulator")]
    internal class iOSNativeSimulatorViewModel : PlatformItemViewModelBase
    {
        private readonly IPlatformStateViewModel platformStateViewModel;

        [ImportingConstructor]
        public iOSNativeSimulatorViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.iOS);
        }

        public override string NextPageIdentifier
        {
            get
            {
                return "iOSNativeSimulatorConfigurationItem";
            }
        }

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
        }
    }
}
