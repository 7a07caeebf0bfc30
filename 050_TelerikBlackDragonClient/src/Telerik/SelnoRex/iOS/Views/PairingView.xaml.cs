/*
 * MEF-exported settings page view that loads its XAML and gets a PairingViewModel by import, one
 * view per importer.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.SelnoRex.iOS.Views
{
	[Export]
	[PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	public partial class PairingView : ConfigurationPageViewBase
	{
		[Import]
		public PairingViewModel PairingViewModel
		{
			// Reads the base ViewModel back, or null if it holds another type.
			get => ViewModel as PairingViewModel;
			set => ViewModel = value;
		}

		public PairingView()
		{
			InitializeComponent();
		}
	}
}
