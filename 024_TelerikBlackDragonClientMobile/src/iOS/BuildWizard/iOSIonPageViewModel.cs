/*
 * Gives the iOS form of the shared ion build-wizard page by overriding only Platform, with a new
 * instance created per import.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.BuildWizard
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class iOSIonPageViewModel : IonPageViewModelBase
	{
		public override DevicePlatform Platform
		{
			get
			{
				return DevicePlatform.iOS;
			}
		}
	}
}
