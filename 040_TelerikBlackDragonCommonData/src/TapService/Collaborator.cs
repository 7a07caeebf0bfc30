/*
 * Data contract for one collaborator. The serialized names are lower case: id maps to
 * UniqueIdentifier, and name maps to UserName.
 */
namespace Telerik.BlackDragon.Common.Data.TapService
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class Collaborator
    {
        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "role")]
        public string Role { get; set; }

        [DataMember(Name = "id")]
        public Guid UniqueIdentifier { get; set; }

        [DataMember(Name = "name")]
        public string UserName { get; set; }
    }
}
