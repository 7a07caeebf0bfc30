/*
 * Data contract for an entity container, holding a name plus the entity sets and association sets
 * it groups, serialized in that order with references kept.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "EntityContainer", IsReference = true)]
    public class EntityContainerData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "EntitySets", Order = 1)]
        public EntitySetData[] EntitySets { get; set; }

        [DataMember(Name = "AssociationSets", Order = 2)]
        public AssociationSetData[] AssociationSets { get; set; }
    }
}
