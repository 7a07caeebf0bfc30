namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Usb
{
    /// <summary>
    /// An enumeration containing valid Windows Phone device events.
    /// </summary>
	public enum UsbDeviceEvent
	{
		/// <summary>
		/// A device has been connected and is now available.
		/// </summary>
		Arrived = 0x8000,
		
		/// <summary>
		/// A device or piece of media has been removed.
		/// </summary>
		Removed = 0x8004,
	}
}
