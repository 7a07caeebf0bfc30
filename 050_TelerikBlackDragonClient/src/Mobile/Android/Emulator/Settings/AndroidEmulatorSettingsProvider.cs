/*
 * Supplies the settings UI with one page, Android Emulator, nested under the EmulatorSettings page
 * in the General category. The descriptor holds only a creation delegate, so the view is built
 * through the MEF export factory when the page is requested, not when descriptors are listed.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.Settings
{
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using Telerik.BlackDragon.Client.Composition;
	using Telerik.BlackDragon.Client.Mobile.Android.Emulator.Views;
	using Telerik.BlackDragon.Client.UI.Settings;

	[IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "AndroidEmulatorSettingsProvider")]
	public class AndroidEmulatorSettingsProvider : ISettingDescriptorsProvider
	{
		[Import]
		public ExportFactory<AndroidEmulatorSettingsView> AndroidEmulatorSettingsViewFactory { get; set; }

		public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
		{
			yield return new ConfigurationPageDescriptor(this.CreateAndroidEmulatorSettingsView)
			{
				PageKey = "AndroidEmulatorSettings",
				PageName = "Android Emulator",
				Category = "General",
				ParentPageKey = "EmulatorSettings",
				PagePriority = 100
			};
		}

		private IConfigurationPage CreateAndroidEmulatorSettingsView()
		{
			// Each call asks the factory for a new view export.
			return this.AndroidEmulatorSettingsViewFactory.CreateExport().Value;
		}
	}
}
