/*
 * Registers the iOS build-wizard sub-item whose hints describe producing a QR code in place of an
 * app package. It is marked IsDefault and leads to page "BuildWizardiOSIonPage".
 */
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.BuildWizard
{
	/// <summary>
	/// Before names the id that iOSProvisionBuildViewModel declares, so this entry is placed ahead
	/// of the app-package entry under the same "iOSBuildSubItem" parent.
	/// </summary>
	[WizardPlatformViewModelExport(
		"iOSBuildSubItem", "BuildWizardIonSubItem",
		new string[] { 
			"Produce a QR code which will let you quickly load your code and resources in the {DeveloperApp.ShortTitle} {DeveloperApp.ShortSuffix} without actually building and deploying an application package.",
			"Use the {CompanionApp.LongTitle} {CompanionApp.LongSuffix} to scan the QR code, manage the {DeveloperApp.ShortTitle} {DeveloperApp.ShortSuffix}, and review any logs from running your code and resources on device.",
			"The {DeveloperApp.ShortTitle} {DeveloperApp.ShortSuffix} does not interfere with your app look and feel.",
		},
		DevicePlatform = DevicePlatform.iOS, Before = "BuildWizardiOSProvisionSubItem", IsDefault = true,
		Name = "{DeveloperApp.ShortTitle}", HintsTitle = "{DeveloperApp.LongTitle} {DeveloperApp.LongSuffix}",
		Description = "{DeveloperApp.ShortSuffix}", DocumentationPath = "/cordova/run-companion/using-appbuilder-companion-app")]
	public class iOSIonBuildViewModel : PlatformItemViewModelBase
	{
		public override string NextPageIdentifier
		{
			get
			{
				return "BuildWizardiOSIonPage";
			}
		}

		// Marks this entry as the ion option, which the app-package entry does not override.
		public override bool IsIonPage
		{
			get
			{
				return true;
			}
		}
	}
}
