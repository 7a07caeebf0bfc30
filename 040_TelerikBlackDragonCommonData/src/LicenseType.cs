/*
 * License kinds numbered from 1, so a zero value matches no member.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum LicenseType
    {
        [EnumMember]
        Purchase = 1,

        [EnumMember]
        Trial
    }
}
