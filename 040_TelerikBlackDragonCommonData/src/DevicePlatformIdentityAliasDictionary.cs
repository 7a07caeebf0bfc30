/*
 * Maps each device platform to an alias string. The data contract serializes each entry as
 * Identity, with Platform and Alias elements.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [CollectionDataContract(KeyName = "Platform", ValueName = "Alias", ItemName = "Identity")]
    public class DevicePlatformIdentityAliasDictionary : Dictionary<DevicePlatform, string>
    {
    }
}
