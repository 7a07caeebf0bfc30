/*
 * Settings page view exported for MEF, which injects its view model through a write-only import
 * that assigns the base class ViewModel.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.UI.Windows
{
    [Export]
    public partial class EnvironmentSettingsView : ConfigurationPageViewBase
    {
        [Import]
        public EnvironmentSettingsViewModel EnvironmentSettingsViewModel
        {
            set { this.ViewModel = value; }
        }

        public EnvironmentSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
