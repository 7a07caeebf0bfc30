/*
 * Exposes two environment settings as bindable properties that read and write straight through to
 * the settings object from the base class.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.UI.Windows
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EnvironmentSettingsViewModel : ConfigurationPageViewModelBase<EnvironmentSettings>
    {
        public bool TrackActiveItem
        {
            get { return this.SettingsObject.TrackActiveItem; }
            set { this.SettingsObject.TrackActiveItem = value; }
        }

        public int MaxNumberOfTabsInFindResults
        {
            get { return this.SettingsObject.MaxNumberOfTabsInFindResults; }
            set { this.SettingsObject.MaxNumberOfTabsInFindResults = value; }
        }

    }
}
