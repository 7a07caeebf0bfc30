/*
 * Nests the per-platform alias dictionary under a project identifier string. Entries are
 * serialized as Project, with Identifier and CodesigningIdentities elements.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [CollectionDataContract(KeyName = "Identifier", ValueName = "CodesigningIdentities", ItemName = "Project")]
    public class ProjectDevicePlatformIdentityAliasDictionary : Dictionary<string, DevicePlatformIdentityAliasDictionary>
    {
    }
}
