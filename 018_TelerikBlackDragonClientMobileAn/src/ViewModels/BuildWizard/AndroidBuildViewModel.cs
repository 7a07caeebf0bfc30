/*
 * Represents the Android entry on the build wizard's first page, exported with Android as its
 * device platform. It collects its sub-items through an ImportMany on the same contract string
 * that the ion and package view models use as the first argument of their export attribute.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.BuildWizard
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [WizardPlatformViewModelExport(
        "BuildWizardPageItem",
        "BuildWizardAndroidItem",
        Before = "BuildWizardiOSItem",
        DevicePlatform = DevicePlatform.Android,
        Name = "Android",
        Description = "Build your project for testing on Android devices.",
        ImageName = "android-icon")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class AndroidBuildViewModel : PlatformItemViewModelBase
    {
        /// <summary>
        /// Built once per instance in the constructor, by the factory, for the Android platform.
        /// </summary>
        readonly IPlatformStateViewModel platformStateViewModel;

        /// <summary>
        /// MEF adds every export under this contract to the collection the getter returns, each one
        /// lazy and paired with its export metadata as a dictionary.
        /// </summary>
        [ImportMany("AndroidBuildSubItem", typeof(IPlatformItemViewModel))]
        public override ICollection<System.Lazy<IPlatformItemViewModel, IDictionary<string, object>>> Children
        {
            get { return this.children; }
        }

        public override IPlatformStateViewModel PlatformStateViewModel
        {
            get { return this.platformStateViewModel; }
        }

        [ImportingConstructor]
        public AndroidBuildViewModel(IPlatformStateViewModelFactory platformStateViewModelFactory)
        {
            this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.Android);
        }
    }
}
