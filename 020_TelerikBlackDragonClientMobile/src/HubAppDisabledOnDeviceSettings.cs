/*
 * Global data-contract setting that lists the identifiers of devices as a set of strings.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Common.Settings;

    [SettingExport(SettingScope.Global)]
    [DataContract(Namespace = "")]
    public class HubAppDisabledOnDeviceSettings : ISettingObject
    {
        public HubAppDisabledOnDeviceSettings()
        {
            // Starts empty so callers can add identifiers without a null check, and the set drops
            // duplicates.
            this.DeviceIdentifiers = new HashSet<string>();
        }

        [DataMember]
        public HashSet<string> DeviceIdentifiers { get; set; }
    }
}
