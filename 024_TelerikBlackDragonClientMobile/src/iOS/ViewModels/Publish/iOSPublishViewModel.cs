/*
 * Registers the App Store entry of the publish wizard for iOS. The export attribute supplies its
 * title, description, icon, documentation path and the upload hint text. It applies only to the
 * two listed project types. The constructor builds the iOS platform state through the injected
 * factory, and picking the entry leads to the App Store build page.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish
{
    [WizardPlatformViewModelExport(
        "PublishPageItem", "PublishWizardiOSItem", new string [] { "After the build completes, you need to upload the application package in iTunes Connect. You can use AppBuilder to complete this task or you can download the application package and upload it manually in iTunes Connect." },
        DevicePlatform = DevicePlatform.iOS,
        Name = "App Store",
        Description = "Build your iOS app for publishing in App Store.",
        ImageName = "appstore-icon",
        DocumentationPath = "/cordova/publishing-your-app/distribute-production/publish-ios"
        )]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    public class iOSPublishViewModel : PublishItemViewModelBase
    {
        private readonly IPlatformStateViewModel platformStateViewModel;
        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get { return this.platformStateViewModel; }
        }

        public override string NextPageIdentifier
        {
            get { return "PublishWizardAppStoreBuildPage"; }
        }

        // Composition creates each instance through this constructor and supplies the factory.
        [ImportingConstructor]
        public iOSPublishViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            // Created once here and returned unchanged by PlatformStateViewModel.
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.iOS);
        }
    }
}
