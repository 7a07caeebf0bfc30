/*
 * Serializable description of one association end: its name, entity type, navigation property and
 * primitive properties, written in the fixed order set by Order.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// IsReference keeps one serialized copy of each object shared in the graph.
    /// </summary>
    [DataContract(Name = "AssociationEnd", IsReference = true)]
    public class AssociationEndData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "EntityType", Order = 1)]
        public EntityTypeData EntityType { get; set; }

        [DataMember(Name = "NavigationProperty", Order = 2)]
        public NavigationPropertyData NavigationProperty { get; set; }

        [DataMember(Name = "PrimitiveProperties", Order = 3)]
        public PrimitivePropertyData[] PrimitiveProperties { get; set; }
    }
}
