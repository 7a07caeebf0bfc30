using System;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Usb
{
    /// <summary>
    /// Contains valid windows phone usb device events.
    /// </summary>
	public interface IUsbDeviceListener
	{
		/// <summary>
		/// Occurs when a windows phone device is connected to the computer.
		/// </summary>
		event EventHandler DeviceFound;
		
		/// <summary>
		/// Occurs when a windows phone device is disconnected from the computer.
		/// </summary>
		event EventHandler DeviceLost;
	}
}
