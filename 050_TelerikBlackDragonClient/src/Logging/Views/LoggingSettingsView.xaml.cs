/*
 * Code-behind for the logging settings page. MEF injects a new LoggingSettingsViewModel through
 * the imported property, which stores it as the base ViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Logging.ViewModels;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Logging.Views
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class LoggingSettingsView : ConfigurationPageViewBase
    {
        [Import]
        public LoggingSettingsViewModel AndroidEmulatorSettingsViewModel
        {
            // The as-cast returns null when ViewModel is unset or holds another type.
            get { return this.ViewModel as LoggingSettingsViewModel; }
            set { ViewModel = value; }
        }

        public LoggingSettingsView()
        {
            InitializeComponent();
        }
    }
}
