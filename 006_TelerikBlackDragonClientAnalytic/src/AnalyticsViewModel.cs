/*
 * Settings-page view model that exposes the two analytics flags, reading and writing straight
 * through to the base class's settings object. Each resolution gets a new instance, because the
 * part is non-shared.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Analytics
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AnalyticsViewModel : ConfigurationPageViewModelBase<AnalyticsSettings>
    {
        public bool? TrackFeatureUsage
        {
            get { return this.SettingsObject.TrackFeatureUsage; }
            set { this.SettingsObject.TrackFeatureUsage = value; }
        }		

        public bool? TrackExceptions
        {
            get { return this.SettingsObject.TrackExceptions; }
            set { this.SettingsObject.TrackExceptions = value; }
        }		
    }
}
