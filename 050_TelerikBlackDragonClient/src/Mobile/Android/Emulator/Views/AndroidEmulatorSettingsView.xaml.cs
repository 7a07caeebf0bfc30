/*
 * Code-behind for the Android emulator settings page. The part is NonShared, so MEF builds a new
 * instance per request and injects its view model after construction, storing it in the base
 * ViewModel.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.Views
{
	using System.ComponentModel.Composition;
	using System.Windows.Controls;
	using Telerik.BlackDragon.Client.Mobile.Android.Emulator.Settings;
	using Telerik.BlackDragon.Client.UI.Settings;

	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class AndroidEmulatorSettingsView : ConfigurationPageViewBase
	{
		[Import]
		public AndroidEmulatorSettingsViewModel AndroidEmulatorSettingsViewModel
		{
			get
			{
				// Yields null if ViewModel holds some other type.
				return this.ViewModel as AndroidEmulatorSettingsViewModel;
			}
			set
			{
				this.ViewModel = value;
			}
		}

		public AndroidEmulatorSettingsView()
		{
			this.InitializeComponent();
		}
	}
}
