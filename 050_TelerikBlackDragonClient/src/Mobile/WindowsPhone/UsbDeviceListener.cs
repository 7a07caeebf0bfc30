/*
 * Watches for USB device arrival and removal through the main WPF window's message loop. After
 * composition it posts work to the imported synchronization context. That work gets the main
 * window's handle, installs a message hook and registers for notifications through the base class.
 * The hook passes arrival and removal messages to the base class's HandleDeviceConnected.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Usb;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
	using SynchronizationContext = System.Threading.SynchronizationContext;

	/// <summary>
	/// Listens for USB device messages.
	/// Exports IUsbDeviceListener
	/// </summary>
	[Export(typeof(IUsbDeviceListener))]
	public class UsbDeviceListener : UsbDeviceListenerBase, IPartImportsSatisfiedNotification
	{
		[Import]
		public Application Application { get; set; }

		[Import]
		public SynchronizationContext SynchronizationContext { get; set; }

		private const int DevicesChangedEventNumber = 537;

		public void OnImportsSatisfied()
		{
			// Posting defers reading MainWindow and its handle until the context runs the
			// callback.
			SynchronizationContext.Post(() =>
			{
				var interopHelper = new WindowInteropHelper(this.Application.MainWindow);
				var hwnd = interopHelper.Handle;
				this.StartListening(hwnd);
			});
		}

		private void StartListening(IntPtr hwnd)
		{
			this.mainWindowHwndSource = HwndSource.FromHwnd(hwnd);
			this.sourceHook = new HwndSourceHook(this.WndProc);
			this.mainWindowHwndSource.AddHook(this.sourceHook);

			// The hook is installed before registration, so the first notification already finds
			// it in place.
			this.RegisterNotification(hwnd);
		}

		private IntPtr WndProc(IntPtr hwnd, int message, IntPtr eventTypeHandle, IntPtr broadcastInterfaceHandle, ref bool handled)
		{
			// The pointer is widened to Int64 and then truncated unchecked, so a 64-bit value
			// cannot overflow the cast to int.
			var eventType = (UsbDeviceEvent)unchecked((int)eventTypeHandle.ToInt64());
			if (message == UsbDeviceListener.DevicesChangedEventNumber)
			{
				if (eventType == UsbDeviceEvent.Arrived || eventType == UsbDeviceEvent.Removed)
				{
					try
					{
						var devInterface = new DevBroadcastDeviceInterface();
						Marshal.PtrToStructure(broadcastInterfaceHandle, devInterface);
						this.HandleDeviceConnected(devInterface, eventType);
					}
					catch
					{
						// Potential marshaling errors
					}
				}
			}

			// Zero is returned and handled is left unchanged, so other hooks and default
			// processing still see every message.
			return IntPtr.Zero;
		}

		/// <summary>
		/// The fields hold the source and the hook delegate after StartListening returns.
		/// </summary>
		private HwndSource mainWindowHwndSource;
		private HwndSourceHook sourceHook;
	}
}
