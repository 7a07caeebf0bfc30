/*
 * Represents the Android entry of the live patch wizard, exported with the Android platform and
 * with its Before argument naming the iOS item. Its only state is a platform state view model,
 * which the factory builds for Android in the importing constructor and the property then returns.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.LivePatch
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [WizardPlatformViewModelExport(
        "LivePatchPageItem",
        "LivePatchhWizardAndroidItem",
        Before = "LivePatchhWizardiOSItem",
        DevicePlatform = DevicePlatform.Android,
        Name = "Android",
        ImageName = "android-icon")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Telerik.BlackDragon.Client.Project.ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    public class AndroidLivePatchViewModel : PublishItemViewModelBase
    {
        readonly IPlatformStateViewModel platformStateViewModel;

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get { return this.platformStateViewModel; }
        }

        /// <summary>
        /// MEF calls this constructor and supplies the factory, so each NonShared instance gets its
        /// own platform state object.
        /// </summary>
        [ImportingConstructor]
        public AndroidLivePatchViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.Android);
        }
    }
}
