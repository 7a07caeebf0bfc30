/*
 * A virtual device identified by id, name and version.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    public interface IVsAndroidVirtualDevice
    {
        string Id { get; }

        string Name { get; }

        string Version { get; }
    }
}
