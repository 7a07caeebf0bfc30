/*
 * Collects string identifiers for build, publish and live patch wizard pages, items and sub-items,
 * and for emulator and simulator entries. It also holds one command name and three store display
 * names. Most values repeat their constant's name exactly, so the string doubles as a readable
 * key.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// All members are compile-time constants, so their values are copied into referencing
    /// assemblies at build time. Changing a value therefore means rebuilding those callers as well.
    /// </summary>
    public static class WizardPagesConstants
    {
        /// <summary>
        /// Build wizard page identifiers come first; the Ion pages are split into Android, iOS and
        /// WP8 variants.
        /// </summary>
        public const string BuildWizardAndroidIonPage = "BuildWizardAndroidIonPage";
        public const string BuildWizardiOSIonPage = "BuildWizardiOSIonPage";
        public const string BuildWizardWP8IonPage = "BuildWizardWP8IonPage";
        public const string BuildWizardiOSBuildPage = "BuildWizardiOSBuildPage";
        public const string BuildWizardiOSCodesigningPage = "BuildWizardiOSCodesigningPage";
        public const string BuildWizardAndroidBuildPage = "BuildWizardAndroidBuildPage";
        public const string BuildWizardWindowsPhonePage = "BuildWizardWindowsPhonePage";
        /// <summary>
        /// Publish wizard pages for the App Store, Tam, Google Play, Windows and live patch flows
        /// start here.
        /// </summary>
        public const string PublishWizardAppStoreDownloadPage = "PublishWizardAppStoreDownloadPage";
        public const string PublishWizardAppStoreBuildPage = "PublishWizardAppStoreBuildPage";
        public const string PublishWizardiOSTamBuildPage = "PublishWizardiOSTamBuildPage";
        public const string PublishWizardWP8TamBuildPage = "PublishWizardWP8TamBuildPage";
        public const string PublishWizardUploadApplicationPage = "PublishWizardUploadApplicationPage";
        public const string PublishWizardGooglePlayDownloadPage = "PublishWizardGooglePlayDownloadPage";
        public const string PublishWizardGooglePlayBuildPage = "PublishWizardGooglePlayBuildPage";
        public const string PublishWizardAndroidTamBuildPage = "PublishWizardAndroidTamBuildPage";
        public const string PublishWizardAdvancedConfigurationPage = "PublishWizardAdvancedConfigurationPage";
        public const string PublishWizardTamDownload = "PublishWizardTamDownloadPage";
        /// <summary>
        /// Live patch has a single publish page constant; its per-platform items appear further
        /// down.
        /// </summary>
        public const string PublishWizardLivePatch = "PublishWizardLivePatch";
        public const string PublishWizardWindowsStoreBuildPage = "PublishWizardWindowsStoreBuildPage";
        public const string PublishWizardWindowsDownloadPage = "PublishWizardWindowsDownloadPage";

        // Build wizard items
        public const string BuildWizardiOSItem = "BuildWizardiOSItem";
        public const string BuildWizardAndroidItem = "BuildWizardAndroidItem";
        public const string BuildWizardWP8Item = "BuildWizardWP8Item";

        // Build sub-items
        public const string BuildWizardAndroidPackageSubItem = "BuildWizardAndroidPackageSubItem";
        /// <summary>
        /// These sub-items sit under the build items above; the Ion sub-item's name carries no
        /// platform.
        /// </summary>
        public const string BuildWizardiOSProvisionSubItem = "BuildWizardiOSProvisionSubItem";
        public const string BuildWizardWP8PackageSubItem = "BuildWizardWP8PackageSubItem";
        public const string BuildWizardIonSubItem = "BuildWizardIonSubItem";

        // TAM wizard items
        public const string PublishWizardiOSItem = "PublishWizardiOSItem";
        public const string PublishWizardAndroidItem = "PublishWizardAndroidItem";
        public const string PublishWizardTamItem = "PublishWizardTamItem";
        public const string PublishWizardWP8Item = "BuildWizardWP8Item";

        // LivePatch Wizard items
        public const string LivePatchWizardiOSItem = "LivePatchhWizardiOSItem";
        public const string LivePatchWizardAndroidItem = "LivePatchhWizardAndroidItem";
        public const string LivePatchWizardWP8Item = "LivePatchhWizardWP8Item";

        // TAM sub-items
        public const string iOSTamPublishSubItem = "iOSTamPublishSubItem";
        public const string AndroidTamPublishSubItem = "AndroidTamPublishSubItem";
        public const string WP8TamPublishSubItem = "WP8TamPublishSubItem";

        /// <summary>
        /// A command identifier rather than a page or item.
        /// </summary>
        public const string DownloadWindowsPhoneAETCommand = "DownloadWindowsPhoneAETCommand";
        /// <summary>
        /// Display names of stores: unlike the identifiers above, these values contain spaces and
        /// differ from the constant names.
        /// </summary>
        public const string TamStoreName = "Telerik AppManager";
        public const string AndroidStoreName = "Google Play";
        public const string iOSStoreName = "App Store";

        // Android native emulator items
        public const string GeneralAndroidNativeEmulatorItem = "GeneralAndroidNativeEmulatorItem";
        /// <summary>
        /// The declarations pair a plain Android emulator sub-item with a virtual device selection
        /// page, and a Vs-prefixed sub-item with a Vs device selection page.
        /// </summary>
        public const string AndroidNativeEmulatorSubItem = "AndroidNativeEmulatorSubItem";
        public const string SelectAndroidVirtualDevicePage = "SelectAndroidVirtualDevicePage";
        public const string VsAndroidNativeEmulatorSubItem = "VsAndroidNativeEmulatorSubItem";
        public const string SelectVsAndroidDevicePage = "SelectVsAndroidDevicePage";

        // iOS native simulator item
        public const string iOSNativeSimulatorItem = "iOSNativeSimulatorItem";
        /// <summary>
        /// Configuration item declared beside the iOS native simulator item.
        /// </summary>
        public const string iOSNativeSimulatorConfigurationItem = "iOSNativeSimulatorConfigurationItem";

        // WP8 native emulator item
        public const string WP8NativeEmulatorItem = "WP8NativeEmulatorItem";
    }
}
