/*
 * Supplies the category name that package-management code passes to analytics feature-usage
 * tracking.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement
{
    public static class PackageManagementTrackingConsts
    {
        public const string Category = "PackageManagement";
    }
}
