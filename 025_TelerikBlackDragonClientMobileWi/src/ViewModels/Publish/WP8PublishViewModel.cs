using Telerik.BlackDragon.Client.Mobile.Core.UI;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish
{
    /// <summary>
    /// Represents the view model for BuildWizard with all settings of WindowsPhone store publish.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [WizardPlatformViewModelExport("PublishPageItem", "BuildWizardWP8Item", "After the build completes, you need to download the application package and upload it manually in the Windows Dev Center.", DevicePlatform = DevicePlatform.WP8, Name = "Windows Phone Store", Description = "Build your Windows Phone app for publishing in Windows Phone Store.", ImageName = "wp8-store-icon", DocumentationPath = "/cordova/publishing-your-app/distribute-production/publish-wp8", After = "PublishWizardiOSItem")]
    public class WP8PublishViewModel : PublishItemViewModelBase
    {
        /// <summary>
        /// Storage for the <see cref="PlatformStateViewModel"/> property.
        /// </summary>
        private readonly IPlatformStateViewModel platformStateViewModel;

        /// <summary>
        /// Gets the view model that contains information about the platform state.
        /// </summary>
        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
        }

        /// <summary>
        /// Gets the identifier of the next page in the wizard.
        /// </summary>
        public override string NextPageIdentifier
        {
            // The store item moves on to the store build page, which is not the page the TAM
            // sub-item uses.
            get { return "PublishWizardWindowsStoreBuildPage"; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="WP8PublishViewModel"/> class with the specified <see cref="IPlatformStateViewModelFactory"/> instance.
        /// </summary>
        /// <param name="platformStateViewModelFactory">The instance implementing the <see cref="IPlatformStateViewModelFactory"/> interface.</param>
        /// <param name="warningProvider">The warnings provider.</param>
        [ImportingConstructor]
        public WP8PublishViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory, IWP8PublishWarningProvider warningProvider)
        {
            // Each NonShared instance asks the factory for its own WP8 platform state.
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.WP8);

            // "BuildWizardWP8Item" is both this item's export identifier and the warning
            // provider's dictionary key. Renaming one without the other silently drops the
            // warning.
            var warnings = warningProvider.GetWarnings("BuildWizardWP8Item");
            Warnings.AddRange(warnings);
        }
    }
}
