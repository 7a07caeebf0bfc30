/*
 * Data contract holding only a property name, shared by reference between entity types and
 * association ends.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract(Name = "PrimitiveProperty", IsReference = true)]
    public class PrimitivePropertyData
    {
        [DataMember(Name = "Name", Order = 0)]
        public string Name { get; set; }
    }
}
