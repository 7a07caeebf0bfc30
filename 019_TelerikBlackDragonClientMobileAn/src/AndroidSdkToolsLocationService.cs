/*
 * Finds the Android SDK directory, preferring the location stored in local settings and falling
 * back to AndroidSdkToolsHelper's automatic detection. A path is accepted only if
 * ValidateSdkHomePath passes. IsAndroidSdkHomeDirectoryFound only checks, while
 * GetSdkToolsHomeDirectory also saves the resolved location, so an auto-detected path becomes the
 * stored one after the first successful lookup. SetSdkHomeDirectory stores a user-chosen path only
 * when it validates, and the AVD home is located without reference to the SDK setting.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System.ComponentModel.Composition;
    using System.IO;

    using Telerik.BlackDragon.Client.Services;

    [Export(typeof(IAndroidSdkToolsLocationService))]
    public class AndroidSdkToolsLocationService : IAndroidSdkToolsLocationService
    {
        private readonly ILocalSettingsService localSettingsService;

        [ImportingConstructor]
        public AndroidSdkToolsLocationService(ILocalSettingsService localSettingsService)
        {
            this.localSettingsService = localSettingsService;
        }

        public bool IsAndroidSdkHomeDirectoryFound()
        {
            AndroidSdkToolsLocationSettings settings;
            return this.TryGetAndroidSdkToolsLocationSettings(out settings);
        }

        public string GetSdkToolsHomeDirectory()
        {
            var settings = this.GetAndroidSdkToolsLocationSettings();
            // Throws DirectoryNotFoundException, via GetAndroidSdkToolsLocationSettings, when no
            // valid SDK is found. Otherwise it appends tools, so C:\sdk becomes C:\sdk\tools.
            return AndroidSdkToolsLocationService.GetSdkToolsHomeDirectory(settings.AndroidSdkLocation);
        }

        public string GetAndroidVirtualDevicesHomeDirectory()
        {
            string avdHome;
            if (AndroidSdkToolsHelper.TryLocateAvdHome(out avdHome))
            {
                return avdHome;
            }

            throw new DirectoryNotFoundException("No directory containing AVD configurations found");
        }

        public void SetSdkHomeDirectory(string directoryPath)
        {
            // An invalid path is ignored without any error, so callers must re-check
            // IsAndroidSdkHomeDirectoryFound to learn whether anything was stored.
            if (AndroidSdkToolsHelper.ValidateSdkHomePath(directoryPath))
            {
                var sdkLocationSettings = new AndroidSdkToolsLocationSettings()
                {
                    AndroidSdkLocation = directoryPath
                };

                this.localSettingsService.SaveSetting(sdkLocationSettings);
            }
        }

        private static string GetSdkToolsHomeDirectory(string androidSdkHomeDir)
        {
            return Path.Combine(androidSdkHomeDir, "tools");
        }

        private static bool DoesSdkLocationExist(AndroidSdkToolsLocationSettings settings)
        {
            return
                 settings != null &&
                !string.IsNullOrEmpty(settings.AndroidSdkLocation) &&
                 AndroidSdkToolsHelper.ValidateSdkHomePath(settings.AndroidSdkLocation);
        }

        private bool TryGetAndroidSdkToolsLocationSettings(out AndroidSdkToolsLocationSettings settings)
        {
            settings = this.localSettingsService.GetSetting<AndroidSdkToolsLocationSettings>();

            string androidSdkHomeDir;
            // Detection runs only when the stored setting is missing, empty or no longer valid.
            // The detected path is then validated again by the final check.
            if (!AndroidSdkToolsLocationService.DoesSdkLocationExist(settings)
                 && AndroidSdkToolsHelper.TryLocateAndroidSdkHome(out androidSdkHomeDir))
            {
                settings = new AndroidSdkToolsLocationSettings()
                {
                    AndroidSdkLocation = androidSdkHomeDir
                };
            }

            return AndroidSdkToolsLocationService.DoesSdkLocationExist(settings);
        }

        private AndroidSdkToolsLocationSettings GetAndroidSdkToolsLocationSettings()
        {
            AndroidSdkToolsLocationSettings settings;
            if (!this.TryGetAndroidSdkToolsLocationSettings(out settings))
            {
                throw new DirectoryNotFoundException("No directory containing Android SDK found");
            }

            // Saving here persists a detected location; when the stored one was already valid, the
            // same value is written back.
            this.localSettingsService.SaveSetting(settings);
            return settings;
        }
    }
}
