/*
 * Represents the Android sub-item of the publish wizard's TAM step. Like the other platform items,
 * it builds an Android platform state view model in its importing constructor. It also names both
 * a next build page and an advanced configuration page, and carries the same two project type
 * identifiers as the Google Play item.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.Publish
{
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard.WizardPlatformViewModelExport(
        "PublishWizardTamSubItem",
        "AndroidTamPublishSubItem",
        Before = "iOSTamPublishSubItem",
        DevicePlatform = DevicePlatform.Android,
        Name = "Android")]
    [Telerik.BlackDragon.Client.Project.ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    public class TamPublishAndroidViewModel : Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard.PlatformItemViewModelBase
    {
        readonly IPlatformStateViewModel platformStateViewModel;

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get { return this.platformStateViewModel; }
        }

        public override string NextPageIdentifier
        {
            get { return "PublishWizardAndroidTamBuildPage"; }
        }

        /// <summary>
        /// Unlike the Google Play item, this item also overrides the advanced configuration page
        /// identifier.
        /// </summary>
        public override string AdvancedConfigurationPageIdentifier
        {
            get { return "PublishWizardAdvancedConfigurationPage"; }
        }

        [System.ComponentModel.Composition.ImportingConstructor]
        public TamPublishAndroidViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.Android);
        }
    }
}
