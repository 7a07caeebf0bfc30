/*
 * Builds the Windows Phone item of the build wizard from two sources. MEF gathers its sub-items
 * through the import on Children. Its platform state view model is created once, in the
 * constructor, by the injected factory for WP8. Both getters only return what is already stored,
 * so reading them creates nothing.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.BuildWizard
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Common.Data.MobileService;

    /// <summary>
    /// The Windows Phone entry of the build wizard, after the iOS one; Windows Phone builds are for Cordova projects.
    /// </summary>
    [WizardPlatformViewModelExport(
        "BuildWizardPageItem",
        "BuildWizardWP8Item",
        After = "BuildWizardiOSItem",
        DevicePlatform = DevicePlatform.WP8,
        Name = "Windows Phone",
        Description = "Build your project for testing on Windows Phone devices.",
        ImageName = "wp8-icon")]
    [Telerik.BlackDragon.Client.Project.ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WP8BuildViewModel : PlatformItemViewModelBase
    {
        /// <summary>
        /// Set only in the constructor; PlatformStateViewModel returns this same object on every
        /// read.
        /// </summary>
        readonly IPlatformStateViewModel platformStateViewModel;

        /// <summary>
        /// The exports under the "WP8BuildSubItem" contract: the companion-app and package sub-items.
        /// </summary>
        [ImportMany("WP8BuildSubItem", typeof(IPlatformItemViewModel))]
        public override ICollection<System.Lazy<IPlatformItemViewModel, IDictionary<string, object>>> Children
        {
            get { return this.children; }
        }

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get { return this.platformStateViewModel; }
        }

        /// <summary>
        /// MEF calls this constructor during composition and passes in the factory. Because the
        /// creation policy is NonShared, each importer gets a new instance with its own platform
        /// state.
        /// </summary>
        [ImportingConstructor]
        public WP8BuildViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.WP8);
        }
    }
}
