using System;
using System.Runtime.InteropServices;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Usb
{
    /// <summary>
    /// Registers a window for device interface notifications and raises DeviceFound or DeviceLost
    /// for each arrival or removal that the derived listener hands on from the window's messages.
    /// </summary>
    public abstract class UsbDeviceListenerBase : IUsbDeviceListener
    {
        private const int DeviceNotifyWindowHandle = 0x0;

        private const int DeviceNotifyAllInterfaceClasses = 0x4;

        public event EventHandler DeviceFound;

        public event EventHandler DeviceLost;

        /// <summary>
        /// Asks Windows to send the window a message for each device interface that arrives or is
        /// removed, of any interface class.
        /// </summary>
        protected IntPtr RegisterNotification(IntPtr windowHandle)
        {
            var filter = new DevBroadcastDeviceInterface { DeviceType = (int)UsbDeviceType.DeviceInterface };
            filter.Size = Marshal.SizeOf(filter);
            return RegisterDeviceNotification(windowHandle, filter, DeviceNotifyWindowHandle | DeviceNotifyAllInterfaceClasses);
        }

        protected void HandleDeviceConnected(DevBroadcastDeviceInterface deviceInterface, UsbDeviceEvent deviceEvent)
        {
            if (deviceInterface.DeviceType != (int)UsbDeviceType.DeviceInterface)
            {
                return;
            }

            var handler = deviceEvent == UsbDeviceEvent.Arrived ? this.DeviceFound : this.DeviceLost;
            handler?.Invoke(this, EventArgs.Empty);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, DevBroadcastDeviceInterface notificationFilter, int flags);
    }

    /// <summary>
    /// The DEV_BROADCAST_DEVICEINTERFACE data of a device change message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class DevBroadcastDeviceInterface
    {
        public int Size;

        public int DeviceType;

        public int Reserved;

        public Guid ClassGuid;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string Name;
    }
}
