using Telerik.BlackDragon.Client.Mobile.Services;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    /// <summary>
    /// The Visual Studio Emulator for Android's manager: lists its Android images and starts one.
    /// </summary>
    public interface IVsAndroidEmulatorManagerService : IVsEmulatorManagerService<IVsAndroidVirtualDevice>
    {
    }
}
