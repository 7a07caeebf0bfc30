/*
 * Data contract for an entity type: its name, its primitive and identity properties, and its
 * navigation properties; IsReference lets navigation properties point back to entity types without
 * duplicating them or looping forever.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "EntityType", IsReference = true)]
    public class EntityTypeData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "PrimitiveProperties", Order = 1)]
        public PrimitivePropertyData[] PrimitiveProperties { get; set; }

        [DataMember(Name = "IdentityProperties", Order = 2)]
        public PrimitivePropertyData[] IdentityProperties { get; set; }

        [DataMember(Name = "NavigationProperties", Order = 3)]
        public NavigationPropertyData[] NavigationProperties { get; set; }
    }
}
