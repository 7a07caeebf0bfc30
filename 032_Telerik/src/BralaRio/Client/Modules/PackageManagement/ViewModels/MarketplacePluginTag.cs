/*
 * Tags for marketplace plugins; None is the default zero value.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public enum MarketplacePluginTag
    {
        None,
        Telerik,
        TelerikPartner
    }
}
