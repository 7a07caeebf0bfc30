/*
 * Tenant states as a data contract; Active is 1 and Incomplete is 4, so zero names no state.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum TenantStatus
    {
        [EnumMember]
        Active = 1,
        [EnumMember]
        Suspended,
        [EnumMember]
        Disabled,
        [EnumMember]
        Incomplete
    }
}
