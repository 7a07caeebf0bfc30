/*
 * Registers the iOS "App package" sub-item of the build wizard under the "iOSBuildSubItem" parent,
 * with hints about building with a provisioning profile. Choosing it leads to
 * "BuildWizardiOSCodesigningPage".
 */
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.iOS.Properties;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.BuildWizard
{
	/// <summary>
	/// "BuildWizardiOSProvisionSubItem" is the id that the ion entry's Before setting points at.
	/// Changing it breaks that ordering.
	/// </summary>
	[WizardPlatformViewModelExport(
		"iOSBuildSubItem", "BuildWizardiOSProvisionSubItem",
		new string[] { 
			"Build an application package for testing on devices. You can distribute the app to up to 100 registered iOS devices.",
			"Build your project with a provisioning profile for iOS Development to deploy it and debug it on selected devices. Testers need to install the application package manually.",
			"Build your project with a provisioning profile for Ad Hoc or In-House distribution to distribute it to selected testers or end users. Users can install the application package manually or by scanning the produced QR code.",
		}, DevicePlatform = DevicePlatform.iOS,
		Name = "App package", HintsTitle = "App Package", DocumentationPath = "/cordova/code-signing-your-app/code-sign-glossary")]
	[ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
	public class iOSProvisionBuildViewModel : PlatformItemViewModelBase
	{
		// The wizard identifies pages by string, so this must match the registered page name
		// exactly.
		public override string NextPageIdentifier
		{
			get
			{
				return "BuildWizardiOSCodesigningPage";
			}
		}
	}
}
