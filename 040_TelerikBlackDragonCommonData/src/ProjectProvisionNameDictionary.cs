/*
 * Maps a project identifier to a provision Guid. Entries are serialized as Project, with
 * Identifier and MobileProvision elements.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [CollectionDataContract(KeyName = "Identifier", ValueName = "MobileProvision", ItemName = "Project")]
    public class ProjectProvisionNameDictionary : Dictionary<string, Guid>
    {
    }
}
