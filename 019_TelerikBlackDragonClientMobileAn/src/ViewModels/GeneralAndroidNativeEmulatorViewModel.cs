/*
 * Adds a build-wizard entry for the native Android emulator to the NativeEmulatorsWizardPageItem
 * page, ordered before the WP8 entry. Its children are whatever parts MEF exports under the
 * NativeEmulatorsWizardAndroidSubItem contract, supplied lazily along with their metadata. The
 * NonShared policy gives each import its own instance.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [WizardPlatformViewModelExport("NativeEmulatorsWizardPageItem", "GeneralAndroidNativeEmulatorItem", Before = "WP8NativeEmulatorItem", 
        DevicePlatform = DevicePlatform.Android, Name = "Android", Description = "Launch the native Android emulator to test your app", ImageName = "android-icon")]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GeneralAndroidNativeEmulatorViewModel : PlatformItemViewModelBase
    {
        /// <summary>
        /// The property has no setter, so MEF fills the collection object the getter returns.
        /// </summary>
        [ImportMany("NativeEmulatorsWizardAndroidSubItem", typeof(IPlatformItemViewModel))]
        public override ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> Children
        {
            get { return this.children; }
        }
    }
}
