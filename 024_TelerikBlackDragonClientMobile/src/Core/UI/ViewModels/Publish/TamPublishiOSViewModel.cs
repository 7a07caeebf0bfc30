/*
 * Supplies the iOS entry of the publish wizard: a view model composed by MEF, with a new instance
 * for each import, that exposes the iOS platform state and names the pages the wizard opens next
 * and for advanced configuration.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
    /// <summary>
    /// Registers this item under the publish sub-item group with the name "iOS", ordered before the
    /// WP8 entry.
    /// </summary>
    [WizardPlatformViewModelExport(
        "PublishWizardTamSubItem",
        "iOSTamPublishSubItem",
        Name = "iOS",
        Before = "WP8TamPublishSubItem",
        DevicePlatform = DevicePlatform.iOS)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9",
        "f0a65104-d4f4-4012-b799-f612d75820f6")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TamPublishiOSViewModel : PlatformItemViewModelBase
    {
        private readonly IPlatformStateViewModel platformStateViewModel;

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
        }

        public override string NextPageIdentifier
        {
            get
            {
                return "PublishWizardiOSTamBuildPage";
            }
        }

        public override string AdvancedConfigurationPageIdentifier
        {
            get
            {
                return "PublishWizardAdvancedConfigurationPage";
            }
        }

        [ImportingConstructor]
        public TamPublishiOSViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            // The platform state is created once here for iOS and returned unchanged by
            // PlatformStateViewModel.
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.iOS);
        }
    }
}
