/*
 * Edition tiers exposed as a data contract, each with a display name and description. The numeric
 * values rise in declared order, so comparing values compares tiers.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    [DataContract]
    public enum EditionType
    {
        [EnumMember]
        [Display(Name = "AppBuilder Starter", Description = "AppBuilder Starter Edition")]
        Starter = 10,
        [EnumMember]
        [Display(Name = "AppBuilder Developer", Description = "AppBuilder Developer Edition")]
        Developer = 20,
        /// <summary>
        /// The value 25 fits between Developer (20) and Professional (30) without renumbering the
        /// members around it.
        /// </summary>
        [EnumMember]
        [Display(Name = "AppBuilder Developer Plus", Description = "Telerik Platform Developer Edition")]
        DeveloperPlus = 25,
        [EnumMember]
        [Display(Name = "AppBuilder Professional", Description = "AppBuilder Professional Edition")]
        Professional = 30,
        [EnumMember]
        [Display(Name = "AppBuilder Business", Description = "AppBuilder Business Edition")]
        Business = 40
    }
}
