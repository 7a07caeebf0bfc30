/*
 * Finds the Android SDK directory from the Windows registry and the AVD directory from environment
 * variables. The SDK is looked for first under the Path value of the SDK Tools key, then under the
 * sdk subfolder of the Android Studio key's Path value. A candidate counts only if its tools
 * folder holds both android.bat and emulator.exe. The AVD home is the .android\avd folder under
 * the first of ANDROID_SDK_HOME, USERPROFILE or HOMEPATH that names an existing directory.
 */
using System;
using Microsoft.Win32;
using System.IO;
using Telerik.BlackDragon.Client.Mobile.Services;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    internal static class AndroidSdkToolsHelper
    {
        public const string SdkToolsFolderName = "tools";

        private const string AndroidSdkToolsRegistryKey = "HKEY_LOCAL_MACHINE\\Software\\Android SDK Tools";
        private const string AndroidStudioRegistryKey = "HKEY_LOCAL_MACHINE\\Software\\Android Studio";
        private const string RegistryValueName = "Path";
        private const string AndroidFolderName = ".android";
        private const string AvdFolderName = "avd";

        /// <summary>
        /// Order matters: earlier variables take precedence over later ones.
        /// </summary>
        private static readonly string[] envVariables = { "ANDROID_SDK_HOME", "USERPROFILE", "HOMEPATH" };

        public static bool TryLocateAvdHome(out string avdHome)
        {
            string androidHome;
            
            if (TryLocateAndroidHome(out androidHome))
            {
                avdHome = Path.Combine(androidHome, AvdFolderName);
                return true;
            }
    
            avdHome = null;
            return false;
        }

        public static bool TryLocateAndroidSdkHome(out string androidSdkHome)
        {
            return TryLocateSdkTools(AndroidSdkToolsRegistryKey, AndroidStudioRegistryKey, out androidSdkHome);
        }

        public const string Android = "android.bat";
        public const string Emulator = "emulator.exe";

        /// <summary>
        /// A missing tools folder returns false without checking for either file.
        /// </summary>
        public static bool ValidateSdkHomePath(string sdkHomePath)
        {
            var sdkHomeToolsPath = Path.Combine(sdkHomePath, SdkToolsFolderName);
            if (Directory.Exists(sdkHomeToolsPath))
            {
                bool isAndroidTool = File.Exists(Path.Combine(sdkHomeToolsPath, Android));
                bool isEmulator = File.Exists(Path.Combine(sdkHomeToolsPath, Emulator));
                return isAndroidTool && isEmulator;
            }

            return false;
        }

        private static bool TryLocateSdkTools(string androidSdkToolsRegistryKeyName, string androidStudioRegistryKeyName, out string androidSdkPath)
        {
            // The || short-circuits, so the Android Studio key is read only when the SDK Tools key
            // yields no valid directory; each helper sets the out value to null when it fails.
            return TryGetAndroidSdkHomeDirectory(androidSdkToolsRegistryKeyName, out androidSdkPath) ||
                    TryGetAndroidStudioSdkHomeDirectory(androidStudioRegistryKeyName, out androidSdkPath);
        }

        private static bool TryGetAndroidSdkHomeDirectory(string androidSdkToolsRegistryKeyName, out string androidSdkHome)
        {
            if (TryGetHomeDirectory(androidSdkToolsRegistryKeyName, out androidSdkHome)
                && ValidateSdkHomePath(androidSdkHome))
            {
                return true;
            }

            androidSdkHome = null;
            return false;
        }

        private static bool TryGetAndroidStudioSdkHomeDirectory(string androidStudioRegistryKeyName, out string androidSdkHome)
        {
            string androidStudioHome;
            if (TryGetHomeDirectory(androidStudioRegistryKeyName, out androidStudioHome))
            {
                // For example, an Android Studio Path of C:\Studio gives the candidate
                // C:\Studio\sdk, which must still pass ValidateSdkHomePath.
                androidSdkHome = Path.Combine(androidStudioHome, "sdk");
                if (ValidateSdkHomePath(androidSdkHome))
                {
                    return true;
                }
            }

            androidSdkHome = null;
            return false;
        }

        private static bool TryLocateAndroidHome(out string androidHome)
        {
            foreach (var envVariable in envVariables)
            {
                var environmentVariableValue = Environment.GetEnvironmentVariable(envVariable);
                if (environmentVariableValue != null)
                {
                    // Only the variable's own directory must exist; the .android folder appended
                    // below is not checked here.
                    if (Directory.Exists(environmentVariableValue))
                    {
                        androidHome = Path.Combine(environmentVariableValue, AndroidFolderName);
                        return true;
                    }
                }
            }

            androidHome = null;
            return false;
        }

        private static bool TryGetHomeDirectory(string registryKeyName, out string homePath)
        {
            // Registry.GetValue returns null when the key is absent, and the null default covers a
            // missing value; a value that is not a string also becomes null through as.
            homePath = Registry.GetValue(registryKeyName, RegistryValueName, null) as string;
            return homePath != null && Directory.Exists(homePath);
        }
    }
}
