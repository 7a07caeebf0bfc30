/*
 * Data contract naming a navigation property and the entity type it leads to, kept as a reference
 * rather than copied.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "NavigationProperty", IsReference = true)]
    public class NavigationPropertyData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "EntityType", Order = 1)]
        public EntityTypeData EntityType { get; set; }
    }
}
