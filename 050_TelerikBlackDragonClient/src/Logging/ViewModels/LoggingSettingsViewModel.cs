/*
 * Exposes the device logger's ActivateOutputOnNewData setting as a bindable property of a settings
 * page. The NonShared policy makes MEF create a new view model for every import.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Logging.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class LoggingSettingsViewModel : ConfigurationPageViewModelBase<DeviceLoggerSettings>
    {
        public bool ActivateOutputOnNewData
        {
            get
            {
                return this.SettingsObject.ActivateOutputOnNewData;
            }

            set
            {
                // The setter writes and notifies only on a real change, so setting the same value
                // again raises no PropertyChanged.
                if (this.SettingsObject.ActivateOutputOnNewData != value)
                {
                    this.SettingsObject.ActivateOutputOnNewData = value;
                    this.RaisePropertyChanged("ActivateOutputOnNewData");
                }
            }
        }
    }
}
