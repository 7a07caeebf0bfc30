/*
 * Exports a new settings page instance per import for iOSMobileSettings, and that page carries an
 * imported ProvisioningSettingsViewModel.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Settings
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class MobileViewModel : ConfigurationPageViewModelBase<iOSMobileSettings>
    {
        [Import]
        public ProvisioningSettingsViewModel ProvisioningSettingsViewModel { get; set; }
    }
}
