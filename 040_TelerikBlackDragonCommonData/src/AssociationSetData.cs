/*
 * Data contract naming an association set and pointing to its association type; with IsReference,
 * a type shared by several sets is written once.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "AssociationSet", IsReference = true)]
    public class AssociationSetData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "AssociationType", Order = 1)]
        public AssociationTypeData AssociationType { get; set; }
    }
}
