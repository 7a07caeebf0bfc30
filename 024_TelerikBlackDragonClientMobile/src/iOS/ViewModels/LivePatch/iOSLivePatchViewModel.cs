/*
 * Registers the iOS entry of the live patch wizard for the two listed project types and creates a
 * new instance per import. The constructor asks the imported factory for the iOS platform state
 * once, and PlatformStateViewModel returns that same object for the life of the instance.
 * Everything else comes from PublishItemViewModelBase.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.LivePatch
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPlatformViewModelExport("LivePatchPageItem", "LivePatchhWizardiOSItem", DevicePlatform = DevicePlatform.iOS, Name = "iOS", ImageName = "ios-icon")]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    public class iOSLivePatchViewModel : PublishItemViewModelBase
    {
        private readonly IPlatformStateViewModel platformStateViewModel;

        [ImportingConstructor]
        public iOSLivePatchViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.iOS);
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
