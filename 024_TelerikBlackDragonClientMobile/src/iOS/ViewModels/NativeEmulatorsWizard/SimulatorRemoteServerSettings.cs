/*
 * Application-scoped setting that persists the iOS Simulator server address as a Uri; a null
 * address is left out of the serialized data.
 */
using System;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.NativeEmulatorsWizard
{
    [SettingExport(SettingScope.Application)]
    [DataContract(Namespace = "")]
    internal class SimulatorRemoteServerSettings : ISettingObject
    {
        [DataMember(Name = "RemoteServerAddress", EmitDefaultValue = false, Order = 1)]
        public Uri RemoteServerAddress { get; set; }
    }
}
