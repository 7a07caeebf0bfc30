/*
 * Holds the single category name used for mobile settings tabs.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    public static class MobileTabsCategories
    {
        public const string MobileCategory = "Mobile";
    }
}
