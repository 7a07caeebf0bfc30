/*
 * Registers two iOS settings pages, Mobile Provisions and Device Pairing, both under
 * IOS_PROPERTIES in the Mobile category. Each descriptor carries a delegate that builds its view
 * from an MEF export factory only when that page is opened.
 */
namespace Telerik.SelnoRex.Mobile.iOS.Settings
{
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using Telerik.BlackDragon.Client.Composition;
	using Telerik.BlackDragon.Client.UI.Settings;
	using Telerik.SelnoRex.iOS.Views;

	[IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "iOSSettingsProvider")]
	public class iOSSettingsProvider : ISettingDescriptorsProvider
	{
		[Import]
		public ExportFactory<MobileView> MobileView { get; set; }

		[Import]
		public ExportFactory<PairingView> PairingView { get; set; }

		public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
		{
			yield return new ConfigurationPageDescriptor(this.CreateMobileView)
			{
				PageKey = "IOS_MOBILE",
				PageName = "Mobile Provisions",
				Category = "Mobile",
				ParentPageKey = "IOS_PROPERTIES",
				PagePriority = 200
			};

			// Given a lower PagePriority than the provisions page above, 100 against 200.
			yield return new ConfigurationPageDescriptor(this.CreatePairingView)
			{
				PageKey = "IOS_PAIRING",
				PageName = "Device Pairing",
				Category = "Mobile",
				ParentPageKey = "IOS_PROPERTIES",
				PagePriority = 100
			};
		}

		private IConfigurationPage CreateMobileView()
		{
			// Each call requests a new export from the factory rather than reusing an earlier
			// view.
			return this.MobileView.CreateExport().Value;
		}

		private IConfigurationPage CreatePairingView()
		{
			return this.PairingView.CreateExport().Value;
		}
	}
}
