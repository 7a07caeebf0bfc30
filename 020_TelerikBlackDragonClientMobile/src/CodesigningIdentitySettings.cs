using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Settings;

/// <summary>
/// Solution user setting holding the codesigning identity alias chosen for each project and platform.
/// </summary>
[SettingExport(SettingScope.SolutionUser)]
[DataContract(Namespace = "")]
public class CodesigningIdentitySettings : ISettingObject, ICodesigningIdentitySettings
{
    public CodesigningIdentitySettings()
    {
        this.ProjectCodesigningIdentity = new ProjectDevicePlatformIdentityAliasDictionary();
    }

    [DataMember]
    public ProjectDevicePlatformIdentityAliasDictionary ProjectCodesigningIdentity { get; set; }
}
