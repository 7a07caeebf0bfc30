/*
 * Data contract for one entity model: its name, its container, and its entity and association
 * types; with IsReference set, a type listed here and also reached from the container is written
 * once.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "EntityModel", IsReference = true)]
    public class EntityModelData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "EntityContainer", Order = 1)]
        public EntityContainerData EntityContainer { get; set; }

        [DataMember(Name = "EntityTypes", Order = 2)]
        public EntityTypeData[] EntityTypes { get; set; }

        [DataMember(Name = "AssociationTypes", Order = 3)]
        public AssociationTypeData[] AssociationTypes { get; set; }
    }
}
