/*
 * Finds the Android SDK home, with its tools directory and virtual device directory.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    public interface IAndroidSdkToolsLocationService
    {
        void SetSdkHomeDirectory(string directoryPath);

        bool IsAndroidSdkHomeDirectoryFound();

        string GetSdkToolsHomeDirectory();

        string GetAndroidVirtualDevicesHomeDirectory();
    }
}
