/*
 * Read-only description of one Android virtual device: its name, API level, ABI, hardware, skin
 * and SD card details.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    public interface IAndroidVirtualDevice
    {
        string Name { get; }

        string DensityResolution { get; }

        string ApiLevel { get; }

        string AbiType { get; }

        string Device { get; }

        string Manufacturer { get; }

        bool SdcardExist { get; }

        string Sdcard { get; }

        string Skin { get; }
    }
}
