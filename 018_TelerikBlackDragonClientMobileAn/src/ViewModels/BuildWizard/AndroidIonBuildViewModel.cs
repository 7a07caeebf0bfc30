/*
 * Describes the ion sub-item of the Android build wizard, which produces a QR code for loading
 * code into the developer app instead of building a package. The attribute holds its texts, hints
 * and documentation path, with brace tokens such as {DeveloperApp.ShortTitle} kept as written. The
 * class itself only names its next page and marks itself as an ion page.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.BuildWizard
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [WizardPlatformViewModelExport(
        "AndroidBuildSubItem",
        "BuildWizardIonSubItem",
        "Produce a QR code which will let you quickly load your code and resources in the {DeveloperApp.ShortTitle} {DeveloperApp.ShortSuffix} without actually building and deploying an application package.",
        "Use the {CompanionApp.LongTitle} {CompanionApp.LongSuffix} to scan the QR code, manage the {DeveloperApp.ShortTitle} {DeveloperApp.ShortSuffix}, and review any logs from running your code and resources on device.",
        "The {DeveloperApp.ShortTitle} {DeveloperApp.ShortSuffix} does not interfere with your app look and feel.",
        Before = "BuildWizardAndroidPackageSubItem",
        DevicePlatform = DevicePlatform.Android,
        Name = "{DeveloperApp.ShortTitle}",
        Description = "{DeveloperApp.ShortSuffix}",
        HintsTitle = "{DeveloperApp.LongTitle} {DeveloperApp.LongSuffix}",
        DocumentationPath = "/cordova/run-companion/using-appbuilder-companion-app")]
    public class AndroidIonBuildViewModel : PlatformItemViewModelBase
    {
        /// <summary>
        /// The page identifier is a plain string, so a rename on either side shows up only at run
        /// time, not at compile time.
        /// </summary>
        public override string NextPageIdentifier
        {
            get { return "BuildWizardAndroidIonPage"; }
        }

        public override bool IsIonPage
        {
            get { return true; }
        }
    }
}
