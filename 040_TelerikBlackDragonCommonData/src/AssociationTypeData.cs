/*
 * Data contract for an association type, a name joined to a source end and a target end; with
 * IsReference set, ends shared elsewhere in the graph remain one object.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "AssociationType", IsReference = true)]
    public class AssociationTypeData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "SourceEnd", Order = 1)]
        public AssociationEndData SourceEnd { get; set; }

        [DataMember(Name = "TargetEnd", Order = 2)]
        public AssociationEndData TargetEnd { get; set; }
    }
}
