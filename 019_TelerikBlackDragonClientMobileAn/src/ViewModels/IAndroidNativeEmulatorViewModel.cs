/*
 * Exposes a download link and whether an emulator manager is used.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels
{
    public interface IAndroidNativeEmulatorViewModel
    {
        string DownloadUri { get; }

        bool IsVsEmulatorManager { get; }
    }
}
