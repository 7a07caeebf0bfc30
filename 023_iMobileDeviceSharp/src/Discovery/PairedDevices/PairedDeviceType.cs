/*
 * Names the kind of a paired device; AppleWatch is its only value.
 */
namespace iMobileDeviceSharp.Discovery.PairedDevices
{
    public enum PairedDeviceType
    {
        AppleWatch
    }
}
