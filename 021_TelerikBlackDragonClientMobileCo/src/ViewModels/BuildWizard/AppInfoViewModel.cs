/*
 * Builds, for one device platform and project framework, the app cards a build wizard shows: one
 * per app category that has a store badge, a download link and display text for that pair. Three
 * static lookup tables hold these pieces separately. Create walks the categories, takes the first
 * matching entry from each table and joins the three into a read-only view model, skipping any
 * category where a table has no match. Store entries match on platform alone, while download and
 * display entries share a base class that matches category, platform and framework together. The
 * tables are built once at type initialization and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    /// <summary>
    /// Immutable result object: every public property has a private setter and only Create fills
    /// them, so callers cannot change a card after it is produced.
    /// </summary>
    public class AppInfoViewModel
    {
        /// <summary>
        /// Image names are bare file names, not full URLs, and are copied into ImageUrl unchanged,
        /// so consumers receive only the file name.
        /// </summary>
        private const string AppBuilderAppImageUrl = "appbuilder-app.png";
        private const string CompanionAppImageUrl = "companion-app.png";
        private const string CordovaAppImageUrl = "cordova-app.png";
        private const string NativeScriptAppImageUrl = "nativescript-app.png";

        /// <summary>
        /// Badges are keyed by store platform through storeInfos, not by category, so all cards for
        /// one platform share the same badge.
        /// </summary>
        private const string AppStoreBadgeUrl = "appstore-badge.png";
        private const string GooglePlayBadgeUrl = "google-play-badge.png";
        private const string WindowsStoreBadgeUrl = "windows-store-badge.png";

        /// <summary>
        /// Store download links; each one is referenced by exactly one entry in downloadInfos.
        /// </summary>
        private const string AppStoreCompanionAppUrl =
            "https://itunes.apple.com/us/app/platform-companion/id1083895251";

        private const string AppStoreCordovaAppUrl = "https://itunes.apple.com/us/app/welmelin-ion/id527547398";

        private const string AppStoreNativeScriptAppUrl =
            "https://itunes.apple.com/us/app/nativescript/id882561588";

        private const string GooglePlayCompanionAppUrl =
            "https://play.google.com/store/apps/details?id=com.telerik.PlatformCompanion";

        private const string GooglePlayCordovaAppUrl =
            "https://play.google.com/store/apps/details?id=com.telerik.AppBuilder";

        private const string GooglePlayNativeScriptAppUrl =
            "https://play.google.com/store/apps/details?id=com.telerik.NativeScript";

        private const string WindowsStoreCordovaAppUrl =
            "http://www.windowsphone.com/s?appid=0171d46b-b5f2-43d9-a36b-0a78c9692aab";

        /// <summary>
        /// One entry per platform, looked up by platform only. Every card needs a badge, so a
        /// platform missing here would make Create yield nothing for it.
        /// </summary>
        private static readonly IEnumerable<AppStoreInfo> storeInfos = new[]
        {
            new AppStoreInfo
            {
                BadgeUrl = AppStoreBadgeUrl
                , Platform = DevicePlatform.iOS
            }
            , new AppStoreInfo
            {
                BadgeUrl = GooglePlayBadgeUrl
                , Platform = DevicePlatform.Android
            }
            , new AppStoreInfo
            {
                BadgeUrl = WindowsStoreBadgeUrl
                , Platform = DevicePlatform.WP8
            }
        };

        /// <summary>
        /// Keyed on category, platform and framework. Companion entries list both frameworks so one
        /// link serves either, while developer entries are per framework. For example, Android with
        /// Cordova matches the Android companion entry for CompanionApp and the Android Cordova
        /// entry for DeveloperApp. WP8 has only a developer Cordova entry, so it never gets a
        /// companion card, and WP8 with NativeScript gets no cards.
        /// </summary>
        private static readonly IEnumerable<AppDownloadInfo> downloadInfos = new[]
        {
            new AppDownloadInfo
            {
                CategoryType = AppCategoryType.CompanionApp
                , DownloadUrl = AppStoreCompanionAppUrl
                , Platforms =
                {
                    DevicePlatform.iOS
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                    , ProjectFramework.NativeScript
                }
            }
            , new AppDownloadInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , DownloadUrl = AppStoreCordovaAppUrl
                , Platforms =
                {
                    DevicePlatform.iOS
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                }
            }
            , new AppDownloadInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , DownloadUrl = AppStoreNativeScriptAppUrl
                , Platforms =
                {
                    DevicePlatform.iOS
                }
                , Frameworks =
                {
                    ProjectFramework.NativeScript
                }
            }
            , new AppDownloadInfo
            {
                CategoryType = AppCategoryType.CompanionApp
                , DownloadUrl = GooglePlayCompanionAppUrl
                , Platforms =
                {
                    DevicePlatform.Android
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                    , ProjectFramework.NativeScript
                }
            }
            , new AppDownloadInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , DownloadUrl = GooglePlayCordovaAppUrl
                , Platforms =
                {
                    DevicePlatform.Android
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                }
            }
            , new AppDownloadInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , DownloadUrl = GooglePlayNativeScriptAppUrl
                , Platforms =
                {
                    DevicePlatform.Android
                }
                , Frameworks =
                {
                    ProjectFramework.NativeScript
                }
            }
            , new AppDownloadInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , DownloadUrl = WindowsStoreCordovaAppUrl
                , Platforms =
                {
                    DevicePlatform.WP8
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                }
            }
        };

        /// <summary>
        /// Display text and images per category. The resource strings are read once here during
        /// static initialization, so their values stay fixed after the type is first used. Create
        /// uses FirstOrDefault, so if two entries ever matched the same category, platform and
        /// framework, only the earlier one in this array would be used.
        /// </summary>
        private static readonly IEnumerable<AppDisplayInfo> displayInfos = new[]
        {
            new AppDisplayInfo
            {
                CategoryType = AppCategoryType.CompanionApp
                , ShortTitle = Resources.PlatformAppShortTitle
                , LongTitle = Resources.PlatformAppLongTitle
                , ShortSuffix = Resources.CompanionAppShortSuffix
                , LongSuffix = Resources.CompanionAppLongSuffix
                , Description = Resources.PlatformAppDescription
                , ImageUrl = CompanionAppImageUrl
                , Platforms =
                {
                    DevicePlatform.Android
                    , DevicePlatform.iOS
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                    , ProjectFramework.NativeScript
                }
            }
            , new AppDisplayInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , ShortTitle = Resources.CordovaAppShortTitle
                , LongTitle = Resources.CordovaAppLongTitle
                , ShortSuffix = Resources.DeveloperAppShortSuffix
                , LongSuffix = Resources.DeveloperAppLongSuffix
                , Description = Resources.CordovaAppDescription
                , ImageUrl = CordovaAppImageUrl
                , Platforms =
                {
                    DevicePlatform.Android
                    , DevicePlatform.iOS
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                }
            }
            , new AppDisplayInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , ShortTitle = Resources.NativeScriptAppShortTitle
                , LongTitle = Resources.NativeScriptAppLongTitle
                , ShortSuffix = Resources.DeveloperAppShortSuffix
                , LongSuffix = Resources.DeveloperAppLongSuffix
                , Description = Resources.NativeScriptAppDescription
                , ImageUrl = NativeScriptAppImageUrl
                , Platforms =
                {
                    DevicePlatform.Android
                    , DevicePlatform.iOS
                }
                , Frameworks =
                {
                    ProjectFramework.NativeScript
                }
            }
            , new AppDisplayInfo
            {
                CategoryType = AppCategoryType.DeveloperApp
                , ShortTitle = Resources.AppBuilderAppShortTitle
                , LongTitle = Resources.AppBuilderLongTitle
                , ShortSuffix = Resources.CompanionAppShortSuffix
                , LongSuffix = Resources.CompanionAppLongSuffix
                , Description = Resources.CordovaAppDescription
                , ImageUrl = AppBuilderAppImageUrl
                , Platforms =
                {
                    DevicePlatform.WP8
                }
                , Frameworks =
                {
                    ProjectFramework.Cordova
                }
            }
        };

        public AppCategoryType CategoryType { get; private set; }

        public string ShortTitle { get; private set; }

        public string LongTitle { get; private set; }

        public string ShortSuffix { get; private set; }

        public string LongSuffix { get; private set; }

        public string Description { get; private set; }

        public string ImageUrl { get; private set; }

        public string BadgeUrl { get; private set; }

        public string DownloadUrl { get; private set; }

        /// <summary>
        /// Lazy iterator: nothing is looked up until the result is enumerated, and each enumeration
        /// builds new instances. At most one card is yielded per category value. For example, iOS
        /// with NativeScript yields a CompanionApp card (iOS badge, iOS companion link, companion
        /// display entry) and a DeveloperApp card (iOS NativeScript link, NativeScript display
        /// entry).
        /// </summary>
        public static IEnumerable<AppInfoViewModel> Create(DevicePlatform platform, ProjectFramework framework)
        {
            // Output order follows the order in which EnumHelper.GetValues returns the categories,
            // and each category is tried on its own.
            foreach (var category in EnumHelper.GetValues<AppCategoryType>())
            {
                // This lookup ignores the category, so it gives the same result on every
                // iteration.
                var storeInfo = storeInfos.FirstOrDefault(item => item.IsMatch(platform));
                var downloadInfo = downloadInfos.FirstOrDefault(item => item.IsMatch(category, platform, framework));
                var displayInfo = displayInfos.FirstOrDefault(item => item.IsMatch(category, platform, framework));

                // All three parts are required. A category missing from any table for this
                // platform and framework is skipped without a trace rather than producing a
                // partial card.
                if (null != storeInfo && null != downloadInfo && null != displayInfo)
                {
                    // CategoryType comes from the display entry, which equals the loop's category
                    // because IsMatch compared them.
                    yield return new AppInfoViewModel
                    {
                        CategoryType = displayInfo.CategoryType
                        , ShortTitle = displayInfo.ShortTitle
                        , LongTitle = displayInfo.LongTitle
                        , ShortSuffix = displayInfo.ShortSuffix
                        , LongSuffix = displayInfo.LongSuffix
                        , Description = displayInfo.Description
                        , ImageUrl = displayInfo.ImageUrl
                        , BadgeUrl = storeInfo.BadgeUrl
                        , DownloadUrl = downloadInfo.DownloadUrl
                    };
                }
            }
        }

        /// <summary>
        /// Matches on platform only, unlike AppTargetInfo, because a store badge depends only on
        /// the device platform.
        /// </summary>
        private class AppStoreInfo
        {
            public string BadgeUrl { get; set; }

            public DevicePlatform Platform { get; set; }

            public bool IsMatch(DevicePlatform platform)
            {
                return Platform == platform;
            }
        }

        /// <summary>
        /// Base for table entries that apply to a set of platforms and frameworks within one
        /// category. The constructor is protected, so only the derived entry kinds can be created.
        /// </summary>
        private class AppTargetInfo
        {
            /// <summary>
            /// The sets must exist before the object initializers in the static tables run. The
            /// syntax Platforms = { ... } calls Add on the existing set rather than assigning a new
            /// one, so without this the table initializers would fail with a NullReferenceException
            /// when the class is first used.
            /// </summary>
            protected AppTargetInfo()
            {
                Platforms = new HashSet<DevicePlatform>();
                Frameworks = new HashSet<ProjectFramework>();
            }

            public AppCategoryType CategoryType { get; set; }

            /// <summary>
            /// The setter can stay private because collection initializers only need the getter.
            /// HashSet ignores duplicate values.
            /// </summary>
            public ISet<DevicePlatform> Platforms { get; private set; }

            public ISet<ProjectFramework> Frameworks { get; private set; }

            /// <summary>
            /// All three conditions must hold, so an entry with an empty Platforms or Frameworks
            /// set never matches.
            /// </summary>
            public bool IsMatch(AppCategoryType category, DevicePlatform platform, ProjectFramework framework)
            {
                return CategoryType == category && Platforms.Contains(platform) && Frameworks.Contains(framework);
            }
        }

        /// <summary>
        /// Adds the store link that Create copies into DownloadUrl.
        /// </summary>
        private class AppDownloadInfo : AppTargetInfo
        {
            public string DownloadUrl { get; set; }
        }

        /// <summary>
        /// Adds the text and image fields, which Create copies one-for-one into the view model.
        /// </summary>
        private class AppDisplayInfo : AppTargetInfo
        {
            public string ShortTitle { get; set; }

            public string LongTitle { get; set; }

            public string ShortSuffix { get; set; }

            public string LongSuffix { get; set; }

            public string Description { get; set; }

            public string ImageUrl { get; set; }
        }
    }
}
