using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Settings;

/// <summary>
/// The provision chosen for each project of the solution (project identity to provision
/// identifier), kept with the user's solution settings. It stands in the global namespace, beside the
/// extension classes that read and write it.
/// </summary>
[SettingExport(SettingScope.SolutionUser)]
public class MobileProjectProvisionSettings : ISettingObject, IMobileProjectProvisionSettings
{
    public MobileProjectProvisionSettings()
    {
        this.ProjectProvision = new ProjectProvisionNameDictionary();
    }

    [DataMember(EmitDefaultValue = false, Order = 1)]
    public ProjectProvisionNameDictionary ProjectProvision { get; set; }
}
