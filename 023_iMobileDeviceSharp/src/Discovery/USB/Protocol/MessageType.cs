namespace iMobileDeviceSharp.Discovery.USB.Protocol
{
    /// <summary>
    /// The usbmux header message types; plist messages carry their own type name in the MessageType key.
    /// </summary>
    public enum MessageType : uint
    {
        Result = 1,
        Connect = 2,
        Listen = 3,
        Attached = 4,
        Detached = 5,
        PList = 8
    }
}
