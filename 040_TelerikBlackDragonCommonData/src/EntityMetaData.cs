/*
 * Root data contract of the entity model graph, holding the entity models that the serializer
 * reads and writes.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "EntityMetadata", IsReference = true)]
    public class EntityMetaData
    {
        [DataMember(Name = "EntityModels", Order = 0)]
        public EntityModelData[] EntityModels { get; set; }
    }
}
