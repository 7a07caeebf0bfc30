/*
 * Maps an application's id, received as originalId, and its name from lower-case serialized
 * fields.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.EverliveService
{
    [DataContract]
    public class EverliveApplicationData
    {
        [DataMember(Name = "originalId")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
