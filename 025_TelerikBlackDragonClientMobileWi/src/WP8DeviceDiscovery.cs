/*
 * Keeps the discovery list in step with one physical Windows Phone 8 device and any launched
 * emulators. Once MEF has filled the imports and the interop assembly check is true, the class
 * starts a connection attempt and subscribes to USB and emulator events. USB events wait briefly,
 * then ask the tracked device whether it is still connected, and either connect a new device or
 * remove the old one. Failed connections may retry a limited number of times, depending on the
 * error code and sometimes on the user's answer. All of these paths share connectedWP8Device.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Properties;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Usb;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    using System.ComponentModel.Composition;

    /// <summary>
    /// Exported through MEF as an IDeviceDiscovery. The [Import] properties below are set before
    /// OnImportsSatisfied runs.
    /// </summary>
    [Export(typeof(IDeviceDiscovery))]
    class WP8DeviceDiscovery : DeviceDiscoveryBase<WP8Device>, IPartImportsSatisfiedNotification
    {
        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IUsbDeviceListener DeviceListener { get; set; }

        [Import]
        public Logging.ILogger Logger { get; set; }

        [Import]
        public WP8EmulatorService EmulatorService { get; set; }

        /// <summary>
        /// When the interop assembly check is not true, nothing is connected or subscribed, so this
        /// discovery never reports any device.
        /// </summary>
        public void OnImportsSatisfied()
        {
            if (WP8ConnectionProvider.IsWP8InteropAssemblyInGac == true)
            {
                // This initial connection task is not awaited, so the event subscriptions below
                // are made without waiting for it to finish.
                this.ConnectWP8DeviceAsync();

                this.DeviceListener.DeviceFound += OnUsbDeviceFound;
                this.DeviceListener.DeviceLost += OnUsbDeviceLost;

                this.EmulatorService.EmulatorLaunched += OnWP8EmulatorLaunched;
                this.EmulatorService.EmulatorClosed += OnWP8EmulatorClosed;
            }
        }

        private void OnWP8EmulatorClosed(object sender, EventArgs<Connectivity.WP8Connection> e)
        {
            this.RemoveDevice(e.Value.Id);
        }

        private void OnWP8EmulatorLaunched(object sender, EventArgs<Connectivity.WP8Connection> e)
        {
            // A new virtual device is added on every launch event; emulators are never stored in
            // connectedWP8Device.
            this.AddDevice(new WP8VirtualDevice(e.Value));
        }

        private void OnUsbDeviceFound(object sender, EventArgs e)
        {
            // This connects only when no tracked device reports itself connected, so repeated
            // found events do not add a second device.
            this.ConnectDeviceIfNeededAsync();
        }

        private void OnUsbDeviceLost(object sender, EventArgs e)
        {
            this.RemoveDeviceIfNeededAsync();
        }

        private async Task ConnectDeviceIfNeededAsync()
        {
            bool hasConnectedDevice = await this.HasConnectedWP8Device();
            if (hasConnectedDevice == false)
            {
                await this.ConnectWP8DeviceAsync();
            }
        }

        private async Task RemoveDeviceIfNeededAsync()
        {
            bool connectionLost = await this.IsCurrentWP8DeviceDisconnected();
            if (connectionLost == true)
            {
                // The device is removed from the list and the field is cleared, so a later found
                // event will connect a new one.
                this.RemoveDevice(this.connectedWP8Device.Identifier);
                this.connectedWP8Device = null;
            }
        }

        /// <summary>
        /// This waits connectionRefreshDelay before querying, so it reads the state a little after
        /// the USB event fired. With no tracked device it returns false, which leads to a
        /// connection attempt.
        /// </summary>
        private async Task<bool> HasConnectedWP8Device()
        {
            await Task.Delay(this.connectionRefreshDelay);
            bool deviceHasConnected = this.connectedWP8Device != null ? await this.connectedWP8Device.GetIsConnectedAsync() : false;
            return deviceHasConnected;
        }

        /// <summary>
        /// This returns false both when the device is still connected and when no device is
        /// tracked, so with nothing tracked no removal is attempted.
        /// </summary>
        private async Task<bool> IsCurrentWP8DeviceDisconnected()
        {
            await Task.Delay(this.connectionRefreshDelay);
            bool isDeviceDisconnected = this.connectedWP8Device != null ? !await this.connectedWP8Device.GetIsConnectedAsync() : false;
            return isDeviceDisconnected;
        }

        private async Task ConnectWP8DeviceAsync()
        {
            // Passing 3 allows up to 3 retries, which means at most 4 connection attempts.
            WP8Connection connection = await this.GetConnectedWindowsPhoneDeviceAsync(3);
            if (connection != null)
            {
                this.CreateAndAddDevice(connection);
            }
        }

        private void CreateAndAddDevice(WP8Connection connection)
        {
            if (connection != null)
            {
                var newDevice = new WP8Device(connection);
                // The field is set before AddDevice so that later USB events query this device.
                this.connectedWP8Device = newDevice;

                this.AddDevice(newDevice);
            }
        }

        /// <summary>
        /// Example: if every attempt fails with UsedByAnotherProgramErrorCode, each call waits 1000
        /// ms and recurses with retries 2, 1 and then 0. The call with 0 skips the retry check and
        /// returns null.
        /// </summary>
        private async Task<WP8Connection> GetConnectedWindowsPhoneDeviceAsync(int retries)
        {
            // errorCode stays 0 after SdkNotInstalledException or any other exception. A 0 falls
            // to the default case in ShouldRetryConnection, so those failures never retry.
            int errorCode = 0;
            try
            {
                WP8Connection deviceConnection = await WP8ConnectionProvider.GetDeviceConnection().OnDefaultScheduler();
                WP8Connection connection = deviceConnection;

                connection.Connect();
                return connection;
            }
            catch (SmartDeviceException ex)
            {
                // Sometimes the current operation is executed before the previous operation is closed, which results in DeveloperLocked error.
                // So we need to retry couple of times.
                errorCode = ex.ErrorCode;
            }
            catch (SdkNotInstalledException)
            {
                // No Windows Phone Device is connected, so do not continue the connecting process.
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            // retries > 0 is checked first, so the last attempt never shows a message box.
            bool shouldRetry = retries > 0 && await this.ShouldRetryConnection(errorCode);
            if (shouldRetry == true)
            {
                // Try connecting again
                return await this.GetConnectedWindowsPhoneDeviceAsync(retries - 1);
            }
            else if (errorCode == NoConnectedDevicesErrorCode)
            {
                // Reset the state of the device connection
                // i.e. when a device that was previously connected is disconnected and no devices are currently connected.
                await this.RemoveDeviceIfNeededAsync();
            }

            // A null result makes ConnectWP8DeviceAsync add no device.
            return null;
        }

        /// <summary>
        /// The wait in milliseconds before retrying when the device is used by another program.
        /// </summary>
        const int DelayBetweenConnections = 1000;
        /// <summary>
        /// These codes are compared against SmartDeviceException.ErrorCode in ShouldRetryConnection
        /// and GetConnectedWindowsPhoneDeviceAsync.
        /// </summary>
        const int DeveloperLockedErrorCode = -1988886523;
        const int NoConnectedDevicesErrorCode = -1988945904;
        const int DeveloperPinLockedErrorCode = -1988886522;
        const int UsedByAnotherProgramErrorCode = -2147024864;

        /// <summary>
        /// Both connection checks use this 500 ms delay before they read the device state.
        /// </summary>
        private readonly TimeSpan connectionRefreshDelay = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Holds the most recently connected physical device, or null after removal or before any
        /// connection.
        /// </summary>
        private WP8Device connectedWP8Device;

        /// <summary>
        /// The two lock errors ask the user, and Yes means retry. Being used by another program
        /// retries silently after a delay. Every other code, including 0, stops retrying.
        /// </summary>
        private async Task<bool> ShouldRetryConnection(int errorCode)
        {
            bool shouldRetry = false;

            switch (errorCode)
            {
                case DeveloperLockedErrorCode:
                    {
                        // Error code 1: Developer Locked
                        var messageBoxResult = await this.MessageDisplayService.ShowMessage(Resources.DeveloperLockedErrorMessage, Resources.DeveloperLockedErrorCaption, MessageBoxButton.YesNo, NotificationImage.Error);
                        // Answering No ends the retries, and the caller returns null.
                        shouldRetry = messageBoxResult == MessageBoxResult.Yes;
                    }
                    break;
                case DeveloperPinLockedErrorCode:
                    {
                        // Error code 2: Developer pin code Locked
                        var messageBoxResult = await this.MessageDisplayService.ShowMessage(Resources.DeveloperPinLockedErrorMessage, Resources.DeveloperPinLockedErrorCaption, MessageBoxButton.YesNo, NotificationImage.Error);
                        shouldRetry = messageBoxResult == MessageBoxResult.Yes;
                    }
                    break;
                case UsedByAnotherProgramErrorCode:
                    {
                        // COMException usually arises from COM intorpolation, However this error is actually a valid

                        // COM call which will result in failure. Since the execption is from the native assembly, no other validation could be performed.

                        // The HResult returned from the interop call is same as the one caught in the C# exception.

                        await Task.Delay(DelayBetweenConnections);
                        // This retries without asking the user; only the retries count limits how
                        // many times it happens.
                        shouldRetry = true;
                    }
                    break;
                default:
                    // This covers error code 0 as well as any code not listed above.
                    shouldRetry = false;
                    break;
            }

            return shouldRetry;
        }
    }
}
