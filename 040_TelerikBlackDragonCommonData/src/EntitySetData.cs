/*
 * Data contract pairing an entity set name with its entity type, which can be shared by reference
 * with the model's type list.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "EntitySet", IsReference = true)]
    public class EntitySetData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "EntityType", Order = 1)]
        public EntityTypeData EntityType { get; set; }
    }
}
