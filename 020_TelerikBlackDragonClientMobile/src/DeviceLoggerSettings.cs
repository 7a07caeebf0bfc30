/*
 * Global data-contract setting that holds whether output is activated when new data arrives.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System.Runtime.Serialization;
    using Common.Settings;

    [SettingExport(SettingScope.Global)]
    [DataContract(Namespace = "")]
    public class DeviceLoggerSettings : ISettingObject
    {
        [DataMember(Name = "ActivateOutputOnNewData", EmitDefaultValue = false)]
        private bool? activateOutputOnNewData = true;

        public bool ActivateOutputOnNewData
        {
            // A fresh instance starts at true, and a null field, which is never written out, reads
            // as false.
            get { return this.activateOutputOnNewData ?? false; }
            set { this.activateOutputOnNewData = value; }
        }
    }
}
