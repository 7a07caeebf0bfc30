/*
 * Holds the string identifiers of the project property pages. They cover the general, assets,
 * plugins and dependencies pages, the per-platform pages for iOS, Android and WP8, and those
 * platforms' sub-pages.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI
{
    /// <summary>
    /// These are const fields, so their values are copied into any assembly that uses them.
    /// Changing a value means rebuilding those assemblies.
    /// </summary>
    public class PropertyPagesIdentifiers
    {
        public const string GeneralPropertyPage = "GeneralProjectPropertiesView";
        public const string iOSPropertyPage = "IOSProjectPropertiesView";
        public const string AndroidPropertyPage = "AndroidProjectPropertiesView";
        public const string WP8PropertyPage = "WP8ProjectPropertiesView";
        public const string AssetsPropertyPage = "AssetsPropertiesView";
        public const string PluginsPropertyPage = "PluginsPropertiesView";
        public const string DependenciesPropertyPage = "DependenciesPropertiesView";
        /// <summary>
        /// The iOS splash screen and icon values have no platform prefix, unlike iOSAssetsPage.
        /// </summary>
        public const string iOSSplashScreensPropertyPage = "SplashScreensPropertyPage";
        public const string iOSIconsPropertyPage = "IconsPropertyPage";
        public const string iOSAssetsPage = "iOSAssetsPage";
        /// <summary>
        /// The Android permissions value also has no platform prefix, while the WP8 values below
        /// include one.
        /// </summary>
        public const string AndroidPermissionsPropertyPage = "PermissionsPropertyPage";
        public const string AndroidAssetsPage = "AndroidAssetsPage";
        public const string WP8CapabilitiesPropertyPage = "WP8CapabilitiesPropertyPage";
        public const string WP8RequirementsPropertyPage = "WP8RequirementsPropertyPage";
        public const string WP8AssetsPage = "WP8AssetsPage";
    }
}
