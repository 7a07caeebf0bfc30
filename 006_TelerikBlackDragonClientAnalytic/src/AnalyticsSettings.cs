/*
 * Persisted analytics options: feature tracking starts unset (null), while exception tracking
 * defaults to true.
 */
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Analytics
{
    [SettingExport]
    [DataContract(Namespace = "")]
    public class AnalyticsSettings : ISettingObject
    {
        [DataMember]
        public bool? TrackFeatureUsage;

        [DataMember]
        public bool? TrackExceptions = true;
    }
}
