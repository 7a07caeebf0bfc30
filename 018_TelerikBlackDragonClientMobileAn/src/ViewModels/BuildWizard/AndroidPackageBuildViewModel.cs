/*
 * Describes the default Android build sub-item, which builds an application package for testing on
 * devices. It is exported under the same sub-item contract as the ion item and tagged with two
 * project type identifiers.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.BuildWizard
{
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [WizardPlatformViewModelExport(
        "AndroidBuildSubItem",
        "BuildWizardAndroidPackageSubItem",
        "Build an application package for testing on devices.",
        "Testers can install the application package manually or by scanning the produced QR code.",
        DevicePlatform = DevicePlatform.Android,
        IsDefault = true,
        Name = "App package",
        DocumentationPath = "/cordova/running-on-devices/deploy-remote",
        HintsTitle = "App Package")]
    [Telerik.BlackDragon.Client.Project.ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    public class AndroidPackageBuildViewModel : PlatformItemViewModelBase
    {
        /// <summary>
        /// Names the Android build page as the wizard's next step when this item is chosen.
        /// </summary>
        public override string NextPageIdentifier
        {
            get { return "BuildWizardAndroidBuildPage"; }
        }
    }
}
