using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore
{
    /// <summary>
    /// Represents settings for certification management.
    /// </summary>
    [SettingExport]
    public class CertificationManagementSettings : ISettingObject
    {
    }
}
