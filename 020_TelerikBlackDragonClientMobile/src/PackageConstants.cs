/*
 * String identifiers for package sources: Bower, Kendo and npm packages plus two plugin
 * marketplaces. Each value keeps its own casing, such as NPMPackages, which differs from the
 * constant name.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public static class PackageConstants
    {
        public const string BowerPackagesIdentifier = "BowerPackages";
        public const string KendoPackagesIdentifier = "KendoPackages";
        public const string NpmPackagesIdentifier = "NPMPackages";
        public const string CordovaPluginMarketplaceIdentifier = "CordovaPluginMarketplace";
        public const string NativeScriptPluginMarketplaceIdentifier = "NativeScriptPluginMarketplace";
    }
}
