namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.BuildWizard
{
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Common.Data.MobileService;

    /// <summary>
    /// The Windows Phone companion-app sub-item, before the package one: a QR code that loads the code in the
    /// developer app ({…} tokens are replaced with the app names when shown).
    /// </summary>
    [WizardPlatformViewModelExport(
        "WP8BuildSubItem",
        "BuildWizardIonSubItem",
        "Produce a QR code which will let you quickly load your code and resources in the {DeveloperApp.ShortTitle} {DeveloperApp.ShortSuffix} without actually building and deploying an application package.",
        Before = "BuildWizardWP8PackageSubItem",
        DevicePlatform = DevicePlatform.WP8,
        Name = "{DeveloperApp.ShortTitle}",
        Description = "{DeveloperApp.ShortSuffix}",
        HintsTitle = "{DeveloperApp.LongTitle} {DeveloperApp.LongSuffix}")]
    public class WP8IonBuildViewModel : PlatformItemViewModelBase
    {
        public override string NextPageIdentifier
        {
            get { return WizardPagesConstants.BuildWizardWP8IonPage; }
        }

        public override bool IsIonPage
        {
            get { return true; }
        }
    }
}
