using Telerik.BlackDragon.Client.Mobile.Core.UI;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
    /// <summary>
    /// Represents the view model for "Publish TAM" item in Build Wizard. 
    /// This item is used for packaging Windows Phone app to publish in TAM.
    /// </summary>    
    [ProjectTypeAttribute("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [WizardPlatformViewModelExport("PublishWizardTamSubItem", "WP8TamPublishSubItem", DevicePlatform = DevicePlatform.WP8, Name = "WP8")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TamPublishWP8ViewModel : PlatformItemViewModelBase
    {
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
            // The TAM sub-item moves to its own WP8 TAM build page. The store item moves to a
            // different build page.
            get { return "PublishWizardWP8TamBuildPage"; }
        }

        /// <summary>
        /// Gets the identifier of the advanced configuration page.
        /// </summary>
        public override string AdvancedConfigurationPageIdentifier
        {
            get
            {
                return "PublishWizardAdvancedConfigurationPage";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TamPublishWP8ViewModel"/> class with the specified <see cref="IPlatformStateViewModelFactory"/> instance.
        /// </summary>
        /// <param name="platformStateViewModelFactory">The instance implementing the <see cref="IPlatformStateViewModelFactory"/> interface.</param>
        /// <param name="warningProvider">The warnings provider.</param>        
        [ImportingConstructor]
        public TamPublishWP8ViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory, IWP8PublishWarningProvider warningProvider)
        {
            // Because the part is NonShared, each instance gets its own WP8 platform state from
            // the factory rather than sharing one with other wizard items.
            platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.WP8);
            // This key must equal both the export's sub-item identifier and a key in the warning
            // provider's dictionary. If it differs, no warning is found and the list stays empty
            // without any error.
            var warnings = warningProvider.GetWarnings("WP8TamPublishSubItem");
            Warnings.AddRange(warnings);
        }
    }
}
