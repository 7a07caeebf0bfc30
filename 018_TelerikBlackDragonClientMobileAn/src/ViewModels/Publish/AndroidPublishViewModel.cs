/*
 * Represents the Google Play entry of the Android publish wizard. The attribute carries a note
 * that the package must be uploaded by hand in the Google Play Developer Console, together with
 * the name, icon and documentation path. The class holds a platform state view model built for
 * Android at construction and points the wizard to the Google Play build page next.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.Publish
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard.WizardPlatformViewModelExport(
        "PublishPageItem",
        "PublishWizardAndroidItem",
        "After the build completes, you need to download the application package and upload it manually in the Google Play Developer Console.",
        Before = "PublishWizardiOSItem",
        DevicePlatform = DevicePlatform.Android,
        Name = "Google Play",
        Description = "Build your Android app for publishing in Google Play.",
        ImageName = "gplay-icon",
        DocumentationPath = "/cordova/publishing-your-app/distribute-production/publish-android")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Telerik.BlackDragon.Client.Project.ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    public class AndroidPublishViewModel : PublishItemViewModelBase
    {
        readonly IPlatformStateViewModel platformStateViewModel;

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get { return this.platformStateViewModel; }
        }

        public override string NextPageIdentifier
        {
            get { return "PublishWizardGooglePlayBuildPage"; }
        }

        /// <summary>
        /// MEF supplies the factory; the state object is made here once and, because the field is
        /// readonly, is never replaced.
        /// </summary>
        [ImportingConstructor]
        public AndroidPublishViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.Android);
        }
    }
}
