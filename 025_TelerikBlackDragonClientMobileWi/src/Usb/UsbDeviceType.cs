namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Usb
{
    /// <summary>
    /// An enumeration of valid Windows Phone device types.
    /// </summary>
    public enum UsbDeviceType
    {
        /// <summary>
        /// Class of devices.
        /// </summary>
        DeviceInterface = 0x00000005
    }
}
