/*
 * Declares the Windows Phone package sub-item mostly through its export attribute, where IsDefault
 * marks it as the default WP8BuildSubItem entry. Its only behavior is naming the wizard page that
 * follows.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.BuildWizard
{
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Common.Data.MobileService;

    /// <summary>
    /// The default Windows Phone build sub-item: an application package, built on the Windows Phone build page.
    /// </summary>
    [WizardPlatformViewModelExport(
        "WP8BuildSubItem",
        "BuildWizardWP8PackageSubItem",
        "Build an application package for testing on devices.",
        DevicePlatform = DevicePlatform.WP8,
        IsDefault = true,
        Name = "App package",
        DocumentationPath = "/cordova/running-on-devices/deploy-remote",
        HintsTitle = "App Package")]
    public class WP8PackageBuildViewModel : PlatformItemViewModelBase
    {
        /// <summary>
        /// Unlike the companion-app sub-item, which returns the Windows Phone Ion page, this sends
        /// the wizard on to the Windows Phone build page.
        /// </summary>
        public override string NextPageIdentifier
        {
            get { return WizardPagesConstants.BuildWizardWindowsPhonePage; }
        }
    }
}
