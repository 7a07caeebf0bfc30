/*
 * Holds the user's emulator options as a data contract with an empty XML namespace, exported as a
 * setting object. AndroidEmulatorArgsHelper.GetArgumentsPattern reads each of these properties to
 * build the emulator options.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System.Runtime.Serialization;

    using Telerik.BlackDragon.Common.Settings;

    [SettingExport]
    [DataContract(Namespace = "")]
    public class AndroidEmulatorSettings : ISettingObject
    {
        [DataMember]
        public AndroidEmulatorNetworkSpeed NetworkSpeed { get; set; }

        [DataMember]
        public AndroidEmulatorNetworkLatency NetworkLatency { get; set; }

        [DataMember]
        public bool DisableBootAnimation { get; set; }

        [DataMember]
        public bool WipeUserData { get; set; }

        [DataMember]
        public bool PassAdditionalArguments { get; set; }

        /// <summary>
        /// Inserted into the pattern as-is, and only when PassAdditionalArguments is true.
        /// </summary>
        [DataMember]
        public string AdditionalArguments { get; set; }
    }
}
