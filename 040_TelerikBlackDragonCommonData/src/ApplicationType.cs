/*
 * Four application kinds, numbered implicitly zero to three in declared order.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public enum ApplicationType
    {
        Hybrid,
        Native,
        Analytics,
        MobileWebsite
    }
}
